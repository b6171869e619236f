/*
 * Forwards game events to Unity Analytics and to the Adjust SDK. Start first configures and starts
 * Adjust, then registers one Messenger listener per event name. Each handler records a Unity
 * Analytics event, usually tracks an Adjust event using a token from AdjustEventToken, and logs a
 * line tagged [ANALYTICS]. The Adjust callbacks set in InitAdjust only log what the SDK reports
 * back.
 */
using UnityEngine;
using UnityEngine.Analytics;
using com.adjust.sdk;
using System;
using System.Collections.Generic;

namespace CyviVel
{
    public class AnalyticsManager : MonoBehaviour
    {

        /// <summary>
            /// Defines the Adjust event token for each Custom Event name we use in this app.
            /// Tokens are found in the dashboard.
            /// Tokens must be given as a string.
            /// </summary>
        private struct AdjustEventToken
        {
            public const string AppOpen = "ADJUST_EVENT_TOKEN_APP_OPEN";
            public const string Install = "ADJUST_EVENT_TOKEN_INSTALL";
            public const string LevelReach = "ADJUST_EVENT_TOKEN_LEVEL_REACH";
            public const string Purchase = "ADJUST_EVENT_TOKEN_PURCHASE";
            public const string TutorialCompletion = "ADJUST_EVENT_TOKEN_TUTORIAL_COMPLETION";

            public const string AssetBundleDownloadFinished = "ADJUST_EVENT_TOKEN_ASSET_BUNDLE_DOWNLOAD_FINISHED";
            public const string AssetBundleDownloadStarted = "ADJUST_EVENT_TOKEN_ASSET_BUNDLE_DOWNLOAD_STARTED";
            public const string HardCurrencySpent = "ADJUST_EVENT_TOKEN_HARD_CURRENCY_SPENT";
            public const string TutorialStarted = "ADJUST_EVENT_TOKEN_TUTORIAL_STARTED";
            public const string UserCreated = "ADJUST_EVENT_TOKEN_USER_CREATED";
            public const string UserLogin = "ADJUST_EVENT_TOKEN_USER_LOGIN";
            public const string HardCurrencyEarnedAchievement = "ADJUST_EVENT_TOKEN_HARD_CURRENCY_EARNED_ACHIEVEMENT";
            public const string HardCurrencyEarnedDailyReward = "ADJUST_EVENT_TOKEN_HARD_CURRENCY_EARNED_DAILY_REWARD";
            public const string HardCurrencyEarnedLottery = "ADJUST_EVENT_TOKEN_HARD_CURRENCY_EARNED_LOTTERY";
            public const string HardCurrencyEarnedLvlUp = "ADJUST_EVENT_TOKEN_HARD_CURRENCY_EARNED_LVL_UP";
        }

        /// <summary>
        /// Member names are sent as text, as the Unity item type in OnHardCurrencySpent and in the
        /// log, so renaming one changes the reported value.
        /// </summary>
        public enum HARDCURRENCYTRANSACTIONCONTEXT
        {
            BoostNormalProduction,
            BoostEventProduction,
            BoostAutomatedProduction,
            BoostConstruction,
            BoostUpgrading,
            HardForMissingSoftDeconstructBuilding,
            HardForMissingSoftConstruction,
            HardForMissingSoftUpgrade,
            HardForSoftInShop,
            HardForMissingSoftDeconstructObstacle,
            UnlockAutomatedProductionSlot,
            LotteryPlay,
            LotteryDrawAgain
        }

        /// <summary>
        /// Each member maps to its own Adjust token in OnHardCurrencyEarned, and its name goes into
        /// the Unity event's EarnContext field.
        /// </summary>
        public enum HARDCURRENCYEARNEDCONTEXT
        {
            LevelUp,
            Lottery,
            Achievement,
            DailyReward
        }

