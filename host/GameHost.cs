// The start: does the engine's part for the game. It starts the game server stand-in (or uses the
// URL in GAME_SERVER_URI), builds the game's scenes when the game loads them and runs the frames.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameHost
{
    public static GameServer.Server Server { get; private set; }

    /// <summary>How often the game has broadcast loadingFinished since the boot.</summary>
    public static int VillagesLoaded { get; private set; }

    /// <summary>Starts the game as the program does: a fresh engine, the server, scene_Loading.</summary>
    public static void Boot(string serverUri = null)
    {
        Engine.Reset();
        Messenger.Cleanup();
        VillagesLoaded = 0;
        if (Server != null)
        {
            Server.Dispose();
            Server = null;
        }
        if (string.IsNullOrEmpty(serverUri))
        {
            Server = GameServer.Server.Start(0);
            serverUri = Server.Url;
        }
        string uri = serverUri;
        Engine.RegisterScene("scene_Loading", () => BuildLoading(uri), Complete);
        Engine.RegisterScene("scene_Main", BuildMain, Complete);
        Engine.RegisterScene("scene_GUI", BuildGUI, Complete);
        RegisterPrefabs();
        SceneManager.LoadScene("scene_Loading");
    }

    // The prefabs of the game's asset bundle, with the components their users look up; no art.
    static void RegisterPrefabs()
    {
        int tapable = LayerMask.NameToLayer("Tapable");
        Prefab("pref_BuildingContainer", tapable, typeof(BoxCollider), typeof(UnityEngine.AI.NavMeshObstacle), typeof(ColliderHolddownHandler), typeof(BuildingController));
        Prefab("pref_VillagerMale", tapable, typeof(BoxCollider), typeof(Animator), typeof(VillagerController));
        Prefab("pref_VillagerFemale", tapable, typeof(BoxCollider), typeof(Animator), typeof(VillagerController));
    }

    static void Prefab(string name, int layer, params Type[] components)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        prefab.layer = layer;
        foreach (Type component in components)
        {
            prefab.AddComponent(component);
        }
        Engine.RegisterResource(name, prefab);
    }

    /// <summary>Presses the active, interactable button of that name, as a player's tap would.</summary>
    public static bool Press(string name)
    {
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (button.name == name && button.interactable)
            {
                button.onClick.Invoke();
                return true;
            }
        }
        Debug.LogWarning("No button " + name + " to press");
        return false;
    }

    // The player presses a shown button by typing its name, e.g. ConfirmButton in the terms consent window.
    public static void Main(string[] args)
    {
        ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = System.Console.ReadLine()) != null)
            {
                typed.Enqueue(line.Trim());
            }
        }) { IsBackground = true }.Start();
        Boot(Environment.GetEnvironmentVariable("GAME_SERVER_URI"));
        while (true)
        {
            string name;
            while (typed.TryDequeue(out name))
            {
                Press(name);
            }
            Engine.Step();
            Thread.Sleep(16);
        }
    }

    static GameObject Add(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    // Gives the wired objects the parts that a scene's objects hold beside their script.
    static void Complete()
    {
        foreach (MonoBehaviour c in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (c is GUIFrame && c.GetComponentInChildren<CanvasGroup>(true) == null)
            {
                // The frame's content lies under its canvas group, which shows and hides it.
                Transform group = Add("CanvasGroup", c.transform, typeof(CanvasGroup)).transform;
                while (c.transform.childCount > 1)
                {
                    c.transform.GetChild(0).SetParent(group, false);
                }
            }
            GUIFrameQuestBar questBar = c as GUIFrameQuestBar;
            if (questBar != null && questBar.defaultItem.GetComponent<QuestBarItem>() == null)
            {
                questBar.defaultItem.AddComponent<Button>();
                questBar.defaultItem.AddComponent<Animator>();
                questBar.defaultItem.AddComponent<QuestBarItem>();
            }
            if (c is ProgressBar && c.GetComponentInParent<Slider>() == null)
            {
                c.gameObject.AddComponent<Slider>();
            }
        }
    }

    // A root GameMaster with its child managers, added first (it runs first in the script order).
    static void BuildLoading(string serverUri)
    {
        Transform master = Add("GameMaster", null, typeof(GameMaster)).transform;
        ServerEnvironmentData production = ScriptableObject.CreateInstance<ServerEnvironmentData>();
        production.title = "Production";
        production.serverURI = serverUri;
        Add("ServerController", master, typeof(ServerController)).GetComponent<ServerController>().serverEnvironmentProduction = production;
        Add("LevelManager", master, typeof(LevelManager));
        Add("GameStateManager", master, typeof(GameStateManager));
        Add("SceneLoadingManager", master, typeof(SceneLoadingManager));
        Add("GTAssetBundleManager", master, typeof(GTAssetBundleManager));
        Add("QuestManager", master, typeof(QuestManager));
        Add("FacebookSDK", master, typeof(FacebookSDK));
        Add("LocaManager", master, typeof(LocaManager));
        Add("AdsManager", master, typeof(AdsManager));
        Add("PushNotificationManager", master, typeof(PushNotificationManager));
        Add("TimeManager", master, typeof(TimeManager));
        Add("AnalyticsManager", master, typeof(CyviVel.AnalyticsManager));
        Add("LoadingScreenGUI", null, typeof(LoadingScreenGUI));
        Add("Console", null, typeof(Console));
    }

    static void BuildMain()
    {
        Messenger.AddListener("loadingFinished", () =>
        {
            VillagesLoaded++;
            Debug.Log("Loading finished: the village is loaded");
        });
        Add("CameraController", null, typeof(Camera), typeof(CameraController)).tag = "MainCamera";
        Add("ConstructionManager", null, typeof(ConstructionManager));
        Add("GridController", null, typeof(GridController));
        Add("BuildingManager", null, typeof(BuildingManager));
        Add("VillagerManager", null, typeof(VillagerManager));
        Add("InputManager", null, typeof(InputManager));
        Add("FlowerManager", null, typeof(FlowerManager));
        Add("DecalsManager", null, typeof(DecalsManager));
        Add("AudioManager", null, typeof(AudioManager));
    }

    // GUIController with its Canvas and CanvasGroup; its frames are found or made by the wiring.
    static void BuildGUI()
    {
        Transform gui = Add("GUI", null, typeof(Canvas), typeof(CanvasGroup), typeof(GUIController)).transform;
        Add("Tutorial", gui, typeof(TutorialController));
    }
}
