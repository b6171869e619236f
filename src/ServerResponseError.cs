/*
 * One entry of a reply's errors array, with unset fields printing as UNDEFINED. error_id also keys
 * the localized error text.
 */
using UnityEngine;
using System;

[Serializable]
public class ServerResponseError
{
    public string error_title = "UNDEFINED";
    public string error_id = "UNDEFINED";
    public string error_text = "UNDEFINED";

    public void Print ()
    {
        Debug.LogWarning("Server Response Error " + error_title + " with ID " + error_id + ": " + error_text);
    }
}
