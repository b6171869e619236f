/*
 * Gathers the string keys, routes, names and a few numbers that the game shares, in nested structs
 * of GlobalNames, so callers use one constant instead of repeating a literal. The structs hold no
 * state. They group constants by use: stored preferences, localisation lookups, animator
 * parameters, server routes, balancing keys, messenger event names, scene and prefab names, and
 * comparison operators. Several constants are only prefixes or suffixes that callers join with an
 * item key, as the inventory does with its messenger events. GridDimension, at the end, is a small
 * serializable grid coordinate that converts to a world-space position.
 */
using UnityEngine;

/// <summary>
/// Holds only nested types and no instance members, so no code needs an instance of it.
/// </summary>
public class GlobalNames {
	/// <summary>
	/// Inside GlobalNames this struct's name hides UnityEngine.PlayerPrefs, so code in this class
	/// must write UnityEngine.PlayerPrefs in full to reach Unity's store.
	/// </summary>
	public struct PlayerPrefs
	{
		/// <summary>
		/// Public const strings are copied into each assembly that uses them when it is compiled,
		/// so a changed value reaches that assembly only after it is rebuilt.
		/// </summary>
		public const string auth_token = "auth_token";
		public const string nextTip = "nextTipCached";
		public const string uuid = "uuid";
		public const string account_id = "account_id";
		public const string fb_token = "fb_token";
		public const string mail = "mail";
		public const string mailLoggedIn = "mailLoggedIn";
		public const string language = "language";
		public const string termsConsent = "termsConsent";
		public const string pushConsentAsked = "pushConsentAsked";

		public const string musicEnabled = "music_enabled";
		public const string soundEnabled = "sound_enabled";
	}

	/// <summary>
	/// Names used to look up localised text: category names, entry names and language codes.
	/// </summary>
	public struct Localisation
	{
		/// <summary>
		/// Unlike its neighbours this is a static field, not a const, so it is read at each use
		/// rather than compiled into callers, and it can be reassigned at runtime.
		/// </summary>
		internal static string description = "_description";

		/// <summary>
		/// ShowStorageFullDialog in the inventory passes the literal "gui" category rather than one
		/// of these.
		/// </summary>
		public struct Category
		{
			internal const string errors = "errors";
			internal const string goods = "goods";
			internal const string events = "events";
			internal const string achievements = "achievements";
			internal const string tips = "tips";
		}

		public struct Entries
		{
			internal const string softCurrency = "soft";
			internal const string hardCurrency = "hard";
		}

		/// <summary>
		/// Codes use language_REGION form with an underscore, such as en_GB, not the hyphenated
		/// form.
		/// </summary>
		public struct LanguageKeys
		{
			internal const string english = "en_GB";
			internal const string german = "de_DE";
			internal const string italian = "it_IT";
			internal const string french = "fr_FR";
			internal const string spanish = "es_ES";
		}
	}


	/// <summary>
	/// Plain string prefixes: joining prefab with a name such as storage gives "pref_storage".
	/// </summary>
	public struct Prefixes
	{
		internal const string prefab = "pref_";
		internal const string sprite = "spr_";

	}


	/// <summary>
	/// When these go to Unity's Animator by name, each must match a parameter in the controller
	/// exactly. A misspelling compiles but finds no parameter.
	/// </summary>
	public struct AnimatorParameter
	{
		internal const string show = "SHOW";
		internal const string speed = "SPEED";
		internal const string highlighted = "HIGHLIGHTED";
		internal const string normal = "NORMAL";
		internal const string disabled = "DISABLED";
		internal const string finished = "FINISHED";
		internal const string claim = "CLAIM";
		internal const string working = "WORKING";
		internal const string tapped = "TAPPED";

