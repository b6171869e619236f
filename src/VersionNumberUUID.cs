/*
 * Fills a label with the app version and user UUID. Release builds show the first six UUID
 * characters plus a short environment suffix; debug builds show the full UUID and the environment
 * title.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionNumberUUID : MonoBehaviour {
    
    public Text label;

    void Start () {
        var envName = GameMaster.Instance.ServerController.currentEnvironment.name;
        string envSuffix = string.Empty;
        // Development is checked first, so a name containing both words gets " - d".
        if (envName.Contains("Development"))
        {
            envSuffix = " - d";
        } else if (envName.Contains("Staging"))
        {
            envSuffix = " - s";
        }
        if (!Debug.isDebugBuild)
        {
            label.text = Application.version + " - " + UserConfig.UUID.Substring(0, 6) + envSuffix;
        }
        else
        {
            label.text = Application.version + " - " + UserConfig.UUID + " - Server Environment: " + GameMaster.Instance.ServerController.currentEnvironment.title;
        }
    }
}
