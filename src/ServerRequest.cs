/*
 * Describes one untyped server call: a relative url, an optional form, an optional subkey path
 * into the reply data and the two callbacks. Send hands it to ServerController. Failures go to
 * PrintServerError unless negativeAction is replaced or set to null.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class ServerRequest
{
    public string url;
    public UnityAction positiveAction;
    public UnityAction<ServerResponse> negativeAction = PrintServerError;
    public string subkey = null;
    public WWWForm form = null;
    public bool fakePost = false;

    public ServerRequest(string url)
    {
        this.url = url;
    }

    public virtual void Send()
    {
        GameMaster.Instance.ServerController.SendRequest(this);
    }

    /// <summary>
    /// Prints the errors array of the raw reply. When the HTTP request failed, rawData is null and
    /// only a generic line is logged.
    /// </summary>
    private static void PrintServerError(ServerResponse response)
    {
        if (response.rawData != null) 
        {
            var errors = ServerController.DeserializeData<List<ServerResponseError>>(response.rawData.ToString(), "errors"); 

            if(errors != null)
            {
                foreach (var error in errors) 
                {
                    error.Print();
                }
            }
        }
        else 
        {
            Debug.Log("Could not fetch data from request");
        }
    }
}