        void Start()
        {
            // Adjust is started before any listener exists, so no handler can track an Adjust
            // event before the SDK is running.
            InitAdjust();

            // The type arguments give the values each event name carries; here they are the spent
            // amount, the spending context and the item ID.
            Messenger.AddListener<int, HARDCURRENCYTRANSACTIONCONTEXT, string>("hardCurrencySpent", OnHardCurrencySpent);
            // Carries the amount of hard currency, the price, the ISO currency code and the store
            // product ID, in that order.
            Messenger.AddListener<int, decimal, string, string>("hardCurrencyBought", OnHardCurrencyBought);
            // Carries the amount earned and the earn context.
            Messenger.AddListener<int, HARDCURRENCYEARNEDCONTEXT>("hardCurrencyEarned", OnHardCurrencyEarned);

            Messenger.AddListener<string>("tutorialStarted", OnTutorialStarted);
            Messenger.AddListener<string>("tutorialStepCompleted", OnTutorialStepCompleted);
            Messenger.AddListener<string>("tutorialCompleted", OnTutorialCompleted);
            Messenger.AddListener<int, int>("lvl", OnLevelUp);

            // These events carry no values, so their handlers take no parameters.
            Messenger.AddListener("userCreate", OnUserCreate);
            Messenger.AddListener("userLogin", OnUserLogin);

            // Together these bracket an asset bundle download, and each one is forwarded by its
            // own handler.
            Messenger.AddListener("loadingAssetBundleStarted", OnAssetBundleDownloadStarted);
            Messenger.AddListener("loadingAssetBundleFinished", OnAssetBundleDownloadFinished);
        }

        private void InitAdjust()
        {
            string appToken = "ADJUST_APP_TOKEN";
            // The Sandbox environment and verbose logging through Debug.Log send traffic to
            // Adjust's test environment and print every SDK message.
            AdjustEnvironment environment = AdjustEnvironment.Sandbox;

            AdjustConfig config = new AdjustConfig(
                appToken,
                environment
            );

            config.setLogLevel(AdjustLogLevel.Verbose);
            config.setLogDelegate(msg => Debug.Log(msg));
            // Lets the SDK keep sending tracked events while the app is in the background, and
            // opens a deferred deep link once it is resolved.
            config.setSendInBackground(true);
            config.setLaunchDeferredDeeplink(true);

            //Set a delegate that will receive success event tracking results.
            config.setEventSuccessDelegate(EventSuccessCallback, "Adjust");

            //Set a delegate that will receive failed event tracking results.
            config.setEventFailureDelegate(EventFailureCallback, "Adjust");

            //Set a delegate that will receive success session tracking results.
            config.setSessionSuccessDelegate(SessionSuccessCallback, "Adjust");

            //Set a delegate that will receive failed session tracking results.
            config.setSessionFailureDelegate(SessionFailureCallback, "Adjust");

            //Set a callback that will get executed after the SDK has resolved 
            //a potential deferred deep link
            config.setDeferredDeeplinkDelegate(DeferredDeeplinkCallback, "Adjust");

            // Attribution updates from Adjust are passed to AttributionChangedCallback, which only
            // logs them.
            config.setAttributionChangedDelegate(AttributionChangedCallback, "Adjust");

            // Starts the SDK with the finished config, so every setter above must run before this
            // call.
            Adjust.start(config);
            Debug.Log("[ANALYTICS] initialized Adjust Framework");
        }

        /// <summary>
        /// Logs each field of a successful event report that is not null; the JSON response is
        /// printed through GetJsonResponse rather than the raw field.
        /// </summary>
        public void EventSuccessCallback(AdjustEventSuccess eventSuccessData)
        {
            Debug.Log("Event tracked successfully!");
            if (eventSuccessData.Message != null)
            {
                Debug.Log("Message: " + eventSuccessData.Message);
            }
            if (eventSuccessData.Timestamp != null)
            {
                Debug.Log("Timestamp: " + eventSuccessData.Timestamp);
            }
            if (eventSuccessData.Adid != null)
            {
                Debug.Log("Adid: " + eventSuccessData.Adid);
            }
            if (eventSuccessData.EventToken != null)
            {
                Debug.Log("EventToken: " + eventSuccessData.EventToken);
            }
            if (eventSuccessData.JsonResponse != null)
            {
                Debug.Log("JsonResponse: " + eventSuccessData.GetJsonResponse());
            }
        }

        /// <summary>
        /// Uses the same logging as EventSuccessCallback, plus WillRetry, which is a bool and so is
        /// logged without a null check.
        /// </summary>
        public void EventFailureCallback(AdjustEventFailure eventFailureData)
        {
            Debug.Log("Event tracking failed!");
            if (eventFailureData.Message != null)
            {
                Debug.Log("Message: " + eventFailureData.Message);
            }
            if (eventFailureData.Timestamp != null)
            {
                Debug.Log("Timestamp: " + eventFailureData.Timestamp);
            }
            if (eventFailureData.Adid != null)
            {
                Debug.Log("Adid: " + eventFailureData.Adid);
            }
            if (eventFailureData.EventToken != null)
            {
                Debug.Log("EventToken: " + eventFailureData.EventToken);
            }
            Debug.Log("WillRetry: " + eventFailureData.WillRetry.ToString());
            if (eventFailureData.JsonResponse != null)
            {
                Debug.Log("JsonResponse: " + eventFailureData.GetJsonResponse());
            }
        }

