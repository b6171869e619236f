/*
 * Runs one GetData request on the owner's coroutine and parses the finished reply into fields that
 * ServerController then reads. Run keeps the last yielded item as rawData, so rawData holds the
 * response text on success and null on any HTTP error. From that text it extracts data and status
 * and copies ad flags and lottery costs into shared statics. On a true status it also updates the
 * server time and applies the changes block. Whatever the result, it finally notifies
 * ServerController's response event.
 */
using System.Collections;
using UnityEngine;

public class ServerResponse
{
    public object rawData;
    public Coroutine coroutine {get; private set; }
    /// <summary>
    /// Shared across responses and overwritten whenever a reply carries lottery_costs.
    /// </summary>
    public static int LotteryCosts;

    public string url;
    public string fullResponse;
    public string dataResponse;
    public bool canViewAds;
    public string nextAdAt;
    public string changeResponse;
    public bool status = false;

    IEnumerator target;

    public ServerResponse(MonoBehaviour owner, string url, WWWForm form = null)
    {
        this.url = url;

        // GetData only builds the iterator here. Nothing is sent until Run starts stepping it.
        target = GameMaster.Instance.ServerController.GetData(url, form);
        coroutine = owner.StartCoroutine(Run());
    }

    IEnumerator Run()
    {
        while (target.MoveNext()) {
            rawData = target.Current;
            yield return rawData;
        }

        if (rawData != null) 
        {
            fullResponse = rawData.ToString();

            dataResponse = ServerController.GetJSONChild(fullResponse, "data");
            // Only a JSON boolean true turns into the text True. A string "true" or a missing key
            // leaves status false.
            status = ServerController.GetJSONChild(fullResponse, "status") == bool.TrueString;

            if(ServerController.GetJSONChild(fullResponse, "show_ads") != null)
            {
                canViewAds = ServerController.GetJSONChild(fullResponse, "show_ads") == bool.TrueString;
                ServerController.AdsManager.canViewAds = canViewAds;
            }

            if(ServerController.GetJSONChild(fullResponse, "next_ad_at") != null)
            {
                nextAdAt = ServerController.GetJSONChild(fullResponse, "next_ad_at");
                ServerController.AdsManager.nextAdAt = nextAdAt;
            }

            if(ServerController.GetJSONChild(fullResponse, "lottery_costs") != null)
            {
                string lotteryCost = ServerController.GetJSONChild(fullResponse, "lottery_costs"); 

                // A value that is not a number logs an error, and TryParse leaves LotteryCosts at
                // 0, which the next check then treats as free.
                if(!int.TryParse(lotteryCost, out LotteryCosts)){
                    Debug.LogError("Lottery Cost from server was no integer, but \"" +  lotteryCost + "\"");
                }

                // A cost of zero marks the lottery as fresh, but only once assets are available
                // from a loaded bundle or from local bundles.
                if(LotteryCosts == 0){
                    if(GameMaster.Instance.AssetBundleManager.bundle != null || GameMaster.Instance.AssetBundleManager.useLocalAssetBundles){
                        Lottery.LotteryManager.SetNewNotificationState(NotificationState.fresh);
                    }
                }
            }

            if (status) {
                // Use whole response and not dataResponse because servertime is on same level as data and 
                // would be lost if only dataResponse is given around
                TimeHelper.UpdateServerTime(ServerController.GetJSONChild (fullResponse, "servertime"));

                // changes is read only for successful replies and passed on as raw JSON to
                // HandleChanges.
                changeResponse = ServerController.GetJSONChild(fullResponse, "changes");

                if(!string.IsNullOrEmpty(changeResponse)) {
                    ServerController.HandleChanges(changeResponse);
                }
            } else {

                // A failed status waits one extra frame before the notification.
                yield return null;
            }
        } else {
            Debug.LogWarning("Could not get raw data from response");
        }

        GameMaster.Instance.ServerController.NotifyEditor(this);
    }
}
