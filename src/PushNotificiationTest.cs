/*
 * Registers with GCM on Start and only logs each callback, including the registration id, which is
 * passed nowhere else.
 */
using UnityEngine;
using System.Collections.Generic;

public class PushNotificiationTest : MonoBehaviour {

	/// <summary>
	/// Passed to GCM.Register at the end of Start.
	/// </summary>
	private string[] senderIds = { "YOUR_GCM_SENDER_ID" };

	// Use this for initialization
	void Start () {
		GCM.Initialize ();

		GCM.SetErrorCallback(delegate(string errorId) {
			Debug.Log("Error!!! " + errorId);
		});

		GCM.SetMessageCallback(delegate(Dictionary<string, object> table) {
			Debug.Log("Message!!! " + table.ToString());
		});

		GCM.SetRegisteredCallback(delegate(string registrationId) {
			Debug.Log("Registered!!! " + registrationId);
		});

		GCM.SetUnregisteredCallback(delegate(string registrationId) {
			Debug.Log("Unregistered!!! " + registrationId);
		});

		GCM.SetDeleteMessagesCallback(delegate(int total) {
			Debug.Log("DeleteMessages!!! " + total);
		});

		Debug.Log ("Register Push");
		GCM.Register (senderIds);
	
	}
}