        /// <summary>
        /// Logs the fields of a tracked session that are not null.
        /// </summary>
        public void SessionSuccessCallback(AdjustSessionSuccess sessionSuccessData)
        {
            Debug.Log("Session tracked successfully!");
            if (sessionSuccessData.Message != null)
            {
                Debug.Log("Message: " + sessionSuccessData.Message);
            }
            if (sessionSuccessData.Timestamp != null)
            {
                Debug.Log("Timestamp: " + sessionSuccessData.Timestamp);
            }
            if (sessionSuccessData.Adid != null)
            {
                Debug.Log("Adid: " + sessionSuccessData.Adid);
            }
            if (sessionSuccessData.JsonResponse != null)
            {
                Debug.Log("JsonResponse: " + sessionSuccessData.GetJsonResponse());
            }
        }

        /// <summary>
        /// Logs the non-null fields of a failed session report and always logs WillRetry.
        /// </summary>
        public void SessionFailureCallback(AdjustSessionFailure sessionFailureData)
        {
            Debug.Log("Session tracking failed!");
            if (sessionFailureData.Message != null)
            {
                Debug.Log("Message: " + sessionFailureData.Message);
            }
            if (sessionFailureData.Timestamp != null)
            {
                Debug.Log("Timestamp: " + sessionFailureData.Timestamp);
            }
            if (sessionFailureData.Adid != null)
            {
                Debug.Log("Adid: " + sessionFailureData.Adid);
            }
            Debug.Log("WillRetry: " + sessionFailureData.WillRetry.ToString());
            if (sessionFailureData.JsonResponse != null)
            {
                Debug.Log("JsonResponse: " + sessionFailureData.GetJsonResponse());
            }
        }

        /// <summary>
        /// Only logs the resolved deferred deep link, or a note that none was given; opening it is
        /// left to the setLaunchDeferredDeeplink setting.
        /// </summary>
        private void DeferredDeeplinkCallback(string deeplinkURL)
        {
            Debug.Log("Deferred deeplink reported!");
            if (deeplinkURL != null)
            {
                Debug.Log("Deeplink URL: " + deeplinkURL);
            }
            else
            {
                Debug.Log("Deeplink URL is null!");
            }
        }

        /// <summary>
        /// Logs each attribution field that is set, such as tracker, network, campaign and ADID.
        /// </summary>
        public void AttributionChangedCallback(AdjustAttribution attributionData)
        {
            Debug.Log("Attribution changed!");

            if (attributionData.trackerName != null)
            {
                Debug.Log("Tracker name: " + attributionData.trackerName);
            }

            if (attributionData.trackerToken != null)
            {
                Debug.Log("Tracker token: " + attributionData.trackerToken);
            }

            if (attributionData.network != null)
            {
                Debug.Log("Network: " + attributionData.network);
            }

            if (attributionData.campaign != null)
            {
                Debug.Log("Campaign: " + attributionData.campaign);
            }

            if (attributionData.adgroup != null)
            {
                Debug.Log("Adgroup: " + attributionData.adgroup);
            }

            if (attributionData.creative != null)
            {
                Debug.Log("Creative: " + attributionData.creative);
            }

            if (attributionData.clickLabel != null)
            {
                Debug.Log("Click label: " + attributionData.clickLabel);
            }

            if (attributionData.adid != null)
            {
                Debug.Log("ADID: " + attributionData.adid);
            }
        }

        /// <summary>
        /// Reports a hard-currency spend as a Unity Analytics premium item acquisition and as one
        /// Adjust HardCurrencySpent event.
        /// </summary>
        void OnHardCurrencySpent(int amount, HARDCURRENCYTRANSACTIONCONTEXT transactionContext, string itemId)
        {
            // A null or empty item ID is replaced by No_Item_Id, so the Unity event always
            // receives a non-empty item ID.
            if(string.IsNullOrEmpty(itemId))
                itemId = "No_Item_Id";

            // Register a custom itemAcquired event with Unity Analytics for spending HC.
            AnalyticsEvent.ItemAcquired(AcquisitionType.Premium, transactionContext.ToString(),
                                        amount, itemId, null, null, null, null);

            // Register an Adjust event for spending HC.
            AdjustEvent adjustEvent = new AdjustEvent(AdjustEventToken.HardCurrencySpent);
            // The Adjust event carries no parameters, so Adjust only counts the occurrence; the
            // amount, context and item ID go to Unity Analytics and the log.
            Adjust.trackEvent(adjustEvent);
            Debug.Log(string.Format("[ANALYTICS] Hard currency spent: \"{0}\", Context: \"{1}\", ItemId: \"{2}\"", amount, transactionContext, itemId));
        }