		/// <summary>
		/// Every villager action shares the ACTION_ prefix. greet and greetothers are distinct
		/// parameters.
		/// </summary>
		public struct Villager
		{
			internal const string greet = "ACTION_GREET";
			internal const string drinking = "ACTION_DRINKING";
			internal const string dirndldrahn = "ACTION_DIRNDLDRAHN";
			internal const string playingAccordion = "ACTION_ACCORDION";
			internal const string playingTuba = "ACTION_TUBA";
			internal const string hatThrowing = "ACTION_HATTHROWING";
			internal const string schuhplattler = "ACTION_SCHUHPLATTLER";
			internal const string carryingBasket = "ACTION_CARRYBASKET";
			internal const string sitting = "ACTION_SITTING";
			internal const string celebrate = "ACTION_CELEBRATE";
			internal const string dance = "ACTION_DANCE";
			internal const string schunkeln = "ACTION_SCHUNKELN";
			internal const string greetothers = "ACTION_GREET_OTHERS";
			internal const string drinkwine = "ACTION_DRINKWINE";
			internal const string drinking02 = "ACTION_DRINKING02";
			internal const string scything = "ACTION_SCYTHING";
			internal const string carousel01 = "ACTION_CAROUSEL01";
		}

	}


	/// <summary>
	/// State names, kept apart from the parameter names above, because OPEN and CLOSED name states
	/// rather than parameters.
	/// </summary>
	public struct AnimatorStateName
	{
		internal const string open = "OPEN";
		internal const string closed = "CLOSED";
	}


	/// <summary>
	/// API has a slash on both sides and the routes below have none at the start, so API +
	/// Route.Account.loginAccount gives "/api/accounts/login".
	/// </summary>
	public struct Server
	{
		internal const string API = "/api/";

		public struct Route
		{
			internal const string serverstatus = "serverstatus";

			internal const string requestBalancing = "balancing/all";
			/// <summary>
			/// Ends in a slash, so appending a value such as Platforms.android gives
			/// "cdn/assets/platform/Android".
			/// </summary>
			internal const string requestAssets = "cdn/assets/platform/";
			/// <summary>
			/// Ends in a slash, so appending a language code such as LanguageKeys.german gives
			/// "localisation/de_DE".
			/// </summary>
			internal const string requestLocalisation = "localisation/";


			public struct Account
			{
				internal const string pushRegister = "accounts/push_register";
				internal const string createAccount = "accounts/create";
				internal const string loginAccount = "accounts/login";
				internal const string deleteAccount = "accounts/delete";
				internal const string updateAccount = "accounts/update";
				internal const string claimFB = "accounts/claim/facebook";
				internal const string loginFB = "accounts/login/facebook";
				internal const string claimMail = "accounts/claim/email";
				internal const string loginMail = "accounts/login/email";
				internal const string listAllUsers = "accounts/list";
				internal const string info = "accounts/info";

			}

			public struct Cheats
			{
				internal const string godMode = "accounts/god";
				internal const string resetPlayer = "accounts/reset";
				internal const string fastMode = "accounts/fast_mode";
			}

			public struct Gamestate
			{

				internal const string collectFlowers = "gamestate/collect_flowers";
				internal const string salvage = "gamestate/salvage";
				internal const string achievements = "gamestate/achievements";

				internal const string placeBuilding = "gamestate/buildings/place";
				internal const string upgradeBuilding = "gamestate/buildings/upgrade";
				internal const string moveBuilding = "gamestate/buildings/move";
				/// <summary>
				/// Ends in a slash, unlike its siblings, so a value appended to it becomes the last
				/// path segment.
				/// </summary>
				internal const string showBuilding = "gamestate/buildings/";
				internal const string deconstructBuilding = "gamestate/buildings/deconstruct";

				internal const string processesAllBuildings = "gamestate/buildings/processes";
				/// <summary>
				/// {0} is a composite-format placeholder, so string.Format with 7 gives
				/// "gamestate/buildings/7/process".
				/// </summary>
				internal const string processesSingleBuilding = "gamestate/buildings/{0}/process";

				internal const string produce = "gamestate/buildings/produce";
				internal const string collect = "gamestate/buildings/collect";
				internal const string boost = "gamestate/buildings/boost";

				/// <summary>
				/// The auto_ routes mirror produce, collect, boost and the process routes above as
				/// separate endpoints.
				/// </summary>
				internal const string autoProduce = "gamestate/buildings/auto_produce";
				internal const string autoCollect = "gamestate/buildings/auto_collect";
				internal const string autoBoost = "gamestate/buildings/auto_boost";
				internal const string autoProcess = "gamestate/buildings/auto_process";

