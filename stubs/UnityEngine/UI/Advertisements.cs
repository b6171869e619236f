// Stand-in for UnityEngine.Advertisements (legacy Unity Ads): shows no ad and reports the show as finished.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool IsReady() { return true; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[Ads] show " + placementId + ": no ad, result Finished");
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
