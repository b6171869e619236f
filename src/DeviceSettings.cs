/*
 * On start, keeps the screen awake and requests 60 frames per second.
 */
using UnityEngine;

public class DeviceSettings : MonoBehaviour {

	void Start () {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
    }
}
