// Stand-in for the OneSignal 2.x push SDK: keeps consent and tags, hands out a made-up player id and push token; no network.
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class UnityBuilder
    {
        public string appID;
        public string googleProjectNumber;

        public void EndInit()
        {
            initialized = true;
            Debug.Log("[OneSignal stand-in] initialised app " + appID);
        }
    }

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;
    public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

    static bool initialized, requiresConsent, consentGiven;
    static string playerId, pushToken;
    static readonly List<IdsAvailableCallback> pendingIds = new List<IdsAvailableCallback>();

    static bool Allowed { get { return !requiresConsent || consentGiven; } }

    public static void SetRequiresUserPrivacyConsent(bool required)
    {
        requiresConsent = required;
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder { appID = appID, googleProjectNumber = googleProjectNumber };
    }

    public static void UserDidProvideConsent(bool consent)
    {
        consentGiven = consent;
        if (Allowed)
            AnswerIds();
    }

    public static void SendTags(Dictionary<string, string> tags)
    {
        if (!Allowed)
            return;
        foreach (var t in tags)
            Tags[t.Key] = t.Value;
        Debug.Log("[OneSignal stand-in] tags sent: " + string.Join(", ", tags));
    }

    // Answers once consent allows it; until then the callback waits.
    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        pendingIds.Add(callback);
        if (Allowed)
            AnswerIds();
    }

    /// <summary>
    /// Ids are handed out even if EndInit was never called, whereas the OneSignal SDK gets them
    /// from its servers only after initialisation.
    /// </summary>
    static void AnswerIds()
    {
        if (playerId == null)
        {
            playerId = Guid.NewGuid().ToString();
            pushToken = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
        }
        var callbacks = pendingIds.ToArray();
        pendingIds.Clear();
        foreach (var c in callbacks)
            c(playerId, pushToken);
    }
}
