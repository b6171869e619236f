/*
 * Wraps the Facebook Unity SDK for the game. Start initializes the SDK, or only activates the app
 * if it is already initialized. InitCallback can go straight into Login when StartWithLogin is
 * set. AuthCallback sends the access token fields to the game server and reports the result
 * through a "triedLoginWithFacebook" broadcast carrying a success flag and an error string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Facebook.Unity;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class FacebookSDK : MonoBehaviour {

	public static Uri AppLink = new Uri("https://developers.facebook.com/");
	public string inviteURL = string.Empty;
  public bool StartWithLogin = false;

  // Use this for initialization
  void Start () {
    if (!FB.IsInitialized) {
      FB.Init(InitCallback, OnHideUnity);
    } else {
      FB.ActivateApp ();
    }
  }

  public bool IsLoggedIn
  {
    get { return FB.IsLoggedIn; }
  }

  /// <summary>
  /// Called by the SDK when it hides or shows the game again; timeScale 0 freezes time-scaled
  /// updates until the game is shown and 1 restores them.
  /// </summary>
  private void OnHideUnity(bool isGameShown) {
    // Pause the game - we will need to hide
    if (!isGameShown) {
      Time.timeScale = 0;
    } else {
      Time.timeScale = 1;
    }
  }

  private void InitCallback ()
  {
    if (FB.IsInitialized) {
      // Signal an app activation App Event
      FB.ActivateApp();
      Debug.Log("Facebook init with App ID: " + FB.AppId);
      // Login is only reached after a successful init, and is skipped when a session already
      // exists.
      if(StartWithLogin && !FB.IsLoggedIn)
      {
        // Continue with Facebook SDK
        Login();
      }
    } else {
      Debug.LogError("Failed to Initialize the Facebook SDK");
    }
  }

  public void Login()
  {
    var perms = new List<string>(){"public_profile", "email", "user_friends"};
    FB.LogInWithReadPermissions(perms, AuthCallback);
  }
  
  private void AuthCallback (ILoginResult result) {
    if (FB.IsLoggedIn) {
      // AccessToken class will have session details
      var accessToken = AccessToken.CurrentAccessToken;
      Debug.Log("Posting facebook login data to server.");
      string route = string.Empty;
      // A player who already holds a game auth token gets the Facebook account claimed on the
      // server; otherwise the login route is used.
      if(GameMaster.Instance.UserConfig.HasAuthToken())
      {
        route = "accounts/claim/facebook";
      }else{
        route = "accounts/login/facebook";
      }
      var request = new ServerRequest<UserConfigServerData>(route);
      WWWForm form = new WWWForm();
      // The token is read through its JSON form, and each field is posted as a string.
      JObject jObject = JObject.Parse(accessToken.ToJson());
      form.AddField("permissions", jObject["permissions"].ToString());
      form.AddField("expiration_timestamp", jObject["expiration_timestamp"].ToString());
      form.AddField("access_token", jObject["access_token"].ToString());
      form.AddField("user_id", jObject["user_id"].ToString());
      form.AddField("last_refresh", jObject["last_refresh"].ToString());
      request.form = form;
      // Stores the server's user data before listeners hear true with a null error.
      request.positiveAction = (UserConfigServerData serverData) => {
        GameMaster.Instance.UserConfig.ServerData = serverData;
        Messenger.Broadcast<bool, string>("triedLoginWithFacebook", true, null);
      };
      request.negativeAction = (ServerResponse response) => {
        Messenger.Broadcast<bool, string>("triedLoginWithFacebook", false, ServerController.GetErrorStringFromResponse(response));
      };
      request.Send();
    }else{
      // Any attempt that leaves no logged-in user is reported with this fixed message.
      Messenger.Broadcast<bool, string>("triedLoginWithFacebook", false, "User canceled login");
    }
  }

  public void Logout()
  {
    FB.LogOut();
  }
}
