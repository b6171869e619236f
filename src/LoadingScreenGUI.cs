/*
 * Shows loading progress by listening for messenger events and filling a progress bar and status
 * text. Asset bundle progress has its own listeners, added only when a bundle load starts and
 * localisation is loaded, and removed when it finishes. Listeners added in Awake are removed in
 * OnDestroy.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenGUI : MonoBehaviour
{
  public Text debugLoadingState;
  public Text assetBundleProgressText;
  public ProgressBar LoadBar;

  string cachedAssetBundleProgressFormatString = string.Empty;

  private void Awake()
  {
    Messenger.AddListener<string, float>("loadingStatus", this.LoadingChanged);
    Messenger.AddListener("loadingAssetBundleStarted", this.LoadingAssetBundleStarted);

    // The status text is shown only in debug builds.
    debugLoadingState.gameObject.SetActive(Debug.isDebugBuild);
    assetBundleProgressText.enabled = false;
  }

  private void OnDestroy()
  {
    Messenger.RemoveListener<string, float>("loadingStatus", this.LoadingChanged);
    Messenger.RemoveListener("loadingAssetBundleStarted", this.LoadingAssetBundleStarted);
  }

  /// <summary>
  /// Reads the assembly version as days after a fixed base date plus revision times two seconds;
  /// e.g. build 3 and revision 30 give three days and 60 seconds.
  /// </summary>
  private string GetBuildVersion()
  {
    Version ver = Assembly.GetExecutingAssembly().GetName().Version;

    DateTime date = new DateTime(2000, 01, 01);
    date = date.AddDays(ver.Build);
    date = date.AddSeconds(ver.Revision * 2);
    return date.ToString();
  }

  private void LoadingChanged(string debugString, float percentage)
  {
    // Values outside 0 to 1 are ignored, leaving text and bar unchanged.
    if (percentage >= 0f && percentage <= 1f)
    {
      debugLoadingState.text = debugString;
      LoadBar.RealValue = percentage;
    }
  }


  void LoadingAssetBundleStarted()
  {
    // Without loaded localisation no format string exists, so the progress listeners are never
    // added and the label stays hidden.
    if (GameMaster.Instance.LocaManager.IsLocaLoaded)
    {
      this.cachedAssetBundleProgressFormatString = GameMaster.Instance.LocaManager.GetLocalisedString("#gui.loading_assetbundle_label");
      assetBundleProgressText.text = string.Empty;
      assetBundleProgressText.enabled = true;

      Messenger.AddListener<string, float>("loadingAssetBundleProgress", this.LoadingAssetBundleProgress);
      Messenger.AddListener("loadingAssetBundleFinished", this.LoadingAssetBundleFinished);
    }
  }

  void LoadingAssetBundleProgress(string debugString, float percentage)
  {
    // Fills the localised label with a whole percentage; e.g. 0.456 becomes "46".
    assetBundleProgressText.text = string.Format(this.cachedAssetBundleProgressFormatString, string.Format("{0:0}", percentage * 100));
    // Maps bundle progress onto the 0.2 to 0.9 part of the bar; e.g. 0.5 becomes 0.55.
    this.LoadingChanged(debugString, Mathf.Lerp(0.2f, 0.9f, percentage));
  }

  void LoadingAssetBundleFinished()
  {
    Messenger.RemoveListener<string, float>("loadingAssetBundleProgress", this.LoadingAssetBundleProgress);
    Messenger.RemoveListener("loadingAssetBundleFinished", this.LoadingAssetBundleFinished);

    this.assetBundleProgressText.enabled = false;
  }
}
