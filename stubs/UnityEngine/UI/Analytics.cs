// Stand-in for UnityEngine.Analytics: standard events are logged and kept in a list instead of being sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }
    public enum AcquisitionType { Soft, Premium }

    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
    }

    public static class AnalyticsEvent
    {
        public class Record
        {
            public string name;
            public Dictionary<string, object> data;
        }

        // Every event sent while Analytics is enabled, oldest first.
        public static readonly List<Record> Sent = new List<Record>();

        /// <summary>
        /// Only Ok or AnalyticsDisabled can come back here, so events over Unity's parameter-count
        /// or size limits never get TooManyItems or SizeLimitReached as they would in Unity.
        /// </summary>
        static AnalyticsResult Send(string name, IDictionary<string, object> eventData, params object[] fields)
        {
            if (!Analytics.enabled) return AnalyticsResult.AnalyticsDisabled;
            var data = new Dictionary<string, object>();
            for (int i = 0; i + 1 < fields.Length; i += 2)
                if (fields[i + 1] != null) data[(string)fields[i]] = fields[i + 1];
            if (eventData != null)
                foreach (var kv in eventData) data[kv.Key] = kv.Value;
            lock (Sent) Sent.Add(new Record { name = name, data = data });
            var parts = new List<string>();
            foreach (var kv in data) parts.Add(kv.Key + "=" + kv.Value);
            Debug.Log("[Analytics] " + name + " {" + string.Join(", ", parts) + "}");
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
        {
            return Send(eventName, eventData);
        }

        public static AnalyticsResult ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId,
            string itemType = null, string level = null, string transactionId = null, IDictionary<string, object> eventData = null)
        {
            return Send("item_acquired", eventData, "currency_type", currencyType.ToString(), "transaction_context", transactionContext,
                "amount", amount, "item_id", itemId, "item_type", itemType, "level", level, "transaction_id", transactionId);
        }

        public static AnalyticsResult IAPTransaction(string transactionContext, float price, string itemId,
            string itemType = null, string level = null, string transactionId = null, IDictionary<string, object> eventData = null)
        {
            return Send("iap_transaction", eventData, "transaction_context", transactionContext, "price", price, "item_id", itemId,
                "item_type", itemType, "level", level, "transaction_id", transactionId);
        }

        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null)
        {
            return Send("tutorial_start", eventData, "tutorial_id", tutorialId);
        }

        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null)
        {
            return Send("tutorial_step", eventData, "step_index", stepIndex, "tutorial_id", tutorialId);
        }

        public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null)
        {
            return Send("tutorial_complete", eventData, "tutorial_id", tutorialId);
        }

        public static AnalyticsResult LevelUp(int newLevel, IDictionary<string, object> eventData = null)
        {
            return Send("level_up", eventData, "new_level", newLevel);
        }
    }
}
