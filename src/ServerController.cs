/*
 * Sends game requests to the active server environment and turns the replies into callbacks.
 * ServerRequest.Send reaches SendRequest, which starts a coroutine. That coroutine creates a
 * ServerResponse, whose own coroutine drains GetData and parses the reply's status, data and side
 * fields. On success the optional subkey path is walked and positiveAction runs, with the data
 * deserialized for typed requests; otherwise negativeAction receives the ServerResponse. HTTP
 * errors are sorted by their leading three-digit code, and the static helpers parse JSON children
 * and server error lists for the other classes.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

using System;

public class ServerController : MonoBehaviour 
{
    [Header("References")]
    public ServerEnvironmentData serverEnvironmentDevelopmentLocal;
    public ServerEnvironmentData serverEnvironmentDevelopmentRemote;
    public ServerEnvironmentData serverEnvironmentStaging;
    public ServerEnvironmentData serverEnvironmentProduction;

    [Header("Active")]
    [Tooltip("Assign environment here. May be overwritten by preprocessor flag set in cloud build")]
    public ServerEnvironmentData currentEnvironment;

    /// <summary>
    /// A value of -1 means no other player is being visited. Any other value is sent as the User-ID
    /// header, so requests act on that player.
    /// </summary>
    int _playerToVisit = -1;

    public event Action<ServerResponse> OnResponseReceivedEvent;

    public int PlayerToVisit 
    {
        get 
        {
            return _playerToVisit;
        }

        set 
        {
            _playerToVisit = value;
        }
    }

    /// <summary>
    /// True when no visit is set or when the visited id equals the logged-in account id.
    /// </summary>
    public bool IsAtOwnPlayer 
    {
        get 
        {
            if (PlayerToVisit == -1 || 
                (GameMaster.Instance.ServerController != null && PlayerToVisit == GameMaster.Instance.UserConfig.ServerData.account_id))
                return true;
            return false;
        }
    }

    /// <summary>
    /// Set in Awake from the parent object's children. ServerResponse writes ad flags into it, so
    /// Awake must run before replies containing show_ads or next_ad_at arrive.
    /// </summary>
    public static AdsManager AdsManager;
    
    public void Awake()
    {

        // Whatever environment the inspector assigned is replaced here by the production asset.
        currentEnvironment = serverEnvironmentProduction;

        if (currentEnvironment == null) {
            Debug.LogError("Server Environment not set");
            return;
        }

        Debug.Log("Current environment: " + currentEnvironment.title);

        AdsManager = transform.parent.gameObject.GetComponentInChildren<AdsManager>();
    }

    private static JObject parsed;

    /// <summary>
    /// Returns false in non-debug builds and when the current environment is the production or
    /// staging asset.
    /// </summary>
    public bool CheckAllowCheats()
    {
        // Allow cheats only if debug is turned on and current environment is a remote / local dev server

        if (!Debug.isDebugBuild) {
            return false;
        }

        if (currentEnvironment == serverEnvironmentProduction
         || currentEnvironment == serverEnvironmentStaging) {
            return false;
        }

       return true;    
    }

    public void SendRequest(ServerRequest serverRequest)
    {
        StartCoroutine(SendRequestCo(serverRequest));
    }

    public void SendRequest<T>(ServerRequest<T> serverRequest)
    {
        StartCoroutine(SendRequestCo(serverRequest));
    }

    private IEnumerator SendRequestCo(ServerRequest serverRequest)
    {
        // WWW sends a POST only when it has body data, so a dummy field turns a request without a
        // form into a POST.
        if (serverRequest.fakePost && serverRequest.form == null) {
            // dummy post for logging or when object id is sent inside the URL.
            serverRequest.form = new WWWForm();
            serverRequest.form.AddField("POST_Dummy", 0);
        }

        ServerResponse serverResponse = new ServerResponse(this, serverRequest.url, serverRequest.form);

        // Waits until ServerResponse.Run has read the whole reply and filled in status and
        // dataResponse.
        yield return serverResponse.coroutine;
        
        if (serverResponse.status) 
        {
            // With subkey guild, data {"guild":{...}} becomes the inner object's JSON text before
            // the callback runs.
            if (serverResponse.dataResponse != null && !string.IsNullOrEmpty(serverResponse.dataResponse) && !string.IsNullOrEmpty(serverRequest.subkey))
            {
                serverResponse.dataResponse = this.GetRecursiveSubkey(serverResponse.dataResponse, serverRequest.subkey);
            }
            
            if (serverRequest.positiveAction != null) 
            {
                // The untyped callback takes no data, and it runs even when the data field was
                // empty.
                serverRequest.positiveAction();
            }
        }
        else 
        {
            // Logs the estimated server time by shifting the local UTC clock by
            // TimeHelper.serverClientTimeDiff.
            var currentTime = DateTime.UtcNow - TimeHelper.serverClientTimeDiff;
            Debug.LogWarning("Server request to " + serverRequest.url + " was not successful. Servertime now: " + currentTime.ToString());

            if (serverRequest.negativeAction != null)
            {
                serverRequest.negativeAction(serverResponse);
            }
        }
    }

    private IEnumerator SendRequestCo<T>(ServerRequest<T> serverRequest)
    {
        if (serverRequest.fakePost && serverRequest.form == null) {
            // dummy post for logging or when object id is sent inside the URL.
            serverRequest.form = new WWWForm();
            serverRequest.form.AddField("POST_Dummy", 0);
        }

        ServerResponse serverResponse = new ServerResponse(this, serverRequest.url, serverRequest.form);

        yield return serverResponse.coroutine;

        if (serverResponse.status) 
        {
            // Typed callbacks run only when the data field is non-empty. An empty data field on a
            // successful reply calls neither positiveAction nor negativeAction.
            if (serverResponse.dataResponse != null && !string.IsNullOrEmpty(serverResponse.dataResponse))
            {
                if (!string.IsNullOrEmpty(serverRequest.subkey))
                {
                    serverResponse.dataResponse = this.GetRecursiveSubkey(serverResponse.dataResponse, serverRequest.subkey);
                }
                if (serverRequest.positiveAction != null) 
                {
                    // Json.NET converts the data JSON to T here. A deserialization exception ends
                    // this coroutine before the callback runs.
                    serverRequest.positiveAction(JsonConvert.DeserializeObject<T>(serverResponse.dataResponse));
                }
            }
        }
        else 
        {
            Debug.LogWarning("Server request to " + serverRequest.url + " was not successful");

            if (serverRequest.negativeAction != null)
            {
                serverRequest.negativeAction(serverResponse);
            }
        }
    }

    /// <summary>
    /// Walks a slash-separated path one key at a time, so a/b reads data[a] and then [b]. A missing
    /// middle key gives null, and the next step turns that into string.Empty; a missing last key
    /// gives null.
    /// </summary>
    private string GetRecursiveSubkey(string data, string subkey)
    {
        string[] keys = subkey.Split('/');

        for (var i = 0; i < keys.Length; i++)
        {
            data = GetJSONChild(data, keys[i]);
        }

        return data;
    }

    /// <summary>
    /// Coroutine consumed by ServerResponse.Run. It yields null each frame while waiting and, only
    /// on success, yields the response text as its last item. On an error it yields nothing but
    /// nulls.
    /// </summary>
    public IEnumerator GetData(string _url, WWWForm form = null)
    {

        // Example: serverURI X and url social/guilds/own give X/api/social/guilds/own.
        string fullUrl = currentEnvironment.serverURI + "/api/" + _url;

        var headers = new Dictionary<string,string>();

        UserConfig userConfig = GameMaster.Instance.UserConfig;

        // Each request carries the stored auth token. A 401 reply clears it in
        // HandleWWWErrorWithErrorCode.
        headers.Add("Authentication", userConfig.AuthToken);

        if(PlayerToVisit != -1)
        {
            headers.Add("User-ID", PlayerToVisit.ToString());
        }

        byte[] formData = null;

        if (form != null) 
        {
            // A null form leaves formData null, which makes WWW send a GET.
            formData = form.data;
        }

        using (WWW www = new WWW(fullUrl, formData, headers)) 
        {

            while (!www.isDone)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error)) 
            {
                HandleWWWError(fullUrl, www.error);

            }
            else 
            {
                Messenger.Broadcast("online_notification");

                // Yielding the text hands it to ServerResponse as the final Current value. Unity
                // also waits one frame on it.
                yield return www.text;

                
            }
        }
    }

    /// <summary>
    /// Applies the changes block of a successful reply: quest changes go to QuestManager and
    /// achievements go to the popup. Either list may be absent.
    /// </summary>
    public static void HandleChanges(string changes)
    {
        var changesPack = DeserializeData<ChangesServerData> (changes);

        if (changesPack.quest_list != null) {
            GameMaster.Instance.QuestManager.HandleChanges(changesPack.quest_list);
        }

        if (changesPack.achievement_list != null) {
            Singleton<GUIController>.Instance.achievementPopup.ShowAchievements(changesPack.achievement_list);
        }
    }

    /// <summary>
    /// Example: 500 Internal Server Error starts with 500 and goes to the code handler. Cannot
    /// resolve destination host fails the parse and goes to the other handler, as does any error
    /// shorter than three characters.
    /// </summary>
    private void HandleWWWError(string fullUrl, string error)
    {

        // e.g. 500: Internal Server Error
        if (error.Length >= 3) 
        {
            int errorCode = -1;
            if(int.TryParse(error.Substring(0, 3), out errorCode)) 
            {
                HandleWWWErrorWithErrorCode(fullUrl, error, errorCode);

                return;
            }
        }
            
        // "Cannot resolve destination host" etc
        HandleWWWErrorWithoutErrorCode(fullUrl, error);
    }

    /// <summary>
    /// Codes 500, 401 and 422 only log and take their own steps, without the offline notification.
    /// Every other code raises it.
    /// </summary>
    private void HandleWWWErrorWithErrorCode(string fullUrl, string error, int errorCode)
    {
        switch (errorCode) 
        {
        case 500:
            Debug.LogWarning("500: Server Error " + fullUrl);
            break;
        case 401:
            Debug.LogWarning("401: Unauthorized User for " + fullUrl);
            if (GameMaster.Instance.UserConfig != null)
                GameMaster.Instance.UserConfig.AuthToken = string.Empty;
            break;
        case 422:
            Debug.LogWarning("422: Unprocessable Entity for " + fullUrl);
            // A 422 triggers a resync of the inventory and a fresh fetch of quests.
            GameMaster.Instance.Inventory.ResyncWithServer();
            GameMaster.Instance.QuestManager.FetchNewQuests();
            break;
        default:
            Messenger.Broadcast("offline_notification", error);
            Debug.LogError("Request to " + fullUrl + " has following unhandled WWW error code: " + errorCode);
            break;
        }
    }

    private void HandleWWWErrorWithoutErrorCode(string fullUrl, string error)
    {
        // A host-resolution failure sends an empty message to offline listeners. Any other text is
        // prefixed with Unresolved Error.
        if (error == "Cannot resolve destination host") {
            Messenger.Broadcast("offline_notification", string.Empty);
        } else {
            Messenger.Broadcast("offline_notification", "Unresolved Error: " + error);
        }
    }

    /// <summary>
    /// Prints each entry of the reply's errors array. A missing or null errors key prints nothing.
    /// </summary>
    public static void HandleCustomServerErrors(string data)
    {
        var errors = DeserializeData<List<ServerResponseError>>(data, "errors");

        if (errors == null) {
            return;
        }

        foreach (var error in errors) {
            error.Print();
        }
    }

    /// <summary>
    /// Joins the localized text of each error_id with newlines, and UNEXPECTED ERROR remains when
    /// there is no raw data or no errors. rawData is only set when the HTTP request itself
    /// succeeded, so this reads errors that a reply reported with a false status.
    /// </summary>
    public static string GetErrorStringFromResponse(ServerResponse response)
    {
        string output = "UNEXPECTED ERROR";

        if (response != null && response.rawData != null && !string.IsNullOrEmpty(response.rawData.ToString()))
        {
            var errors = ServerController.DeserializeData<List<ServerResponseError>>(response.rawData.ToString(), "errors");

            if (errors != null && errors.Count > 0)
            {
                output = string.Empty;
                foreach (var error in errors)
                {
                    if (output != string.Empty)
                    {
                        output += Environment.NewLine;
                    }
                    output += GameMaster.Instance.LocaManager.GetLocalisedString("errors", error.error_id);
                }
            }
        }
        return output;
    }

    /// <summary>
    /// data is turned into text with ToString first. With a subKey, a missing or null child gives
    /// default(T), and any parse failure is rethrown as an Exception naming the key and the raw
    /// text. Without a subKey, Json.NET exceptions pass through unchanged.
    /// </summary>
    public static T DeserializeData<T>(object data, string subKey = null)
    {
        if (data == null) {
            return default (T);
        }

        string jsonSerializedData = data.ToString();

        if (!string.IsNullOrEmpty(subKey)) {
            try 
            {
                var subData = GetJSONChild(jsonSerializedData, subKey);
                if (string.IsNullOrEmpty(subData)) {
                    return default (T);
                }

                return JsonConvert.DeserializeObject<T>(subData);
            } catch {
                throw new Exception ("Could not deserialize " + subKey + " on " + jsonSerializedData);
            }

        } else {
            return JsonConvert.DeserializeObject<T>(jsonSerializedData);
        }

    }

    /// <summary>
    /// Returns string.Empty for empty input, null for a missing key or JSON null, and otherwise the
    /// child's JSON text. A boolean true comes back as True, which is what ServerResponse compares
    /// with bool.TrueString. data must be a JSON object, or JObject.Parse throws.
    /// </summary>
    public static string GetJSONChild(string data, string key)
    {
        if (string.IsNullOrEmpty(data)) {
            return string.Empty; 
        }
        JObject json = JObject.Parse(data);
        JToken token = json[key];

        if (token == null || token.Type == JTokenType.Null) {
            return null;
        }

        return token.ToString ();
    }

    /// <summary>
    /// Example: a/b/c becomes a___b___c.
    /// </summary>
    public static string URLToAsset(string s)
    {
        // has to be encoded because of the slash "/"
        return s.Replace("/", "___");
    }

    /// <summary>
    /// Called at the end of ServerResponse.Run in each branch, whether the request succeeded or
    /// not, so subscribers see each finished reply.
    /// </summary>
    internal void NotifyEditor(ServerResponse serverResponse)
    {
        if (this.OnResponseReceivedEvent != null) {
            this.OnResponseReceivedEvent(serverResponse);
        }
    }
}
