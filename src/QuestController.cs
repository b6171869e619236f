using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Wraps a quest's server data and keeps the notification icon in sync with its status.
/// </summary>
public class QuestController {
    
    public NotificationIconController notificationIcon;
    public QuestCategory category = QuestCategory.UNDEFINED;

    public UnityAction OnServerDataChanged;


    private QuestServerData _serverData;
    public QuestServerData ServerData {
        get {
            return _serverData;
        }
        protected set {
            _serverData = value;
            // The status string must match a NotificationState name exactly, or Enum.Parse throws.
            if (_serverData.status != null) {
                NotificationState = (NotificationState)Enum.Parse(typeof(NotificationState), _serverData.status);
            }
        }
    }

    private NotificationState notificationState;
    public NotificationState NotificationState {
        get {
            return notificationState;
        }
        set {
            notificationState = value;
            UpdateNotificationIcon();
        }
    }


    public QuestController(QuestServerData serverData) {
        ServerData = serverData;
        // The category string must match a QuestCategory name, or the constructor throws.
        category = (QuestCategory)Enum.Parse(typeof(QuestCategory), serverData.category);
    }

    public virtual void UpdateStatus(QuestServerData serverData) {
        ServerData = serverData;

        if (OnServerDataChanged != null) {
            OnServerDataChanged();
        }
    }

    public virtual void Show() {
        if (NotificationState == global::NotificationState.fresh
            || NotificationState == global::NotificationState.changed) {
            // Notify backend that we have seen to the notification
            WWWForm form = new WWWForm();
            form.AddField("quest[id]", ServerData.id);

            ServerRequest request = new ServerRequest("gamestate/quests/start");
            request.form = form;
            request.Send();
        }

        // A fresh or changed quest becomes "none" once shown; a completed one keeps its state.
        if (NotificationState != global::NotificationState.completed) {
            //Set NotificationState to still not completed, but not fresh  anymore.
            NotificationState = global::NotificationState.none;
        }
    }

    protected void UpdateNotificationIcon() {
        if (notificationIcon != null) {
            notificationIcon.SetState(notificationState);
        }
    }

    // Holds the requirements to complete the quest
    public List<BalancingRequirement> TotalTargetRequirements {
        get {
            // Throws when the server data has no "GIVE" entry; likewise "IS" and "EARN" below.
            return ServerData.actions["GIVE"]; //ONLY our server names are used
        }
    }
    // Holds the current complete status on the requirements
    public List<BalancingRequirement> CompletedRequirements {
        get {
            return ServerData.actions["IS"];
        }
    }
    // Holds the Rewards for completing the quest
    public List<BalancingRequirement> Rewards {
        get {
            return ServerData.actions["EARN"];
        }
    }

    public List<BalancingRequirement> InstantRewards
    {
        get
        {
            if (ServerData.actions.ContainsKey("INSTANT_EARN"))
            {
               return ServerData.actions["INSTANT_EARN"];
            }
            // Null when no instant rewards exist, which ClaimRewards gets as is.
            return null;
        }
    }


    public int GetCompletedAmount(BalancingRequirement totalTargetRequirement) {
        // First throws when no completed entry has the same reference.
        return CompletedRequirements.Where(o => o.reference == totalTargetRequirement.reference).First().amount;
    }
    
    // the amount still not filled
    public int GetMissingAmount(BalancingRequirement totalTargetRequirement) {
        int filled = CompletedRequirements.Where(o => o.reference == totalTargetRequirement.reference).First().amount;
        // Target 10 with 7 filled gives 3; may be negative if filled exceeds the target.
        return totalTargetRequirement.amount - filled;
    }
    
    public virtual void ClaimCompleted(Vector2 spawnPosition, bool destroyAfterClaimed = true) {
        // Notify backend that the quest is completed
        WWWForm form = new WWWForm();
        form.AddField("quest[id]", ServerData.id);

        ServerRequest request = new ServerRequest("gamestate/quests/complete");
        request.form = form;

        // remove the quest items from the players inventory if we have any and the quest hasn't already been completed before 
        GameMaster.Instance.Inventory.RemoveQuestGiveItems(TotalTargetRequirements);

        // Rewards, trophy and removal happen only after the server confirms.
        request.positiveAction = () => {
            // No longer need the GIVE items on the quest once we sent to server as it's handed in
            // Hint: The item is actually removed on the server, but we want instant feedback for the user
            GameMaster.Instance.Inventory.ClaimRewards(Rewards, spawnPosition);
            // Handle instant rewards in inventory
            GameMaster.Instance.Inventory.ClaimRewards(InstantRewards, spawnPosition);
            OnQuestCompleted();
            // Destroy Quest if requested
            if (destroyAfterClaimed)
            {
                DestroyQuest();
            }
        };

        request.Send();
    }

    protected virtual void OnQuestCompleted() {
        // add quest trophy
        GameMaster.Instance.Inventory.Add(new BalancingRequirement() {
            amount = 1,
            reference = category + "_count"
        });
    }

    // Gets the background icon based on the quest key.
    public Sprite GetQuestBackgroundIcon() {
        if (GameMaster.Instance.Balancing.sprites.ContainsKey(ServerData.key)) {
            string graphicsKey = GameMaster.Instance.Balancing.sprites[ServerData.key];

            return GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + graphicsKey);
        } else {
            // Fallback
            Debug.LogWarning("Could not find sprite for " + ServerData.key);
            return GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_stquest_standard");
        }

    }

    // Gets the foreground icon based on the main requirement (first requirement).
    public Sprite GetQuestForegroundIcon(bool isAdditionalQuest = false) {
        Sprite sprite = null;
        // The main icon uses the first requirement; the additional icon uses the second only when
        // exactly two exist, else null.
        if (!isAdditionalQuest && TotalTargetRequirements.Count >= 1) {
            sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + TotalTargetRequirements[0].reference);
        } else if (isAdditionalQuest && TotalTargetRequirements.Count == 2) {
            sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + TotalTargetRequirements[1].reference);
        }
        return sprite;
    }


    public virtual void DestroyQuest() {
        GameMaster.Instance.QuestManager.RemoveQuest(this);
    }
}
