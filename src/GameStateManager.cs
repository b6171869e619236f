using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using UnityEngine.Events;

public class AssetBundleServerData
{
    public string url;
    public uint version;
    public string hash;
}

public class GameStateManager : MonoBehaviour
{
    public string debugDeviceID = string.Empty;
    public bool startTutorial = true;
    private bool isPaused = false;
    public bool IsStartingFirstTime { get; private set; }

    private AsyncOperation loadMainScene;
    private AsyncOperation loadGUIScene;

    private ServerResponse allBuildings;
    private ServerResponse allProcesses;
    public GUIFrameWindowUpdate updateWindow;
    public GUIFrameWindowLogin loginWindow;
    public GUIFrameWindowConsent consentWindow;
    public GUIFrameDrawerOfflineNotification offlineNotificationWindow;
    public GUIFrameDim dimFrame;

    private GameMaster gameMaster;
    private PushNotificationManager pushNotificationManager;

    private GameObject tutorialGO;

    private Dictionary<string, Coroutine> assetBundleDownloads = new Dictionary<string, Coroutine>();

    #region Game Initialization

    void Awake()
    {
#if !UNITY_EDITOR
        UnityEngine.Analytics.Analytics.enabled = false;
#endif
        IsStartingFirstTime = true;
        gameMaster = GameMaster.Instance;
        pushNotificationManager = transform.parent.gameObject.GetComponentInChildren<PushNotificationManager>();
    }

    // In this coroutine am executing routines in the correct order. Since each of them is not a thread they just hang each other up.
    IEnumerator Start()
    {
        Debug.Log("Init GamestateManager, using environment " + gameMaster.ServerController.currentEnvironment.title);
        // 1. First operation is to check, if the app version is up to date => if lower show popup and don't do anything else
        yield return StartCoroutine(CheckApiVersionCo());

        // 2. Ask for locales since these are needed on the next steps for the login -> Genearal Error if not present
        Messenger.Broadcast("loadingStatus", "Load Loca", 0.05f);
        yield return StartCoroutine(gameMaster.LocaManager.LoadLocalisationCo());
        Messenger.Broadcast("loadingStatus", "Loaded Loca", 0.10f);

        // 3. Ask for terms consent -> If the user rejects, he can't play
        yield return StartCoroutine(AskTermsConsentCo());

        // 4. Get the login token. If we have one, we wanna skip the NoAuthToken event and login.
        TryLoginWithAuthToken();

        tutorialGO = GameObject.Find("Tutorial");
    }

    IEnumerator CheckApiVersionCo()
    {
        // do a login heartbeat and check if api needs to update
        ServerResponse serverResponse = new ServerResponse(this, "serverstatus");
        yield return serverResponse.coroutine;

        // Stop here forever, the only way out is to relaunch the app
        if (serverResponse.dataResponse == null)
        {
            yield return new WaitUntil(() => false);
        }

        ApiVersionData apiVersion = ServerController.DeserializeData<ApiVersionData>(serverResponse.dataResponse);
        Version serverVersion = new Version(apiVersion.apiVersion["min"]);
        Version localVersion = new Version(Application.version);
        if (localVersion.CompareTo(serverVersion) < 0)
        {
            Debug.LogWarning("Outdated App-Version (" + localVersion + " < " + serverVersion + ")");
            dimFrame.Show();
            updateWindow.Show();
            // Stopping here is not perfect, but in my opinion a good way for the current case to not continue loading
            yield return new WaitUntil(() => false);
        }
    }

    IEnumerator AskTermsConsentCo()
    {
        // Check if PushNotificationManager is available
        if (pushNotificationManager != null)
        {
            bool continueExecution = false;

            // We have already agreed to the terms version -> don't ask
            string termsConsent = PlayerPrefs.GetString("termsConsent" + GameMaster.Instance.GameStateManager.debugDeviceID, string.Empty);
            if (termsConsent != string.Empty)
            {
                UnityEngine.Analytics.Analytics.enabled = true;
                continueExecution = true;
            }
            // Ask for a new version of the terms
            else
            {
                dimFrame.Show();
                consentWindow.ChangeConfig("Confirm", GameMaster.Instance.LocaManager.GetLocalisedString("gui", "settings_consent_gdpr"));
                consentWindow.Show();

                consentWindow.ConfirmButton.onClick.AddListener(
                    () =>
                    {
                        PlayerPrefs.SetString("termsConsent" + GameMaster.Instance.GameStateManager.debugDeviceID, "true");
                        UnityEngine.Analytics.Analytics.enabled = true;
                        continueExecution = true;
                        consentWindow.ConfirmButton.onClick.RemoveAllListeners();
                    }
                );
            }

            yield return new WaitUntil(() => continueExecution);

            consentWindow.Hide();
            dimFrame.Hide();

        }
        else
        {
            Debug.LogWarning("No PushNotificationManager found!");
            yield return new WaitForEndOfFrame();
        }
    }