				internal const string requestAllBuildings = "gamestate/buildings";
				internal const string requestInventory = "gamestate/inventory";
				internal const string dailyRewards = "gamestate/daily_rewards";
				internal const string videoReward = "gamestate/video";

				public struct Lottery
				{
					internal const string getPossibleRewardsAndPay = "gamestate/lotteries";
					internal const string draw = "gamestate/lotteries/draw";
				}


				public struct Quests
				{
					internal const string openQuests = "gamestate/quests";
					internal const string markAsSeen = "gamestate/quests/start";
					internal const string completeQuest = "gamestate/quests/complete";
					internal const string contribute = "gamestate/quests/contribute";
					/// <summary>
					/// Also a format string: formatting with a season value fills {0} as the last
					/// path segment.
					/// </summary>
					internal const string seasonalQuestStaticInfo = "gamestate/quests/seasonal/{0}";
				}
			}
			public struct Social
			{


				internal const string requestRank = "social/leaderboards/ranks";
				internal const string mostXP = "social/leaderboards/xp";
				internal const string mostAchievements = "social/leaderboards/achievement";
				internal const string mostSoft = "social/leaderboards/soft_currency";
				internal const string getFriends = "social/friends";
				internal const string guildRankList = "social/leaderboards/guilds";

				public struct Guild
				{
					internal const string acceptInvite = "social/guilds/accept";
					internal const string promoteMember = "social/guilds/appoint";
					internal const string approveRequest = "social/guilds/approve";
					internal const string createGuild = "social/guilds/create";
					internal const string demoteMember = "social/guilds/dismiss";
					internal const string inviteMember = "social/guilds/invite";
					internal const string joinGuild = "social/guilds/join";
					internal const string leaveGuild = "social/guilds/leave";
					internal const string listGuilds = "social/guilds/list";
					internal const string ownGuild = "social/guilds/own";
					internal const string kickMember = "social/guilds/kick";
				}
			}

			public struct Store
			{
				internal const string getAdsStatus = "store/get_ads_status";
				internal const string buyHard = "store/purchase_hard";
				internal const string buySoft = "store/buy_soft";
				internal const string unlockMayorSlot = "store/unlock_automated_production";

				internal const string getUnlocks = "store/unlocks";
			}
		}
	}

	/// <summary>
	/// Strings that occur inside balancing data, as opposed to the names and routes above.
	/// </summary>
	public struct Balancing
	{
		public struct Action
		{
			internal const string idle = "idle";
			internal const string build = "build";
			internal const string produce = "produce";
			internal const string destroy = "destroy";
			internal const string start = "start";
			internal const string complete = "complete";
			internal const string contribute = "contribute";
			internal const string endless = "endless";
		}

		public struct SpecialProcesses
		{
			internal const string constructing = "constructing";
			internal const string upgrading = "upgrading";
		}

		public struct Type
		{
			// Conditions
			internal const string Give = "GIVE";
			internal const string Have = "HAVE";

			// Rewards
			internal const string Produce = "PROD";
			internal const string Earn = "EARN";
			internal const string InstantEarn = "INSTANT_EARN";

			// Default
			internal const string Is = "IS";
		}

		/// <summary>
		/// The inventory reads Capacity as its storage limit. It sends XP, Soft and Hard rewards to
		/// collection orbs instead of adding them directly. LevelManager stores the player's level
		/// under Level and listens to XP changes.
		/// </summary>
		public struct Reference
		{

			internal const string Idle = "idle";
			internal const string Soft = "soft";
			internal const string Hard = "hard";
			internal const string XP = "xp";
			internal const string flower = "flower";
            internal const string GUILD_XP = "neighbourhood_xp";
            internal const string Level = "lvl";
			internal const string Villager = "villager";
			internal const string VillagerToken = "villager_token";

			internal const string AchievementCount = "achievement_count";
			internal const string Capacity = "capacity";
			internal const string StandardQuestCount = "standard_quest_count";
			internal const string GuildQuestCount = "guild_quest_count";
			internal const string VillageQuestCount = "village_quest_count";
			internal const string DailyQuestCount = "daily_quest_count";

			/// <summary>
			/// The four quest count keys above all end in this suffix.
			/// </summary>
			internal const string QuestsCompletedSuffix = "_count";
			internal const string guildHallToken = "guild_token";
			internal const string adRewardCurrency = "ad_reward_hard";
		}

