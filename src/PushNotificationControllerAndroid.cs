/*
 * Registers the device with GCM for push messages and forwards the registration id to the caller's
 * callback. Errors, incoming messages, unregistration and message deletions are only logged.
 */
using UnityEngine;
using System.Collections.Generic;

public class PushNotificationControllerAndroid : PushNotificationController {


	public override void Register(UnityEngine.Events.UnityAction<string> callback)
	{
		base.Register(callback);

		string[] senderIds = { "YOUR_GCM_SENDER_ID" };

		GCM.Initialize();

		GCM.SetErrorCallback(delegate(string errorId) {
			Debug.Log("Error!!! " + errorId);
		});

		GCM.SetMessageCallback(delegate(Dictionary<string, object> table) {
			Debug.Log("Message!!! " + table.ToString());
		});

		// The callback runs when GCM reports the registration, not during Register itself.
		GCM.SetRegisteredCallback(delegate(string registrationId) {
			callback.Invoke(registrationId);

		});

		GCM.SetUnregisteredCallback(delegate(string registrationId) {
			Debug.Log("Unregistered!!! " + registrationId);
		});

		GCM.SetDeleteMessagesCallback(delegate(int total) {
			Debug.Log("DeleteMessages!!! " + total);
		});

		Debug.Log("Register Push");
		GCM.Register(senderIds);
	}
}
