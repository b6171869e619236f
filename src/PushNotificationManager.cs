/*
 * Handles push consent through OneSignal and reports push state to the server. Start initialises
 * OneSignal with privacy consent required, so it sends nothing until SetConsent grants it.
 * SetConsent records that the user was asked, passes the choice to OneSignal, copies it into
 * UserConfig and posts it to "accounts/update". On consent it requests the OneSignal ids, which
 * are posted to "accounts/push_register", and tags the user with the environment title. The
 * PushEnabled getter reads the cached server flag, and its setter goes through SetConsent.
 */
using System.Collections.Generic;
using UnityEngine;

public class PushNotificationManager : MonoBehaviour
{
    public bool PushEnabled
    {
        get
        {
            return GameMaster.Instance.UserConfig.ServerData.push_enabled;
        }
        set
        {
            SetConsent(value);
        }
    }
    
    // Use this for initialization
    void Start()
    {
        OneSignal.SetRequiresUserPrivacyConsent(true);
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null).EndInit();
		OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
	}

    public bool AlreadyAskedForConsent()
    {
        // Becomes 1 once SetConsent has run, whatever the answer was.
        return PlayerPrefs.GetInt("pushConsentAsked", 0) == 1;
    }

    public void ReCheckConsent()
    {
        // Re-sends the ids only when the stored flag says push is enabled.
        if (PushEnabled)
            CheckForPushIds();
    }

    public void SetConsent(bool consentGiven)
    {
        // Save the response so we don't ask again
        PlayerPrefs.SetInt("pushConsentAsked", 1);
        // give consent to OneSignal
        OneSignal.UserDidProvideConsent(consentGiven);
        // Save local so we can show that in settings
        GameMaster.Instance.UserConfig.ServerData.push_enabled = consentGiven;
        // Save on the server
        UpdateUserConfigPush(consentGiven);

        if (consentGiven)
        {
            // Update Push_ID on server
            CheckForPushIds();

            // Send tags for Push segmentation:
            string environmentTitle = GameMaster.Instance.ServerController.currentEnvironment.title;
            Dictionary<string, string> sendTags = new Dictionary<string, string>();
            sendTags.Add("Environment", environmentTitle);
            OneSignal.SendTags(sendTags);
        }
    }

    void CheckForPushIds()
    {
        OneSignal.IdsAvailable(new OneSignal.IdsAvailableCallback(TokenReceived));
    }

    void TokenReceived(string userID, string pushToken)
    {
        // Update user's Push_Id on server
        WWWForm form = new WWWForm();

        // OSXPlayer is also reported as "iOS"; any platform other than Android, iPhone or OSX is
        // sent as "UNDEFINED".
        string platform = "UNDEFINED";
        if (Application.platform == RuntimePlatform.Android)
            platform = "Android";
        else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            platform = "iOS";

        form.AddField("platform", platform);
        form.AddField("player_id", userID);
        form.AddField("registration_id", pushToken);

        ServerRequest request = new ServerRequest("accounts/push_register");
        request.form = form;
        request.Send();
    }

    void UpdateUserConfigPush(bool enablePush)
    {
        WWWForm form = new WWWForm();
        // bool.ToString gives "True" or "False", lowered to "true" or "false" for the form.
        form.AddField("user[push_enabled]", enablePush.ToString().ToLower());

            ServerRequest request = new ServerRequest("accounts/update");
            request.form = form;
            request.Send();
        }

    public void RemoveNotifications()
    {
    }
}