		/// <summary>
		/// Names of single global balancing values, not of items.
		/// </summary>
		public struct Global
		{
			internal const string HardCostPerMin = "hard_cost_per_min";
			internal const string HardCostRange = "hard_cost_range";
			internal const string DailyLoginMult = "daily_login_multiplier";

			internal const string HardToSoft = "hard_to_soft_multiplier";
			internal const string SalvageMultiplier = "salvage_cost_multiplier";

			internal const string NavMeshOffset = "villager_navmesh_offset";
			internal const string QuestSpawnDelay = "quest_spawn_delay";

			internal const string FlowerCount = "flower_count";
			internal const string FlowerRepsawnTime = "flower_respawn_time";
		}
	}


	public struct Distribution
	{
	    internal const string androidAppID = "YOUR_ANDROID_SENDER_ID";
		internal const string oneSignalAppId = "YOUR_ONESIGNAL_APP_ID";
	}


	public struct Platforms
	{
		internal const string android = "Android";
		internal const string iOS = "iOS";
		internal const string windows = "Windows";
	}

	/// <summary>
	/// A member's status in a guild. none is a value of its own, not an absent entry.
	/// </summary>
	public struct Guild
	{
		public struct Status
		{
			internal const string active = "active";
			internal const string invited = "invited";
			internal const string pending = "pending";
			internal const string none = "none";
		}
	}

	/// <summary>
	/// When looked up by name, these must match the layer names set in the Unity project.
	/// </summary>
	public struct Layers
	{
		public const string decal = "Decal";
		public const string tapable = "Tapable";
	}

	public struct Art
	{
		public const float scaleDesigns = 512f;
	}


	public struct Quest
	{
		public struct Status
		{
			public const string fresh = "fresh";
			public const string completed = "completed";
		}
	}


	/// <summary>
	/// Scene names are looked up as strings, so a renamed scene asset no longer matches.
	/// </summary>
	public struct Scenes
	{
		public const string loading = "scene_Loading";
		public const string main = "scene_Main";
		public const string gui = "scene_GUI";
	}

	public struct Prefabs
	{
		internal const string constructionTent = "Building_Construction_Tent";

		public struct Effects
		{
			internal const string levelUpFX = "fx_levelup";
			internal const string coinsFX = "fx_coins_pickup";
			internal const string xpFX = "fx_xp_pickup";
			internal const string smokeFX = "fx_smokeIndustrial";
			internal const string flowerFX = "fx_flowers_pickup";
		}
	}

	public struct Buildings
	{
		/// <summary>
		/// all_buildings is -1, so the other values count from 0: production 0, event 1, special 2,
		/// deco 3. Only those four are valid as indexes after a cast to int.
		/// </summary>
		public enum Category
		{
			all_buildings = -1,
			production_buildings,
			event_buildings,
			special_buildings,
			deco_buildings
		}

		public struct Reference
		{
			internal const string Obstacle = "obstacle";
			internal const string VillageSquare = "village_square";
			internal const string SeasonalSquare = "seasonal_square";
			internal const string Storage = "storage";
			internal const string Townhall = "town_hall";
			internal const string Guildhall = "guildhall";
			internal const string Residence = "residence";
			internal const string Church = "church";
		}

		/// <summary>
		/// Slash-separated child paths of the kind Transform.Find takes. quest ends in a slash, so
		/// a name appended to it forms a deeper path.
		/// </summary>
		public struct AnchorTransforms
		{
			internal const string smoke = "mdl/ANCHORS/SMOKE";
			internal const string production = "mdl/PRODUCTION";
			internal const string beforeQuest = "mdl/BEFORE_QUEST";
			internal const string quest = "mdl/QUEST/";
		}
	}

	
	/// <summary>
	/// Event names for the messenger. inventoryAbsoluteUpdate and inventoryRelativeUpdate end in an
	/// underscore because InventoryController appends the item key. For example,
	/// inventoryAbsoluteUpdate + xp gives "inventoryAbsoluteUpdate_xp", which LevelManager
	/// subscribes to.
	/// </summary>
	public struct Messenger
	{
		public struct Analytics
		{
			internal const string hardCurrencySpent = "hardCurrencySpent";
			internal const string hardCurrencyBought = "hardCurrencyBought";
			internal const string hardCurrencyEarned = "hardCurrencyEarned";
			internal const string tutorialStarted = "tutorialStarted";
			internal const string tutorialStepCompleted = "tutorialStepCompleted";
			internal const string tutorialCompleted = "tutorialCompleted";
			internal const string userCreate = "userCreate";
			internal const string userLogin = "userLogin";

		}