        /// <summary>
        /// Records a store purchase of hard currency as a Unity IAP transaction and as Adjust
        /// revenue.
        /// </summary>
        void OnHardCurrencyBought(int amount, decimal price, string isoCurrencyCode, string storeProductID)
        {
            // Register an Unity Analytics IAPTransaction event for buying Hard Currency.
            Dictionary<string, object> extras = new Dictionary<string, object>()
            {
                {"price", price},
                {"currency", isoCurrencyCode},
                {"amount_hard", amount}
            };
            // The decimal price is cast to float here and to double for Adjust. A price of 4.99
            // with code EUR reaches both services as about 4.99, with the item type hard.
            AnalyticsEvent.IAPTransaction("Bought_Hard_Currency_In_Shop", (float)price, storeProductID, "hard", null, null, extras);

            // Register an Adjust event for buying Hard Currency.
            AdjustEvent adjustEvent = new AdjustEvent(AdjustEventToken.Purchase);
            // Adjust receives the price as revenue in the given ISO currency; the pack size
            // reaches only Unity, through extras.
            adjustEvent.setRevenue((double)price, isoCurrencyCode);
            Adjust.trackEvent(adjustEvent);

            Debug.Log(string.Format("[ANALYTICS] Amount of Hard Currency Bought in the shop: \"{0}\", storeProductID: \"{1}\", price:\"{2} {3}\"",
                amount, storeProductID, price, isoCurrencyCode));
        }

        /// <summary>
        /// Reports earned hard currency as a custom Unity event and picks the Adjust token that
        /// matches the context.
        /// </summary>
        void OnHardCurrencyEarned(int amount, HARDCURRENCYEARNEDCONTEXT earnContext)
        {
            // Register a custom hardCurrencyEarned event with Unity Analytics for earning HC.
            Dictionary<string, object> extras = new Dictionary<string, object>()
            {
                {"Amount", amount.ToString()},
                {"EarnContext", earnContext.ToString()}
            };
            // Both extras are sent as strings, so 25 earned from the lottery appears as Amount
            // "25" and EarnContext "Lottery".
            AnalyticsEvent.Custom("Hard_Currency_Earned", extras);
            string adjustEventToken = string.Empty;

            // Chooses one token per context; for example, DailyReward gives
            // HardCurrencyEarnedDailyReward. Every current enum member has a case.
            switch(earnContext) 
            {
                case HARDCURRENCYEARNEDCONTEXT.LevelUp:
                    adjustEventToken = AdjustEventToken.HardCurrencyEarnedLvlUp;
                    break;
                case HARDCURRENCYEARNEDCONTEXT.Lottery:
                    adjustEventToken = AdjustEventToken.HardCurrencyEarnedLottery;
                    break;
                case HARDCURRENCYEARNEDCONTEXT.Achievement:
                    adjustEventToken = AdjustEventToken.HardCurrencyEarnedAchievement;
                    break;
                case HARDCURRENCYEARNEDCONTEXT.DailyReward:
                    adjustEventToken = AdjustEventToken.HardCurrencyEarnedDailyReward;
                    break;
            }

            // Register an Adjust event for earning HC.
            AdjustEvent adjustEvent = new AdjustEvent(adjustEventToken);
            // For a context without a case, the token stays string.Empty.
            Adjust.trackEvent(adjustEvent);
            Debug.Log(string.Format("[ANALYTICS] Hard currency earned: \"{0}\", Context: \"{1}\"", amount, earnContext));
        }


        /// <summary>
        /// Sends every tutorial start to Unity Analytics, but sends an Adjust event only for names
        /// containing start in any letter case, so Start_Village counts and Chapter_2 does not.
        /// </summary>
        void OnTutorialStarted(string tutorialChapterLevelName)
        {
            // Register an Unity Analytics Tutorial Start event.
            AnalyticsEvent.TutorialStart(tutorialChapterLevelName);

            // ToLower on a null name would throw, so the broadcast must pass a name.
            if(tutorialChapterLevelName.ToLower().Contains("start"))
            {
                // Register an Adjust event
                AdjustEvent adjustEvent = new AdjustEvent(AdjustEventToken.TutorialStarted);
                // Here the name travels as a partner parameter, while OnTutorialCompleted sends it
                // as a callback parameter.
                adjustEvent.addPartnerParameter("name", tutorialChapterLevelName);
                Adjust.trackEvent(adjustEvent);
            }

            Debug.Log("[ANALYTICS] Tutorial Started: \"" + tutorialChapterLevelName + "\"");
        }