    public void TryLoginWithAuthToken() {
        if (gameMaster.UserConfig.HasAuthToken())
        {
            Debug.Log("Gamestate: Auth Token Found, Login");

            Messenger.Broadcast("userLogin");

            // If we have a an auth token, just login
            Login();

        } else {
            Debug.Log("Gamestate: No Auth Token, Create Account");
            Messenger.Broadcast("userCreate");

            // If we do not have a auth token, create an account
            CreateAccount();
        }
    }
    
    private void DestroyCurrentVillage(){
        gameMaster.BuildingManager.DestroyAll();
        gameMaster.VillagerManager.DestroyAll();
    }
    #endregion

    #region Account stuff

    private void Login(){
        ServerRequest<UserConfigServerData> request = new ServerRequest<UserConfigServerData>("accounts/login");

        request.positiveAction = delegate(UserConfigServerData serverData){
            Debug.Log("Gamestate: Logged user in");

            gameMaster.UserConfig.ServerData = serverData;
            InitGame();
        };
        request.negativeAction = delegate (ServerResponse arg0)
        {
            Debug.Log("Gamestate: Could not login, Server rejected. Start Manual Login");

            ManualLogin();
        };
        request.fakePost = true;
        request.Send();
    }

    private void CreateAccount(){
        Debug.Log("Gamestate: Create account");
        WWWForm form = new WWWForm();
        form.AddField("user[uuid]", UserConfig.UUID);
        form.AddField("user[locale]", LocaManager.GetApplicationLang());

        ServerRequest<UserConfigServerData> request = new ServerRequest<UserConfigServerData>("accounts/create");
        request.form = form;

        request.positiveAction = delegate(UserConfigServerData serverData){
            gameMaster.UserConfig.ServerData = serverData;
            InitGame();
        };
        request.negativeAction = delegate(ServerResponse arg0){
            ManualLogin();
        };

        request.Send();
    }

    private void ManualLogin() {
        StartCoroutine(ManualLoginCo());
    }

    private IEnumerator ManualLoginCo() {

        yield return new WaitForEndOfFrame();
        loginWindow.Show();

    }
    

    public void ResetPlayer() {

        ServerRequest request = new ServerRequest("accounts/reset");
        request.fakePost = true;

        // Delete all keys but your used user on browser
        // We use PlayerPrefs.DeleteAll() because PlayerPrefs doesn't know the prefs we add Bundle management and
        // we want to remove them too after a reset.
        request.positiveAction =
            delegate ()
            {
                PlayerPrefs.DeleteAll();
                Singleton<SceneLoadingManager>.Instance.RestartGame();
            };

        request.Send();
    }

    #endregion

    #region Start Loading

    public void InitGame() {
        StartCoroutine(InitGameCo());
    }

    private IEnumerator InitGameCo() {
        LoadVillageIfNeeded(); // this will make the api request directly so that it can be run in parallel while the balancing data is loaded
        Messenger.Broadcast("loadingStatus", "Load Balancing", 0.20f);
        Coroutine loadBalancing = StartCoroutine(LoadBalancingCo());
        Coroutine assetList = StartCoroutine(DownloadAssetBundles());

        yield return loadBalancing;

        yield return StartCoroutine(AskPushConsentCo());

        Coroutine loadInventory = StartCoroutine(LoadInventoryCo());

        yield return loadInventory;

        loadMainScene = SceneManager.LoadSceneAsync("scene_Main", LoadSceneMode.Additive);
        loadGUIScene = SceneManager.LoadSceneAsync("scene_GUI", LoadSceneMode.Additive);

        gameMaster.LevelManager.Init(gameMaster.Balancing.levels, gameMaster.Inventory["xp"]);

        // Load the rest of the asset bundles in parallel while we wait for the scenes to load
        yield return assetList;
        yield return StartCoroutine(WaitForAssetBundles());

        Messenger.Broadcast("loadingStatus", "Wait for main scene", 0.92f);
        yield return loadMainScene;
        GameMaster.Instance.VillagerManager.Init();
        GameMaster.Instance.ConstructionManager.Init();

        // Init for game scripts and managers
        Messenger.Broadcast("loadingStatus", "Wait for GUI scene", 0.94f);
        
        yield return loadGUIScene;

        Singleton<GUIController>.Instance.Init();
        loginWindow.InjectToGUI();
        consentWindow.InjectToGUI();
        dimFrame.InjectToGUI();
        offlineNotificationWindow.InjectToGUI();

        Messenger.Broadcast("balancingLoaded");

        Messenger.Broadcast("loadingStatus", "Load Quests", 0.96f);
        yield return StartCoroutine(LoadQuests());

        Messenger.Broadcast("loadingStatus", "Load Village", 0.98f);
        yield return new WaitForEndOfFrame();

        StartCoroutine(LoadVillageCo(true));
    }

