/*
 * Drives an ad button that grants a hard-currency reward. Reinit resets the display to a disabled
 * "..." state, stops any countdown and asks the server for the ad status. If the ads manager then
 * allows a video, the button is enabled; otherwise a coroutine counts down to the manager's
 * nextAdAt. The countdown calls Reinit again once time runs out, and a finished video calls it
 * through a handler that removes itself. The cached coroutine handle is shared by Reinit, the
 * countdown and the click handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AdStarterDisplay : MonoBehaviour
{
    private AdsManager cachedAdsManager;
	public Button adButton;
    public Transform adRewardPanel;
    public Text adRewardPanelText;
    public Transform adTimerPanel;
    private Text adTimerValue;
    private Coroutine cachedUpdateAdTimerCoroutine;
    private int adTimerRemainingDuration = -1;

	private void Awake()
    {
        cachedAdsManager = GameMaster.Instance.AdsManager;
        adTimerValue = adTimerPanel.GetComponentInChildren<Text>();
        adButton.onClick.AddListener(ShowAdButtonClicked);
	}

	private void Start()
	{
		// The label shows the minimum of the "ad_reward_hard" balancing entry with N0 digit
		// grouping.
		adRewardPanelText.text = GameMaster.Instance.Balancing.global["ad_reward_hard"].min.ToString("N0");
	}

	public void Reinit()
	{
		// Starting disabled keeps the button from being pressed while the server reply is pending.
		UpdateDisplayCanViewAd(false);
		StopUpdateTimerCoroutine();
		UpdateTimeFromServer();
	}

	private void UpdateTimeFromServer()
	{
        ServerRequest serverRequest = new ServerRequest("store/get_ads_status");
        serverRequest.positiveAction = delegate
        {
			// The reply itself is not read here; the manager's own check decides whether a video
			// can be shown.
			if (cachedAdsManager.CheckIfCanShowVideo())
			{
				UpdateDisplayCanViewAd(true);
			}
			else
			{
				UpdateDisplayCanViewAd(false);
				cachedUpdateAdTimerCoroutine = StartCoroutine(UpdateAdTimerCo());
			}
        };
        serverRequest.Send();
    }

    public void StopUpdateTimerCoroutine()
    {
        // Nothing is stopped while the object is inactive, since Unity halts its coroutines on
        // deactivation anyway; the stored handle is never reset to null.
        if (gameObject.activeInHierarchy && cachedUpdateAdTimerCoroutine != null)
            StopCoroutine(cachedUpdateAdTimerCoroutine);
    }

	private IEnumerator UpdateAdTimerCo()
	{
        adButton.interactable = false;
        adRewardPanel.gameObject.SetActive(false);
        adTimerPanel.gameObject.SetActive(true);
		while (true)
        {
            // The remaining time is recomputed each frame from nextAdAt rather than decremented,
            // so it follows the clock even when frames are slow.
            adTimerRemainingDuration = TimeHelper.GetDurationToEndTime(cachedAdsManager.nextAdAt);
            if (adTimerRemainingDuration > 0)
            {
                UpdateDisplayWaiting(adTimerRemainingDuration);
            }
            else
            {
                // At zero or below, "..." shows for one second before Reinit queries the server
                // again; the break ends this coroutine even if Reinit starts a new one.
                UpdateDisplayCanViewAd(false);
                yield return new WaitForSeconds(1f);
                Reinit();
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
          
	private void UpdateDisplayWaiting(int remainingDuration)
	{
		adTimerValue.text = TimeHelper.GetNearestHourMinuteTimeString(remainingDuration);
	}

	private void UpdateDisplayCanViewAd(bool canShowVideo)
	{
		if(canShowVideo)
		{
            adButton.interactable = true;
			adRewardPanel.gameObject.SetActive(true);
			adTimerPanel.gameObject.SetActive(false);
		}
		else
		{
            adButton.interactable = false;
			adRewardPanel.gameObject.SetActive(false);
			adTimerPanel.gameObject.SetActive(true);
			adTimerValue.text = "...";
		}
	}

	private void ShowAdButtonClicked()
	{
        if (cachedAdsManager.CheckIfCanShowVideo())
        {
            if(cachedUpdateAdTimerCoroutine != null)
                StopCoroutine(cachedUpdateAdTimerCoroutine);
            adButton.interactable = false;
            // Only the x and y of the reward panel's world position are handed to the manager as
            // the reward's spawn point.
            cachedAdsManager.SetRewardSpawn(new Vector2(adRewardPanel.GetComponent<RectTransform>().position.x, adRewardPanel.GetComponent<RectTransform>().position.y));
            cachedAdsManager.ShowRewardedVideo();
            // The handler is subscribed on each successful click and removes itself the first time
            // it runs.
            cachedAdsManager.OnAdVideoOver += AdVideoOverHandler;
        }
    }

    private void AdVideoOverHandler(UnityEngine.Advertisements.ShowResult adShowResult)
    {
        cachedAdsManager.OnAdVideoOver -= AdVideoOverHandler;
        // Reinit is skipped while hidden, because the countdown it may start needs an active
        // GameObject.
        if (gameObject.activeInHierarchy)
            Reinit();
    }

    private void OnDestroy()
    {
        adButton.onClick.RemoveAllListeners();
    }
}