        /// <summary>
        /// Sends each completed step to Unity Analytics only, with step index 0 for every step, so
        /// steps are told apart by name alone.
        /// </summary>
        void OnTutorialStepCompleted(string tutorialChapterAndStepName)
        {
            // Register an Unity Analytics Tutorial Step event.
            AnalyticsEvent.TutorialStep(0, tutorialChapterAndStepName);
            Debug.Log("[ANALYTICS] Tutorial Step Completed: \"" + tutorialChapterAndStepName + "\"");
        }

        /// <summary>
        /// Mirrors OnTutorialStarted: Unity Analytics always, Adjust only when the name contains
        /// start.
        /// </summary>
        void OnTutorialCompleted(string tutorialChapterLevelName)
        {
            // Register an Unity Analytics Tutorial Complete event.
            AnalyticsEvent.TutorialComplete(tutorialChapterLevelName);

            if(tutorialChapterLevelName.ToLower().Contains("start"))
            {
                // Register and Adjust event
                AdjustEvent adjustEvent = new AdjustEvent(AdjustEventToken.TutorialCompletion);
                adjustEvent.addCallbackParameter("name", tutorialChapterLevelName);
                Adjust.trackEvent(adjustEvent);
            }

            Debug.Log("[ANALYTICS] Tutorial Completed: \"" + tutorialChapterLevelName + "\"");
        }

        /// <summary>
        /// Reports a level-up to Unity Analytics with the current soft currency, and counts it in
        /// Adjust.
        /// </summary>
        void OnLevelUp(int newLevel, int xpToNextLvl)
        {
            // Level changes during the game's first start are skipped for both services and not
            // logged.
            if (GameMaster.Instance.GameStateManager.IsStartingFirstTime) {
                return;
            }

            // Register an Unity Analytics LevelUp event.
            int softAmount = GameMaster.Instance.Inventory["soft"];
            Dictionary<string, object> extras = new Dictionary<string, object>()
            {
                { "softCurrencyAmount", softAmount }
            };
            // The inventory's soft balance is sent as the softCurrencyAmount extra.
            AnalyticsEvent.LevelUp(newLevel, extras);
            // Register an Adjust event.
            AdjustEvent adjustLevelUpEvent = new AdjustEvent(AdjustEventToken.LevelReach);
            Adjust.trackEvent(adjustLevelUpEvent);
            Debug.Log("[ANALYTICS] New Level reached: \"" + newLevel + "\" with soft currency amount of: " + softAmount);
        }

        /// <summary>
        /// Records account creation as the custom Unity event user_created and the Adjust
        /// UserCreated event.
        /// </summary>
        void OnUserCreate()
        {
            //Register an Unity Analytics user created event
            AnalyticsEvent.Custom("user_created");

            //Register an Adjust event
            AdjustEvent adjustEvent = new AdjustEvent(AdjustEventToken.UserCreated);
            Adjust.trackEvent(adjustEvent);
            Debug.Log("[ANALYTICS] User created");
        }

        /// <summary>
        /// Follows the same pattern as OnUserCreate, with user_login and the UserLogin token.
        /// </summary>
        void OnUserLogin()
        {
            //Register an Unity Analytics user logged in event
            AnalyticsEvent.Custom("user_login");

            //Register an Adjust event
            AdjustEvent adjustEvent = new AdjustEvent(AdjustEventToken.UserLogin);
            Adjust.trackEvent(adjustEvent);
            Debug.Log("[ANALYTICS] User login");
        }

        /// <summary>
        /// Records the start of an asset bundle download in both services;
        /// OnAssetBundleDownloadFinished does the same for its end.
        /// </summary>
        void OnAssetBundleDownloadStarted()
        {
            //Register an Unity Analytics assets download start event
            AnalyticsEvent.Custom("asset_bundle_download_start");

            //Register an Adjust event
            AdjustEvent adjustEvent = new AdjustEvent(AdjustEventToken.AssetBundleDownloadStarted);
            Adjust.trackEvent(adjustEvent);
            Debug.Log("[ANALYTICS] asset bundle download start");
        }

        void OnAssetBundleDownloadFinished()
        {
            //Register an Unity Analytics asset download finished event
            AnalyticsEvent.Custom("asset_bundle_download_finished");

            //Register an Adjust event
            AdjustEvent adjustEvent = new AdjustEvent(AdjustEventToken.AssetBundleDownloadFinished);
            Adjust.trackEvent(adjustEvent);
            Debug.Log("[ANALYTICS] asset bundle download finished");
        }
    }
}
