/*
 * Final window of a seasonal quest, showing the rewards earned by its completed contribute steps.
 * Show loads every step of the current seasonal quest and sorts each EARN requirement into goods,
 * building tokens and building unlocks. It fills the two item pools, and only then makes the
 * window visible. Hiding the window sends the completion request, claims the collected tokens and
 * goods, and destroys the quest. With no current seasonal quest, Show displays nothing and claims
 * at once with whatever the reward lists still hold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUIFrameWindowSeasonalQuestFinal : GUIFrameWindow
{
    public Text description;

    public RectTransform contentPanelUnlock;
    public InventoryItemDisplayController DummyGoodUnlock;
    public RectTransform contentPanelRewards;
    public InventoryItemDisplayController DummyGoodReward;
    private QuestController curQuest;

    private ItemPool<InventoryItemDisplayController, BalancingRequirement> goodPoolUnlocks;
    private ItemPool<InventoryItemDisplayController, BalancingRequirement> goodPoolRewards;

    public Button acceptButton;

    /// <summary>
    /// Goods to claim and display. The token list is claimed but never displayed, and the building
    /// list is displayed but never claimed.
    /// </summary>
    private List<BalancingRequirement> m_ItemRewardList = new List<BalancingRequirement>();
    private List<BalancingRequirement> m_BuildingRewardList = new List<BalancingRequirement>();
    private List<BalancingRequirement> m_BuildingTokenRewardList = new List<BalancingRequirement>();


    public List<Transform> flowerFXAnchors;

    public override void Awake()
    {
        base.Awake();

        goodPoolUnlocks = new ItemPool<InventoryItemDisplayController, BalancingRequirement>(DummyGoodUnlock, contentPanelUnlock, 5);
        goodPoolUnlocks.PreFill(5);

        goodPoolRewards = new ItemPool<InventoryItemDisplayController, BalancingRequirement>(DummyGoodReward, contentPanelRewards, 5);
        goodPoolRewards.PreFill(3);
    }

    /// <summary>
    /// Deactivating every pooled entry first removes leftovers from an earlier showing. The reward
    /// pool's modifier is replaced with =, while the unlock modifier is added just for one fill and
    /// removed afterwards, so it never stacks across calls. Each section's panel is hidden when its
    /// list is empty.
    /// </summary>
    public void SetRewards()
    {
        goodPoolUnlocks.DeactivateAllItems();
        goodPoolRewards.DeactivateAllItems();

        if (m_ItemRewardList.Count > 0)
        {
            goodPoolRewards.ItemModifiers = SetItemRewardData;
            goodPoolRewards.FillPool(m_ItemRewardList, ItemPoolFillType.Refill);
            contentPanelRewards.gameObject.SetActive(true);
        }
        else
        {
            contentPanelRewards.gameObject.SetActive(false);
        }

        if (m_BuildingRewardList.Count > 0)
        {
            goodPoolUnlocks.ItemModifiers += SetBuildingUnlockData;
            goodPoolUnlocks.FillPool(m_BuildingRewardList, ItemPoolFillType.Additive);
            goodPoolUnlocks.ItemModifiers -= SetBuildingUnlockData;
            contentPanelUnlock.gameObject.SetActive(true);
        }
        else
        {
            contentPanelUnlock.gameObject.SetActive(false);
        }
    }

    public override void Show()
    {
        // Claiming here needs no window. The lists may still hold rewards from an earlier Show or
        // may be empty.
        if (GameMaster.Instance.QuestManager.CurrentSeasonalQuest == null)
        {
            ClaimRewards();
            return;
        }

        GameMaster.Instance.QuestManager.CancelFetchQuestsDelayed();

        // Clearing first prevents rewards from a previous Show being added twice.
        m_ItemRewardList.Clear();
        m_BuildingRewardList.Clear();
        m_BuildingTokenRewardList.Clear();

        var request = new ServerRequest<List<QuestServerData>>(string.Format("gamestate/quests/seasonal/{0}", GameMaster.Instance.QuestManager.CurrentSeasonalQuest.ServerData.key));
        request.subkey = "quest_list";
        request.positiveAction = (List<QuestServerData> allSeasonalQuestSteps) =>
        {
            // For example, if current_stage is 3, steps at stage 2 or below count and the step at
            // stage 3 does not. Every counted step must have an EARN entry in actions, because the
            // lookup is not guarded.
            foreach (var questData in allSeasonalQuestSteps)
            {
                //Get all completed seasonal quests
                if (questData.info == "contribute" && questData.current_stage < GameMaster.Instance.QuestManager.CurrentSeasonalQuest.ServerData.current_stage)
                {
                    foreach (var requirement in questData.actions["EARN"])
                    {
                        //Handle item rewards
                        if (GameMaster.Instance.Balancing.goods.ContainsKey(requirement.reference))
                        {
                            m_ItemRewardList.Add(requirement);
                        }

                        //Handle building token rewards
                        Dictionary<string, BalancingBuilding> allBuildings = GameMaster.Instance.Balancing.buildings["all_buildings"];
                        // A reference that is both a good and a building key goes into both lists.
                        if (allBuildings.ContainsKey(requirement.reference))
                        {
                            BalancingRequirement tokenRequirement = new BalancingRequirement
                            {
                                reference = requirement.reference,
                                amount = requirement.amount
                            };
                            m_BuildingTokenRewardList.Add(tokenRequirement);

                            // For example, a token reference "tree_token" whose building has
                            // category "deco" becomes "deco.tree" with the same amount.
                            // SetBuildingUnlockData splits this back apart.
                            BalancingRequirement buildingRequirement = new BalancingRequirement
                            {
                                reference = allBuildings[requirement.reference].category + "." + requirement.reference.Replace("_token", string.Empty),
                                amount = requirement.amount
                            };

                            m_BuildingRewardList.Add(buildingRequirement);
                        }
                    }
                }
            }

            // The window appears only in the response callback, so a failed request leaves it
            // hidden and claims nothing.
            SetRewards();

            base.Show();
            // Re-enabled in Hide, so while the window is open the accept button is the way to
            // close it.
            Singleton<GUIController>.Instance.backgroundCloseButton.interactable = false;

            SpawnFlowerFX();

            // Added on each successful Show and removed in Hide, which keeps a single registration
            // per showing.
            acceptButton.onClick.AddListener(Singleton<GUIController>.Instance.HideCurrentFrame);
        };

        request.Send();
    }

    private void SpawnFlowerFX()
    {
        // Spawns one level-up effect at each anchor, parented to that anchor.
        foreach (Transform buttonFlowerFXAnchor in flowerFXAnchors)
        {
            GameObject fx = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_fx_levelup");
            GameObject.Instantiate(fx, buttonFlowerFXAnchor.transform.position, Quaternion.identity, buttonFlowerFXAnchor);
        }
    }

    private void ClaimRewards()
    {
        ServerRequest request = new ServerRequest("gamestate/quests/seasonal/complete");
        request.fakePost = true;
        request.positiveAction = () =>
        {
            // Rewards are granted only after the server confirms the completion. Both claims
            // receive the rewards panel's position.
            GameMaster.Instance.Inventory.ClaimRewards(m_BuildingTokenRewardList, contentPanelRewards.position);
            GameMaster.Instance.Inventory.ClaimRewards(m_ItemRewardList, contentPanelRewards.position);
            // Claimed once: a later claim without a new show finds the lists empty.
            m_BuildingTokenRewardList.Clear();
            m_ItemRewardList.Clear();

            // The quest may already be null, for example when Show found no current seasonal
            // quest.
            if (GameMaster.Instance.QuestManager.CurrentSeasonalQuest != null)
                GameMaster.Instance.QuestManager.CurrentSeasonalQuest.DestroyQuest();
        };
        request.Send();
    }

    public override void Hide()
    {
        // Mirrors the AddListener in Show's callback.
        acceptButton.onClick.RemoveListener(Singleton<GUIController>.Instance.HideCurrentFrame);
        // Closing the window is what claims the rewards; removing the ended quest then fetches the
        // new ones.
        ClaimRewards();

        foreach (Transform buttonFlowerFXAnchor in flowerFXAnchors)
        {
            // Moves the anchors under the GUI controller, keeping their world positions. The
            // effects parented to them move too.
            buttonFlowerFXAnchor.SetParent(Singleton<GUIController>.Instance.transform, true);
        }

        Singleton<GUIController>.Instance.backgroundCloseButton.interactable = true;
        base.Hide();
    }

    private void SetItemRewardData(InventoryItemDisplayController goodPanel, BalancingRequirement br)
    {
        goodPanel.DisplayReward(br);
    }

    private void SetGoodUnlockData(InventoryItemDisplayController goodPanel, BalancingRequirement br)
    {
        goodPanel.DisplayGoodEventUnlock(br, GameMaster.Instance.LocaManager.GetLocalisedString("goods", br.reference));
    }
    private void SetEventUnlockData(InventoryItemDisplayController goodPanel, BalancingRequirement br)
    {
        goodPanel.DisplayGoodEventUnlock(br, GameMaster.Instance.LocaManager.GetLocalisedString("events", br.reference));
    }
    /// <summary>
    /// Expects a reference in category.key form, as built in Show. The category selects the
    /// localisation table and the key names the building.
    /// </summary>
    private void SetBuildingUnlockData(InventoryItemDisplayController goodPanel, BalancingRequirement br)
    {
        string[] splitBalancingKey = br.reference.Split('.');
        goodPanel.DisplayBuildingUnlock(splitBalancingKey[1], 1, GameMaster.Instance.LocaManager.GetLocalisedString(splitBalancingKey[0], splitBalancingKey[1]));
    }
}
