// Stand-in for the GCM push plugin: stores the callbacks and registers with a made-up registration id; no network.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
    /// <summary>
    /// Only registeredCallback is ever called here, unlike a real push service: no message, error,
    /// unregistration or deletion ever arrives.
    /// </summary>
    static Action<string> errorCallback, registeredCallback, unregisteredCallback;
    static Action<Dictionary<string, object>> messageCallback;
    static Action<int> deleteMessagesCallback;

    public static string RegistrationId { get; private set; }

    public static void Initialize()
    {
        Debug.Log("[GCM stand-in] initialised");
    }

    public static void SetErrorCallback(Action<string> callback) { errorCallback = callback; }
    public static void SetMessageCallback(Action<Dictionary<string, object>> callback) { messageCallback = callback; }
    public static void SetRegisteredCallback(Action<string> callback) { registeredCallback = callback; }
    public static void SetUnregisteredCallback(Action<string> callback) { unregisteredCallback = callback; }
    public static void SetDeleteMessagesCallback(Action<int> callback) { deleteMessagesCallback = callback; }

    public static void Register(string[] senderIds)
    {
        RegistrationId = "gcm-" + Guid.NewGuid().ToString("N");
        Debug.Log("[GCM stand-in] registered for senders " + string.Join(",", senderIds));
        if (registeredCallback != null)
            registeredCallback(RegistrationId);
    }
}
