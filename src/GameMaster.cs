/*
 * Holds the single persistent game master through which other code reaches every manager. The
 * first instance keeps itself across scene loads and, in Awake, finds its own child components for
 * the privately set managers. The publicly settable managers are filled by components registering
 * themselves, as ConstructionManager, GridController, FlowerManager and DecalsManager do in their
 * own Awake. Any later copy destroys its game object and leaves Instance as it was.
 */
using UnityEngine;

public class GameMaster : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; managers that register without a null check need this Awake to run
    /// before theirs.
    /// </summary>
    public static GameMaster Instance;

    public ConstructionManager ConstructionManager { get; set; }

    public InventoryController Inventory { get; set; }

    public GridController Grid { get; set; }

    public GlobalBalancing Balancing { get; set; }

    public TutorialController TutorialController { get; set; }

    public BuildingManager BuildingManager { get; set; }

    public VillagerManager VillagerManager { get; set; }

    public InputManager InputManager { get; set; }

    public FlowerManager FlowerManager { get; set; }

    public DecalsManager DecalsManager { get; set; }
    
    public AudioManager AudioManager { get; set; }

	public TimeManager TimeManager { get; set; }

	public UserConfig UserConfig { get; private set; }

    public LevelManager LevelManager { get; private set; }

    public ServerController ServerController { get; private set; }

    public GameStateManager GameStateManager { get; private set; }

    public SceneLoadingManager SceneLoadingManager { get; private set; }

    public GTAssetBundleManager AssetBundleManager { get; private set; }

    public QuestManager QuestManager { get; private set; }
    
    public FacebookSDK FacebookSDK { get; private set; }

	public LocaManager LocaManager{ get; private set; }

    public AdsManager AdsManager { get; private set; }

    public PushNotificationManager PushNotificationManager { get; private set; }

    public CyviVel.AnalyticsManager AnalyticsManager { get; private set; }

    private void Awake()
    {
        if (Instance != null)
        {
            // Destroys the whole object, including any child managers on the copy.
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this);

            UserConfig = new UserConfig();
            // GetComponentInChildren also searches this object itself and returns null when
            // nothing matches, which leaves that manager unset.
            LevelManager = Instance.GetComponentInChildren<LevelManager>();
            ServerController = Instance.GetComponentInChildren<ServerController>();
            GameStateManager = Instance.GetComponentInChildren<GameStateManager>();
            SceneLoadingManager = Instance.GetComponentInChildren<SceneLoadingManager>();
            AssetBundleManager = Instance.GetComponentInChildren<GTAssetBundleManager>();
            QuestManager = Instance.GetComponentInChildren<QuestManager>();
            FacebookSDK = Instance.GetComponentInChildren<FacebookSDK>();
            LocaManager = Instance.GetComponentInChildren<LocaManager>();
            AdsManager = Instance.GetComponentInChildren<AdsManager>();
            PushNotificationManager = Instance.GetComponentInChildren<PushNotificationManager>();
            TimeManager = Instance.GetComponentInChildren<TimeManager>();
            AnalyticsManager = Instance.GetComponentInChildren<CyviVel.AnalyticsManager>();
        }
    }
}