		public struct Sound
		{
			internal const string buttonPressed = "buttonPressed";
			internal const string buildingClosed = "buildingClosed";
			internal const string construction = "construction";
			internal const string constructionFinished = "constructionFinished";
			/// <summary>
			/// A prefix. Sound names for opened buildings are built by appending to it.
			/// </summary>
			internal const string buildingOpenedPrefix = "buildingOpened_";
			internal const string levelUp = "levelUp";
			internal const string pickUp = "pickUp";
			internal const string flowerPickUp = "flowerPickUp";
			internal const string storageOpened = "storageOpened";
			internal const string townhallOpened = "townhallOpened";
			internal const string villagesquareOpened = "villagesquareOpened";
			internal const string windowClosed = "windowClosed";
			internal const string windowOpened = "windowOpened";
			internal const string villagerGreetMale = "villagerGreetMale";
			internal const string villagerGreetFemale = "villagerGreetFemale";
			internal const string boosted = "boosted";

			/// <summary>
			/// These use snake_case. Messenger.productionStarted further down is
			/// "productionStarted", a different string and so a different event.
			/// </summary>
			internal const string productionStarted = "production_started";
			internal const string productionFinished = "production_finished";
			internal const string villageQuestSuccess = "village_quest_success";
		}

		public struct Push
		{
			/// <summary>
			/// Has the same string as Sound.buttonPressed, so both constants name one event.
			/// </summary>
			internal const string buttonPressed = "buttonPressed";
		}


		/// <summary>
		/// Broadcast with the item key and its new total after each accepted change.
		/// </summary>
		internal const string inventoryAbsoluteUpdate = "inventoryAbsoluteUpdate_";
		/// <summary>
		/// Broadcast with the item key and the signed change. A set from 10 to 4 sends -6.
		/// </summary>
		internal const string inventoryRelativeUpdate = "inventoryRelativeUpdate_";
		internal const string locaLoaded = "locaLoaded";
		internal const string loadingStatus = "loadingStatus";

		internal const string offlineNotification = "offline_notification";
		internal const string onlineNotification = "online_notification";

		internal const string loadingAssetBundleStarted = "loadingAssetBundleStarted";
		internal const string loadingAssetBundleProgress = "loadingAssetBundleProgress";
		internal const string loadingAssetBundleFinished = "loadingAssetBundleFinished";
		internal const string loadedVillageFinished = "loadingFinished";
		internal const string balancingLoaded = "balancingLoaded";

		internal const string productionStarted = "productionStarted";
		internal const string questAdded = "questAdded";
		internal const string triedLoginWithFacebook = "triedLoginWithFacebook";


	}
	
	/// <summary>
	/// InventoryController.CheckHaveRequirement matches a requirement's operant against these
	/// strings. Any other operant logs an error and fails the check.
	/// </summary>
	public struct Operator
	{
		internal const string Equal = "=";
		internal const string NotEqual = "!=";
		internal const string Greater = ">";
		internal const string GreaterEqual = ">=";
		internal const string Less = "<";
		internal const string LessEqual = "<=";
	}

	public struct MagicNumbers
	{
		public const float flyCameraToBuildingTime = 0.5f;
		public const float collectableSpawnOffset = 5f;
	}



}

/// <summary>
/// Serializable lets Unity store instances in serialized fields. Only x and z are kept, as grid
/// cells.
/// </summary>
[System.Serializable]
public class GridDimension 
{
	[SerializeField]
	public int x, z;

	public GridDimension(int _x, int _z)
	{
		x = _x;
		z = _z;
	}

	public Vector3 Position3D()
	{
		// Shifts x and z back by half a unit and puts y at 0, so cell (3, 4) gives (2.5, 0, 3.5).
		return new Vector3(x-0.5f, 0, z - 0.5f);
	}
}
