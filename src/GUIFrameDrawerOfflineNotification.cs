/*
 * Shows an offline notice over other windows when Messenger reports offline and hides it after
 * online, with an animator fade when one is set. A coroutine polls server status every
 * checkConnectionTimeSec seconds; during loading, a reply after being offline restarts the game.
 * After loadingFinished, polling stops, and the refresh button resyncs inventory and quests
 * instead of restarting. The isOffline, coroutineRunning and inLoadingScene flags are shared
 * between the Messenger handlers and the coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUIFrameDrawerOfflineNotification : GUIFrameDrawer {

    public Button RefreshButton;
    public Text DetailDescription;
    public Animator OfflineWindowAnimator;
    public int checkConnectionTimeSec = 5;
    public float WaitForAnimation = 0.2f;

    private bool coroutineRunning = false;
    private bool isOffline = false;
    private Coroutine checkConnectionCo;
    private bool inLoadingScene = true;

    public override void Start() {
        base.Start();
        DetailDescription.gameObject.SetActive(false);
        Messenger.AddListener<string>("offline_notification", this.OnOffline);
        Messenger.AddListener("online_notification", this.OnOnline);
        Messenger.AddListener("loadingFinished", this.ChangeButtonBehaviourToRefresh);
        RefreshButton.onClick.AddListener(this.RestartGame);
        // Polling starts in Start, so loading is watched even before any offline message.
        checkConnectionCo = StartCoroutine(this.CheckInternetConnectionAuto());
        coroutineRunning = true;
    }

    private void OnOffline(string error = "")
    {
        isOffline = true;
        if (!string.IsNullOrEmpty(error))
        {
            DetailDescription.gameObject.SetActive(true);
            // The localised text, looked up by the label's object name, is a format template, and
            // the error fills its {0}.
            DetailDescription.text = string.Format(GameMaster.Instance.LocaManager.GetLocalisedString(DetailDescription.name), error);
        }
        // Skips setting the current frame, so the window already open stays current and visible.
        this.ShowWithoutHidingOtherWindows();
        if (OfflineWindowAnimator != null)
        {
            StartCoroutine(WaitForAnimatorToInitialize());
        }
        // Restarts polling if ChangeButtonBehaviourToRefresh or DoAfterAnimation stopped it.
        if (!coroutineRunning){
            coroutineRunning = true;
            checkConnectionCo = StartCoroutine(this.CheckInternetConnectionAuto());
        }
    }

    IEnumerator WaitForAnimatorToInitialize()
    {
        while (!OfflineWindowAnimator.isInitialized)
        {
            // Waits one frame at a time until the animator can take parameters.
            yield return false;
        }
        OfflineWindowAnimator.SetBool("SHOW", true);
    }

    private void OnOnline()
    {
        // Online messages do nothing while the notice is hidden.
        if (!IsShown)
        {
            return;
        }
        if (OfflineWindowAnimator != null && OfflineWindowAnimator.isInitialized)
        {
            OfflineWindowAnimator.SetBool("SHOW", false);
        }
        StartCoroutine(WaitForAnimationToFinish());
        SetIsOffline(false);
    }

    void SetIsOffline(bool value = false)
    {
        isOffline = value;
    }

    private void DoAfterAnimation()
    {
        DetailDescription.gameObject.SetActive(false);
        // While still loading, polling keeps running so that a later offline spell can still
        // restart the game.
        if (!inLoadingScene)
        {
            coroutineRunning = false;
            StopCoroutine(checkConnectionCo);   
        }
        base.Hide();
    }

    IEnumerator WaitForAnimationToFinish()
    {
        yield return new WaitForSeconds(WaitForAnimation);
        // A notice shown again meanwhile stays up.
        if (!isOffline)
            DoAfterAnimation();
    }

    public void InjectToGUI()
    {
        Singleton<GUIController>.Instance.InjectOfflineNotificationWindow(this);
    }

    /// <summary>
    /// Closing through the GUI controller has no effect; only DoAfterAnimation hides the notice,
    /// via base.Hide.
    /// </summary>
    public override void Hide()
    {
        // do not hide
    }

    void Refresh()
    {
        // resync if player is playing
        Debug.LogError("Resync Inventory because of Offline Notification");
        GameMaster.Instance.Inventory.ResyncWithServer();
        GameMaster.Instance.QuestManager.FetchNewQuests();
    }

    void ChangeButtonBehaviourToRefresh()
    {
        if (checkConnectionCo != null && this != null)
        {
            StopCoroutine(checkConnectionCo);    
        }
        coroutineRunning = false;
        inLoadingScene = false;
        RefreshButton.onClick.RemoveListener(this.RestartGame);
        RefreshButton.onClick.AddListener(this.Refresh);
    }

    void RestartGame()
    {
        Singleton<SceneLoadingManager>.Instance.RestartGame();
    }

    IEnumerator CheckInternetConnectionAuto()
    {
        while (true)
        {
            // Read before the request: its success broadcasts online_notification, and OnOnline
            // clears isOffline before the reply is checked here.
            bool wasOffline = isOffline;
            ServerResponse response = new ServerResponse(this, "serverstatus", null);
            yield return response.coroutine;
            // E.g. being offline before this request and getting a reply now restarts the game and
            // ends polling while loading; after loading, a reply changes nothing here.
            if (wasOffline && response.dataResponse != null)
            {
                if (inLoadingScene)
                {
                    RestartGame();
                    break;
                }
            }
            yield return new WaitForSeconds(checkConnectionTimeSec);
        }
    }
}
