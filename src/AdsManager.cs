/*
 * Shows Unity rewarded video ads and turns a finished view into a hard-currency reward.
 * ShowRewardedVideo starts an ad only when canViewAds is set, the platform supports ads and one is
 * ready, and HandleShowResult then receives the outcome. A finished view sends a gamestate/video
 * request whose success action grants the reward at the point last given to SetRewardSpawn, then
 * raises OnAdVideoOver. Skipped or failed views raise OnAdVideoOver at once without a reward.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
    #region Fields
    public bool canViewAds = false;
    public string nextAdAt;
    public System.Action<ShowResult> OnAdVideoOver;

    /// <summary>
    /// Keeps its last value, so SetRewardSpawn must be called before the ad is shown to place the
    /// reward correctly.
    /// </summary>
    private Vector2 rewardSpawnPoint;
    /// <summary>
    /// Reused for every reward; its reference and amount are overwritten on each finished view.
    /// </summary>
    private BalancingRequirement earnRequirement = new BalancingRequirement();
    private ServerController serverController;
    #endregion

    void Awake()
    {
        serverController = GameMaster.Instance.ServerController;
    }

    public void ShowRewardedVideo()
    {
        if (CheckIfCanShowVideo())
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", options);
        }
    }

    public bool CheckIfCanShowVideo()
    {
        return canViewAds && Advertisement.isSupported && Advertisement.IsReady(); 
    }

    public void SetRewardSpawn(Vector2 spawnPoint)
    {
        rewardSpawnPoint = spawnPoint;
    }

    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            Debug.Log("Video completed - Offer a reward to the player");

            // Reward Player
            ServerRequest request = new ServerRequest("gamestate/video");
            request.positiveAction = delegate {
                earnRequirement.reference = "hard";
                earnRequirement.amount = System.Convert.ToInt32(GameMaster.Instance.Balancing.global["ad_reward_hard"].min);
                GameMaster.Instance.Inventory.ClaimReward(earnRequirement, rewardSpawnPoint);
                if (OnAdVideoOver != null) {
                    OnAdVideoOver(result);
                }
            };
            request.fakePost = true;
            request.Send();
        }
        else if (result == ShowResult.Skipped)
        {
            if (OnAdVideoOver != null) {
                OnAdVideoOver(result);
            }
            Debug.LogWarning("Video was skipped - Do NOT reward the player");
        }
        else if (result == ShowResult.Failed)
        {
            if (OnAdVideoOver != null) {
                OnAdVideoOver(result);
            }
            Debug.LogError("Video failed to show");
        }
    }
}