    private IEnumerator LoadBalancingCo() {
        ServerResponse serverResponse = new ServerResponse(this, "balancing/all");
        yield return serverResponse.coroutine;
        if (serverResponse.status)
        {
            gameMaster.Balancing = ServerController.DeserializeData<GlobalBalancing>(serverResponse.dataResponse);
        }
        else
        {
            Debug.LogError("Could not load balancing data");
        }
    }

    private IEnumerator LoadInventoryCo() {
        ServerResponse serverResponse = new ServerResponse(this, "gamestate/inventory");
        yield return serverResponse.coroutine;

        Dictionary<string, BalancingItem> inventoryItems = ServerController.DeserializeData<Dictionary<string, BalancingItem>>(serverResponse.dataResponse, "inventory");
        gameMaster.Inventory = new InventoryController(inventoryItems);
    }

    private IEnumerator AskPushConsentCo() {
        // Check if PushNotificationManager is available
        if (pushNotificationManager != null)
        {
            // Check if user has already agreed or rejected
            if (!GameMaster.Instance.PushNotificationManager.AlreadyAskedForConsent())
            {
                bool continueExecution = false;
                dimFrame.Show();
                consentWindow.ChangeConfig("YesNo", GameMaster.Instance.LocaManager.GetLocalisedString("gui", "settings_consent_push"));
                consentWindow.Show();
                Debug.LogWarning("Add Listener");
                consentWindow.AcceptButton.onClick.AddListener(
                    () =>
                    {
                        GameMaster.Instance.PushNotificationManager.SetConsent(true);
                        continueExecution = true;
                    }
                );

                consentWindow.RejectButton.onClick.AddListener(
                    () =>
                    {
                        GameMaster.Instance.PushNotificationManager.SetConsent(false);
                        continueExecution = true;
                    }
                );

                yield return new WaitUntil(() => continueExecution);

                Debug.LogWarning("Remove Listener");
                consentWindow.AcceptButton.onClick.RemoveAllListeners();
                consentWindow.RejectButton.onClick.RemoveAllListeners();
            }
            // If he has already agreed/rejected -> check with live state
            else
            {
                GameMaster.Instance.PushNotificationManager.ReCheckConsent();
            }

            consentWindow.Hide();
            dimFrame.Hide();

            yield return new WaitForEndOfFrame();
        }
        else
        {
            Debug.LogWarning("No PushNotificationManager found!");
            yield return new WaitForEndOfFrame();
        }
    }

    #region Visiting logic
    // visitPlayer Startpunkt
    public void VisitPlayer(int playerID)
    {
        //Set new player
        gameMaster.ServerController.PlayerToVisit = playerID;
        StartCoroutine(VisitPlayerCo());
    }
   
    private IEnumerator VisitPlayerCo()
    {
        // transition to loading screen scene
        yield return gameMaster.SceneLoadingManager.LoadScene("scene_Loading", LoadSceneMode.Additive);


        // enter visiting state, we have 3 possibilities here: At own country, Visit country, return to own country

        // Hide all gui elements
        Singleton<GUIController>.Instance.HideCurrentFrame();
        Singleton<GUIController>.Instance.SetVisible(false);

        allBuildings = null;
        allProcesses = null;
        DestroyCurrentVillage();

        // Check which village should be loaded: InVisit or Player's property
        if (!gameMaster.ServerController.IsAtOwnPlayer)
            StartCoroutine(LoadVillageCo(false));
        else
            StartCoroutine(LoadVillageCo(true)); //Its player's property
    }


    #endregion

