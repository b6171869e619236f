// Stand-in for VoxelBusters Native Plugins (sharing): logs the shared message and URL and reports the sheet closed; no native UI.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public enum eShareOptions { }

    public class ShareSheet
    {
        public string Text { get; set; }
        public string URL { get; set; }
        public eShareOptions[] ExcludedShareOptions { get; set; }
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult result);

        public static ShareSheet LastShared { get; private set; }

        /// <summary>
        /// No sheet is shown, so ExcludedShareOptions is ignored and onCompletion runs at once, not
        /// when a user dismisses the sheet.
        /// </summary>
        public void ShowView(ShareSheet shareSheet, SharingCompletion onCompletion)
        {
            LastShared = shareSheet;
            Debug.Log("[Share stand-in] " + shareSheet.Text + " " + shareSheet.URL);
            if (onCompletion != null)
                onCompletion(eShareResult.CLOSED);
        }
    }

    public class NativeUI
    {
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public static class NPBinding
    {
        public static readonly Sharing Sharing = new Sharing();
        public static readonly NativeUI UI = new NativeUI();
    }
}
