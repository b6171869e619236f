/*
 * Central singleton for the game's user interface: it tracks the one open frame, moves and toggles
 * a shared background close button, and hides or shows the whole canvas. Opening a frame through
 * SetCurrentFrame hides the one open before, and HideCurrentFrame clears it. Windows created
 * elsewhere are injected under anchors and stored in the Frames table so other code can reach
 * them. The canvas starts hidden in Awake and must be made visible later with SetVisible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIController : Singleton<GUIController>
{
  //All gui frames, pointed to
  public Frames frames;

  //Fixed buttons of the GUI
  public Buttons buttons;

  //Gets destroyed when the game master is present
  public Camera debugCamera;

  //Currently open frame
  [HideInInspector]public GUIFrame currentFrame;
  public TutorialController Tutorial;

  //GUI close button
  public Button backgroundCloseButton;
  public Transform anchorCloseButtonBackground;
  public Transform anchorCloseButtonForeground;

  //Starting points in the canvas for items
  public Transform anchorXPCollection;
  public Transform anchorSoftCollection;
  public Transform anchorHardCollection;

  //Windows anchor
  public Transform anchorWindows;

  //Anchors for fullscreen dim windows
  public Transform anchorDimFrame;

  private bool _screenshotMode = false;

  //Achievement popup
  public AchievementPopupController achievementPopup;


  /// <summary>
  /// Screenshot mode fades the canvas to zero alpha without changing interactable, and also hides
  /// the console canvas when a console exists.
  /// </summary>
  public bool ScreenshotMode
  {
    get
    {
      return this._screenshotMode;
    }
    set
    {
      this._screenshotMode = value;

      this.GetComponent<CanvasGroup>().alpha = _screenshotMode ? 0 : 1;

      if (Console.Instance != null)
        Console.Instance.HideWholeCanvas(_screenshotMode);

    }
  }

  public Canvas Canvas { get; private set; }

  private void Awake()
  {
    // The debug camera exists only for running the GUI without the game master.
    if (GameMaster.Instance != null)
      Destroy(debugCamera.gameObject);

    this.Canvas = this.GetComponent<Canvas>();
    this.backgroundCloseButton.gameObject.SetActive(false);

    //Hide everything, so buttons can set themselve up before theyr visible
    this.SetVisible(false);

  }

  public void Init()
  {
    this.frames.friendsMenu.Init();
  }

  /// <summary>
  /// Exactly one of the own-player and visiting-player GUIs is active; the tutorial runs only at
  /// the own player.
  /// </summary>
  public void SetAtOwnPlayer(bool atOwnPlayer)
  {
    this.frames.visitPlayerGUI.gameObject.SetActive(!atOwnPlayer);
    this.frames.ownGUI.gameObject.SetActive(atOwnPlayer);

    //set tutorial controller
    this.Tutorial.gameObject.SetActive(atOwnPlayer);
  }

  /// <summary>
  /// Hides the currently open frame.
  /// </summary>
  public void HideCurrentFrame()
  {
    if (this.currentFrame != null)
    {
      this.currentFrame.Hide();
    }

    // Clears the frame and hides the close button even when no frame was open.
    this.currentFrame = null;
    this.backgroundCloseButton.gameObject.SetActive(false);
  }

  /// <summary>
  /// A null frame clears the current frame without hiding it, yet still shows the close button.
  /// </summary>
  internal void SetCurrentFrame(GUIFrame newFrame)
  {
    //Keep track of what the current frame is and also hide the last one
    if (newFrame != null)
    {
      if (this.ScreenshotMode) //if newFrame -> screenshot mode needs to be reset
        this.ScreenshotMode = false;

      //Move close button so it always opens below the new frame
      if (newFrame is GUIFrameWindow)
        this.backgroundCloseButton.transform.SetParent(anchorCloseButtonForeground);
      else if (newFrame is GUIFrameDrawer)
        this.backgroundCloseButton.transform.SetParent(anchorCloseButtonBackground);

      // The previous frame is hidden only after the close button is moved, and only when a new
      // frame is given.
      if (this.currentFrame != null)
      {
        this.currentFrame.Hide();
      }
    }

    // Shown after every call, so the close button stays available while any frame is open.
    this.backgroundCloseButton.gameObject.SetActive(true);
    this.currentFrame = newFrame;
  }

  /// <summary>
  /// Unlike screenshot mode, this also blocks input by switching interactable.
  /// </summary>
  public void SetVisible(bool v)
  {
    GetComponent<CanvasGroup>().alpha = v ? 1 : 0;
    GetComponent<CanvasGroup>().interactable = v;
  }



  #region Inject windows into the gui

  /// <summary>
  /// Each inject method moves the window under its anchor, makes it the last sibling so it draws
  /// above the others there, and stores it in the frames table.
  /// </summary>
  public void InjectOfflineNotificationWindow(GUIFrameDrawerOfflineNotification gUIFrameOfflineNotification)
  {
    gUIFrameOfflineNotification.transform.SetParent(this.anchorWindows);
    gUIFrameOfflineNotification.transform.SetAsLastSibling();
    GUIController.Instance.frames.offlineNotificationDrawer = gUIFrameOfflineNotification;
  }

  public void InjectLoginWindow(GUIFrameWindowLogin gUIFrameWindowLogin)
  {
    gUIFrameWindowLogin.transform.SetParent(this.anchorWindows);
    gUIFrameWindowLogin.transform.SetAsLastSibling();
    GUIController.Instance.frames.loginWindow = gUIFrameWindowLogin;
  }

  public void InjectConsentWindow(GUIFrameWindowConsent gUIFrameWindowConsent)
  {
    gUIFrameWindowConsent.transform.SetParent(this.anchorWindows);
    gUIFrameWindowConsent.transform.SetAsLastSibling();
    GUIController.Instance.frames.consentWindow = gUIFrameWindowConsent;
  }

  public void InjectDimFrame(GUIFrameDim gUIFrameDim)
  {
    gUIFrameDim.transform.SetParent(this.anchorDimFrame);
    gUIFrameDim.transform.SetAsLastSibling();
    GUIController.Instance.frames.dimFrame = gUIFrameDim;
  }

  #endregion
}

/// <summary>
/// Serializable so the frame references can be set in the inspector; the hidden fields are only
/// filled by the inject methods.
/// </summary>
[System.Serializable]
public class Frames
{
  //Gui frames, slide in from the side
  [Space(5)]
  public Transform ownGUI;
  public VisitPlayerGUI visitPlayerGUI;
  public GUIFrameDrawerBuildMenu buildMenuDrawer;
  public GUIFrameDrawerConstruction constructionMenu;
  public GUIFrameDim dimFrame;
  public GUIFrameQuestBar questBar;
  public GUIFrameDrawerBuildingContext buildingContextMenu;
  public GUIFrameDrawerFriendsMenu friendsMenu;
  public GUIFrameDrawerOfflineNotification offlineNotificationDrawer;

  [HideInInspector]
  public GUIFrameWindowLogin loginWindow;

  [HideInInspector]
  public GUIFrameWindowConsent consentWindow;

  [Space(5)]
  //Gui windows, slide in straight up
  public GUIFrameWindowSettings settings;

  [Space(5)]
  public GUIFrameWindowQuestInfoStandard questInfoStandard;
  public GUIFrameWindowQuestInfoVillage questInfoVillage;
  public GUIFrameWindowQuestInfoSeasonalConstruct questInfoSeasonalConstruct;
  public GUIFrameWindowQuestInfoSeasonalContribute questInfoSeasonalContribute;
  public GUIFrameWindowAchievements achievementsWindow;
  public GUIFrameWindowStorage storageWindow;
  public GUIFrameWindowBuildingProduction buildingProductionWindow;
  public GUIFrameWindowSelectGoods selectItemsWindow;
  public GUIFrameWindowTownhall townhallWindow;
  public GUIFrameWindowResidence residenceWindow;
  public GUIFrameWindowDailyRewards dailyRewards;
  public GUIFrameWindowConfirmation confirmationDialoge;
  public GUIFrameWindowTutorial tutorialDialoge;
  public GUIFrameWindowLevelUp levelUpWindow;
  public GUIFrameWindowShop shopWindow;
  public GUIFrameWindowCheats cheatWindow;
  public GUIFrameWindowSeasonalQuestFinal seasonalQuestFinal;
  public GUIFrameWindowGuild guildWindow;
  public GUIFrameWindowCreateJoinGuild createJoinGuild;
  public GUIFrameWindowCreateGuild createGuild;
  public GUIFrameWindowInviteToGuild inviteToGuild;
  public GUIFrameWindowJoinGuild joinGuild;

  [Space(5)]
  public ProductionGoodDescription goodDescription;
  public BuildingUpgradeDescription upgradeDescription;
}

/// <summary>
/// Serializable group of the fixed buttons that are set in the inspector.
/// </summary>
[System.Serializable]
public class Buttons
{
  public Button buildMenuButton;
  public Button friendListButton;
}