    private IEnumerator LoadVillageCo(bool ownVillage) {
        // Deactivate Inputmanager
        if (GameMaster.Instance.InputManager != null) { GameMaster.Instance.InputManager.enabled = false; }

        // Set AtOwnPlayer State in GUIController
        Singleton<GUIController>.Instance.SetAtOwnPlayer(ownVillage);

        LoadVillageIfNeeded();

        yield return allBuildings.coroutine;
        yield return allProcesses.coroutine;

        List<BuildingServerData> buildings = ServerController.DeserializeData<List<BuildingServerData>>(allBuildings.dataResponse, "placed_objects");
        Dictionary<int, List<ProcessServerData>> allProcessesFromServer = ServerController.DeserializeData<Dictionary<int, List<ProcessServerData>>>(allProcesses.dataResponse, "placed_processes");

        // Set the Main scene as the active scene, otherwise new buildings will placed in the GUI Scene instead and can't be interacted with;
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("scene_Main"));
        gameMaster.Grid.Init(gameMaster.Balancing.grid_extension);

        // Spliting the decals state from the building transaction
        gameMaster.DecalsManager.ResetAllDecals();

        if (buildings != null)
        {
            List<ProcessServerData> processes = new List<ProcessServerData>();
            foreach (BuildingServerData building in buildings)
            {
                // Obstacles dont have processes, so skip this step
                if (!building.asset_id.StartsWith("obstacle") && allProcessesFromServer != null && allProcessesFromServer.TryGetValue(building.id, out processes))
                {
                    gameMaster.ConstructionManager.LoadBuilding(building, processes);
                } else
                {
                    gameMaster.ConstructionManager.LoadBuilding(building, null);
                }
            }
        }

        if (Singleton<GUIController>.Instance == null)
        {
            Debug.LogError("GUI Instance is null");
        }

        Messenger.Broadcast("loadingStatus", "Load Village Population", 0.90f);
        gameMaster.VillagerManager.LoadVillagePopulation(); // must be executed after loading buildings
        
        // Check which window should be shown, if this is your own village we just show GeneralGUIFrame
        // Since we just reuse this coroutine in order to load visiting village
        gameMaster.InputManager.isAtOwnPlayer = gameMaster.ServerController.IsAtOwnPlayer;

        if(!ownVillage)
            FetchVisitPlayerGUIInfo();

        yield return new WaitForEndOfFrame();
        Singleton<GUIController>.Instance.SetVisible(true);
        gameMaster.FlowerManager.SpawnFlowers();

        SceneManager.UnloadSceneAsync("scene_Loading");

        if (ownVillage) {
            if (!Debug.isDebugBuild || startTutorial) {
                gameMaster.TutorialController.StartTutorial();
            }

            if (gameMaster.Inventory["lvl"] >= 2) {
                StartCoroutine(ShowDailyRewardsCo());
            }
        }
        CachedSingleton<CameraController>.Instance.Reset();


        Messenger.Broadcast("loadingFinished");

        // Activate Inputmanager
        GameMaster.Instance.InputManager.enabled = true;
        IsStartingFirstTime = false;

