// Stand-in for the Adjust SDK (com.adjust.sdk): keeps the config, logs and records tracked events; no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustConfig
    {
        public string appToken;
        public AdjustEnvironment environment;
        public AdjustLogLevel logLevel = AdjustLogLevel.Info;
        public bool sendInBackground;
        public bool launchDeferredDeeplink;
        public Action<string> logDelegate;
        public Action<AdjustEventSuccess> eventSuccessDelegate;
        public Action<AdjustEventFailure> eventFailureDelegate;
        public Action<AdjustSessionSuccess> sessionSuccessDelegate;
        public Action<AdjustSessionFailure> sessionFailureDelegate;
        public Action<string> deferredDeeplinkDelegate;
        public Action<AdjustAttribution> attributionChangedDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }
        public void setLogDelegate(Action<string> logDelegate) { this.logDelegate = logDelegate; }
        public void setSendInBackground(bool sendInBackground) { this.sendInBackground = sendInBackground; }
        public void setLaunchDeferredDeeplink(bool launchDeferredDeeplink) { this.launchDeferredDeeplink = launchDeferredDeeplink; }
        /// <summary>
        /// sceneName is ignored and the delegates set here are only stored: this stub never calls
        /// any of them, unlike the Adjust SDK, which reports tracking results through them.
        /// </summary>
        public void setEventSuccessDelegate(Action<AdjustEventSuccess> d, string sceneName = "Adjust") { eventSuccessDelegate = d; }
        public void setEventFailureDelegate(Action<AdjustEventFailure> d, string sceneName = "Adjust") { eventFailureDelegate = d; }
        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> d, string sceneName = "Adjust") { sessionSuccessDelegate = d; }
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> d, string sceneName = "Adjust") { sessionFailureDelegate = d; }
        public void setDeferredDeeplinkDelegate(Action<string> d, string sceneName = "Adjust") { deferredDeeplinkDelegate = d; }
        public void setAttributionChangedDelegate(Action<AdjustAttribution> d, string sceneName = "Adjust") { attributionChangedDelegate = d; }
    }

    public class AdjustEvent
    {
        public string eventToken;
        public double? revenue;
        public string currency;
        public Dictionary<string, string> partnerParameters = new Dictionary<string, string>();
        public Dictionary<string, string> callbackParameters = new Dictionary<string, string>();

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
        public void addPartnerParameter(string key, string value) { partnerParameters[key] = value; }
        public void addCallbackParameter(string key, string value) { callbackParameters[key] = value; }
    }

    public static class Adjust
    {
        /// <summary>
        /// Config and TrackedEvents exist only in this stub, so callers can inspect what was
        /// started and tracked; the Adjust class has no such members.
        /// </summary>
        public static AdjustConfig Config { get; private set; }
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        public static void start(AdjustConfig config)
        {
            Config = config;
            Debug.Log("[Adjust stand-in] started with app token " + config.appToken + " (" + config.environment + ")");
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            TrackedEvents.Add(adjustEvent);
            var parts = new List<string>();
            if (adjustEvent.revenue != null)
                parts.Add("revenue=" + adjustEvent.revenue + " " + adjustEvent.currency);
            foreach (var p in adjustEvent.partnerParameters)
                parts.Add("partner " + p.Key + "=" + p.Value);
            foreach (var p in adjustEvent.callbackParameters)
                parts.Add("callback " + p.Key + "=" + p.Value);
            Debug.Log("[Adjust stand-in] event " + adjustEvent.eventToken + (parts.Count > 0 ? " " + string.Join(", ", parts) : ""));
        }
    }

    // Shared fields of the four tracking results the SDK reports back.
    public class AdjustResult
    {
        public string Message;
        public string Timestamp;
        public string Adid;
        public Dictionary<string, object> JsonResponse;

        public string GetJsonResponse() { return Facebook.MiniJSON.Json.Serialize(JsonResponse); }
    }

    public class AdjustEventSuccess : AdjustResult { public string EventToken; }
    public class AdjustEventFailure : AdjustResult { public string EventToken; public bool WillRetry; }
    public class AdjustSessionSuccess : AdjustResult { }
    public class AdjustSessionFailure : AdjustResult { public bool WillRetry; }

    public class AdjustAttribution
    {
        public string trackerName, trackerToken, network, campaign, adgroup, creative, clickLabel, adid;
    }
}
