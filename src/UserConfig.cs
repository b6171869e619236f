/*
 * Holds the player's login data: a device ID, the account's server data, and values kept in
 * PlayerPrefs such as the auth token and the last e-mail. Assigning ServerData copies a non-empty
 * auth token into PlayerPrefs. Logout clears the token and the data, then logs out of Facebook and
 * restarts the game.
 */
using UnityEngine;

public class UserConfig
{
    private UserConfigServerData _serverData;

    public static string UUID {
        get {
            // In debug builds, a non-empty debugDeviceID from the game state manager replaces the
            // device's own identifier.
            if(Debug.isDebugBuild && GameMaster.Instance != null && !string.IsNullOrEmpty(GameMaster.Instance.GameStateManager.debugDeviceID)) {
                return GameMaster.Instance.GameStateManager.debugDeviceID;
            }
            else {
                return SystemInfo.deviceUniqueIdentifier;
            }
        }
    }

    public UserConfigServerData ServerData {
        get {
            return _serverData;
        }
        set {
            _serverData = value;

            // Null or token-less data leaves the stored token as it is.
            if(_serverData != null && !string.IsNullOrEmpty(_serverData.auth_token)) {
                AuthToken = _serverData.auth_token;
            }
        }
    }

    public bool AccountClaimedViaEmail {
        get {
            // Reads _serverData directly, so ServerData must be set first.
            return !string.IsNullOrEmpty(_serverData.email);
        }
    }

    public LoginTypes LoginType {
        get {
            // A Facebook login takes precedence over an account claimed via e-mail.
            if(GameMaster.Instance.FacebookSDK.IsLoggedIn) {
                return LoginTypes.Facebook;
            }
            else if(AccountClaimedViaEmail) {
                return LoginTypes.EMail;
            }
            else {
                return LoginTypes.NONE;
            }
        }
    }

    public string AuthToken {
        get {
            // The key is suffixed with debugDeviceID in every build, unlike UUID, so tokens saved
            // under different debug IDs stay apart.
            return PlayerPrefs.GetString("auth_token" + GameMaster.Instance.GameStateManager.debugDeviceID, string.Empty);
        }
        set {
            PlayerPrefs.SetString("auth_token" + GameMaster.Instance.GameStateManager.debugDeviceID, value);
        }
        
    }

    public void Logout() {
        //Remove old auth_token
        AuthToken = string.Empty;
        ServerData = null;

        GameMaster.Instance.FacebookSDK.Logout();
        GameMaster.Instance.SceneLoadingManager.RestartGame();
    }

    public enum LoginTypes {
        Facebook, EMail, NONE
    }

    public string LastValidEmail {
        get {
            return PlayerPrefs.GetString("mail", string.Empty);
        }
        set {
            PlayerPrefs.SetString("mail", value);
        }
    }

    public bool HasAuthToken() {
        return !string.IsNullOrEmpty(AuthToken);
    }

    public void LoggedInWithMail(bool loggedIn) {
        PlayerPrefs.SetInt("mailLoggedIn", loggedIn ? 1 : 0);
    }
    
}
