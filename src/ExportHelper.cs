/*
 * Sets the Facebook SDK's selected app index to a fixed value and logs it; a negative index would
 * be logged as an error and not applied.
 */
using UnityEngine;
using Facebook.Unity.Settings;

public static class ExportHelper
{
    public static void SetupFacebookEnvironment()
    {
        var index = -1;
        index = 2;

        if (index < 0)
        {
            Debug.LogError("///// Cannot set Facebook App Index");
            return;
        }
        Debug.Log("///// Set Facebook App Index to " + index);
        FacebookSettings.SelectedAppIndex = index;
    }
}