        yield return new WaitForEndOfFrame();
    }

    // Load the info which will be displayed when visiting someone's village.
    private void FetchVisitPlayerGUIInfo()
    {
        ServerRequest<VisitPlayerData> request = new ServerRequest<VisitPlayerData>("accounts/info/" + GameMaster.Instance.ServerController.PlayerToVisit);
        request.subkey = "user";
        request.positiveAction =
            delegate (VisitPlayerData player)
            {
                if (player != null)
                    Singleton<GUIController>.Instance.frames.visitPlayerGUI.SetOtherPlayerData(player);
            };
        request.Send();

        // Get resource (gift) pickup count form server
        ServerRequest<VisitPlayerData> giftPickupsRequest = new ServerRequest<VisitPlayerData>("accounts/info/" + GameMaster.Instance.UserConfig.ServerData.account_id);
        giftPickupsRequest.subkey = "user";
        giftPickupsRequest.positiveAction =
            delegate (VisitPlayerData player)
            {
                if (player != null)
                {
                    Singleton<GUIController>.Instance.frames.visitPlayerGUI.ActionsLeftCount = player.gift_pickups_left;
                }
            };
        giftPickupsRequest.Send();
    }

    #endregion

    private void LoadVillageIfNeeded() {
        if (allBuildings == null) {
            allBuildings = new ServerResponse(this, "gamestate/buildings");
        }
        if (allProcesses == null) {
            allProcesses = new ServerResponse(this, "gamestate/buildings/processes");
        }
    }

    private IEnumerator LoadQuests()
    {
        ServerResponse serverResponse = new ServerResponse(this, "gamestate/quests");
        yield return serverResponse.coroutine;
        string questListData = ServerController.GetJSONChild(serverResponse.dataResponse, "quest_list");
        Dictionary<string, List<QuestServerData>> quests = ServerController.DeserializeData<Dictionary<string, List<QuestServerData>>>(questListData);
        gameMaster.QuestManager.AddQuests(quests, true);
    }

    private IEnumerator DownloadAssetBundles()
    {
        string assetListRequest = "cdn/assets/platform/";

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            assetListRequest += "iOS";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            assetListRequest += "Android";
        }
        else
        {
            assetListRequest += "Android";            
        }

        ServerResponse serverResponse = new ServerResponse(this, assetListRequest);
        yield return serverResponse.coroutine;

        if (serverResponse.status)
        {
            List<AssetBundleServerData> assets = ServerController.DeserializeData<List<AssetBundleServerData>>(serverResponse.dataResponse);
            foreach (AssetBundleServerData asset in assets)
            {
                string fileURL = gameMaster.ServerController.currentEnvironment.serverURI + "/api/" + asset.url;
                assetBundleDownloads.Add(fileURL, StartCoroutine(gameMaster.AssetBundleManager.DownloadAndCache(fileURL, asset.version)));
            }
        }
        else {
            Debug.LogWarning("Could not download Asset Bundle");
        }
    }

    IEnumerator WaitForAssetBundles()
    {
        foreach (KeyValuePair<string, Coroutine> kvp in assetBundleDownloads)
        {
            yield return kvp.Value;
        }
    }

    public IEnumerator ShowDailyRewardsCo() {
        ServerResponse serverResponse = new ServerResponse(this, "gamestate/daily_rewards");
        yield return serverResponse.coroutine;

        if (serverResponse.status)
        {
            List<BalancingRequirement> rewards = ServerController.DeserializeData<List<BalancingRequirement>>(serverResponse.dataResponse, "rewards");
            if (rewards != null && rewards.Count > 0) {
                // show the ui with the current reward
                int rewardIndex = ServerController.DeserializeData<int>(serverResponse.dataResponse, "current_reward_index");

                GUIFrameWindowDailyRewards dailyRewards = Singleton<GUIController>.Instance.frames.dailyRewards;
                dailyRewards.Show();
                dailyRewards.SetRewards(rewards, rewardIndex);
            }
        }
    }

    // In case the app is to fast in browser if it loses focus...
    void OnApplicationFocus(bool hasFocus) {
        isPaused = !hasFocus;
        if (hasFocus) {
            ReloadVillage();

            // Delete all notifications such as Wood Wars (has 1 notification without content), because otherwise they stay in the notification bar
            GameMaster.Instance.PushNotificationManager.RemoveNotifications();
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        isPaused = pauseStatus;
        if (!pauseStatus) {
            ReloadVillage();

            // Delete all notifications such as Wood Wars (has 1 notification without content), because otherwise they stay in the notification bar
            GameMaster.Instance.PushNotificationManager.RemoveNotifications();
        }
    }


    private void ReloadVillage() {

        if (!tutorialGO) {
            tutorialGO = GameObject.Find("Tutorial");
        }
        // Unity does not destroy the old gameobject but makes it inactive. So the find in the line before will work but if the app reloads a new gameobject tutorial is created; in this case transform.Find (at least on the gameobject set inactive from before) will return null
        if (tutorialGO && tutorialGO.transform.Find("Start Tutorial")) {
            // don't run this when we are in the tutorial
            return;
        }

        if (IsStartingFirstTime) {
            return;
        }

        StartCoroutine(ReloadVillageCo());
    }

    private IEnumerator ReloadVillageCo() {

        // Load instant game state
        allBuildings = new ServerResponse(this, "gamestate/buildings");
        allProcesses = new ServerResponse(this, "gamestate/buildings/processes");

        yield return allBuildings.coroutine;
        yield return allProcesses.coroutine;

        List<BuildingServerData> buildings = ServerController.DeserializeData<List<BuildingServerData>>(allBuildings.dataResponse, "placed_objects");
        Dictionary<int, List<ProcessServerData>> allProcessesFromServer = ServerController.DeserializeData<Dictionary<int, List<ProcessServerData>>>(allProcesses.dataResponse, "placed_processes");

        if (buildings == null || allProcessesFromServer == null)
        {
            yield break;
        }

        foreach (BuildingServerData building in buildings) {

            if (building != null && !building.asset_id.Contains("obstacle")) {

                if (allProcessesFromServer.ContainsKey(building.id)) {

                    List<ProcessServerData> processes = allProcessesFromServer[building.id];

                    if (processes.Count > 0) {
                        BuildingController bCtrl = GameMaster.Instance.BuildingManager.GetBuilding(building.id);
                        if (bCtrl != null) {
                            bCtrl.LoadProcessesFromServer(processes);
                        }
                    }
                }
            }
        }
    }
}
