/*
 * Attaches a quest to a placed building. It finds the first building with the quest's
 * placed_asset_id, places a quest prefab under mdl/QUEST, hides mdl/BEFORE_QUEST, and shows one
 * step child for each reached stage. The constructor registers InitVisualState for
 * "loadingFinished" and also runs it at once unless the game is starting for the first time, so
 * the setup can run more than once and reuses a matching prefab it finds. Non-repeatable quests
 * get a floating notification icon and open on a building tap. Repeatable ones add a category
 * count to the inventory on completion. DestroyQuest removes the listener and, depending on
 * is_repeatable, either the tap hook or the prefab and obstacle.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class QuestControllerBuildingBased : QuestController
{
    private BuildingController targetBuilding;
    private Transform currentQuestTransform;

    private Transform questAnchor;
    private QuestServerData serverData;

    public GameObject currentQuestGameobject;

    public QuestControllerBuildingBased(QuestServerData serverData) : base(serverData)
    {
        this.serverData = serverData;

        // Every later "loadingFinished" broadcast re-runs the visual setup.
        Messenger.AddListener("loadingFinished", InitVisualState);

        // On a first start the setup waits for that message. Otherwise it runs now, and a
        // repeatable quest also broadcasts "village_quest_success".
        if (!GameMaster.Instance.GameStateManager.IsStartingFirstTime)
        {
            InitVisualState();
            if (serverData.is_repeatable)
                Messenger.Broadcast("village_quest_success");
        }
    }

    private void InitVisualState()
    {
        // Quest visuals are built only in the player's own village; while visiting another player
        // nothing is set up.
        if (!GameMaster.Instance.ServerController.IsAtOwnPlayer)
            return;

        // Several buildings may share the asset id; the first one returned is used.
        var target = GameMaster.Instance.BuildingManager.FindBuildingsWithAssetID(ServerData.placed_asset_id);
        if (target == null || target.Count == 0)
        {
            Debug.LogError("Couldn't find building with asset ID \"" + ServerData.placed_asset_id + "\"");
            return;
        }

        targetBuilding = target[0];
        // The navmesh obstacle is switched on while the quest is attached. DestroyQuest switches
        // it off again for repeatable quests.
        targetBuilding.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = true;

        // Only non-repeatable quests get a notification icon and open their dialog when the
        // building is tapped.
        if (!serverData.is_repeatable)
        {
            //Create Notification Logic
            GameObject go = new GameObject("Notification");
            // The icon image takes no raycasts so it does not catch pointer input, and
            // FloatingElement keeps it positioned on the target building.
            UnityEngine.UI.Image img = go.AddComponent<UnityEngine.UI.Image>();
            img.raycastTarget = false;
            notificationIcon = go.AddComponent<NotificationIconController>();
            var floatingElement = go.AddComponent<FloatingElement>();
            floatingElement.SetTarget(targetBuilding, Vector3.zero);
            UpdateNotificationIcon();

            // After the building's action is reset, a tap reaches TargetTapped, which calls Show.
            targetBuilding.ResetAction();
            targetBuilding.OnBuildingTapped += TargetTapped;
        }

        // The building must contain mdl/QUEST here and mdl/BEFORE_QUEST further down, since both
        // lookups are used without a null check.
        questAnchor = targetBuilding.transform.Find("mdl/QUEST/");
        // The prefab is looked up and named as "pref_" plus the quest key, e.g. key "mill" gives
        // "pref_mill".
        string newName = "pref_" + ServerData.key;

        //make sure there is only one quest object in the quest anchor by deleting the others if they're not our own
		//if something goes wrong with timing, we should have the correct quest prefab for our new serverdata
        var numOfChildren = questAnchor.childCount;
        // Walks the children from last to first and destroys each one not named newName, so a
        // matching prefab from an earlier run survives and is reused below. Destroy takes effect
        // at the end of the frame, so the child indices stay valid during the loop.
        for (var i = numOfChildren - 1; i >= 0; i--)
        {
            Transform child = questAnchor.GetChild(i);
            if (child.name == newName)
                continue;

            Debug.Log("Deleting child \"" + child.name + "\" from " + targetBuilding.name + " to free it up for new quest prefab: "+newName);
            GameObject.Destroy(child.gameObject);
        }

        currentQuestGameobject = null;
        // A kept child is reused; otherwise the prefab is loaded from the asset bundles and
        // instantiated.
        Transform prefab = questAnchor.Find(newName);
        if (prefab != null)
        {
            currentQuestGameobject = prefab.gameObject;
        }
        else
        {
            var resource = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>(newName);
            if (resource != null)
            { 
                currentQuestGameobject = GameObject.Instantiate(resource);
                currentQuestGameobject.name = newName;
            }
            else
            {
                Debug.LogWarning("Could not find " + newName);
                // Without a prefab the setup stops here: currentQuestGameobject stays null and
                // BEFORE_QUEST stays visible.
                return;
            }  
        }

        currentQuestTransform = currentQuestGameobject.transform;

        // The prefab is parented to the anchor and its local pose is zeroed so it sits exactly at
        // the anchor.
        currentQuestTransform.parent = questAnchor;
        currentQuestGameobject.transform.localPosition = Vector3.zero;
        currentQuestGameobject.transform.localRotation = Quaternion.identity;

        // Steps are zero-based, so current_stage 3 passes step 2.
        UpdateVisualState(serverData.current_stage - 1);

        // The pre-quest model is hidden only once a quest prefab is in place.
        targetBuilding.transform.Find("mdl/BEFORE_QUEST").gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing until a target building was found. Children are looked up by the names step_0,
    /// step_1 and so on, up to the child count. step_0 is shown only at step 0, and each later
    /// child is shown when its index is at most step. For example, step 2 with four children leaves
    /// step_0 off, step_1 and step_2 on, and step_3 off. A missing step name is logged and skipped.
    /// </summary>
    private void UpdateVisualState(int step)
    {
        if (targetBuilding != null)
        {
            questAnchor.gameObject.SetActive(true);
            if (questAnchor == null)
            {
                Debug.LogWarning("Could not find quest anchor for " + targetBuilding);
                return;
            }

            int num = currentQuestTransform.childCount;
            for (int i = 0; i < num; i++)
            {
                var child = currentQuestTransform.Find("step_"+i);
                if (child == null)
                {
                    Debug.LogError("Could not find step_" + i + " for village quest");
                    continue;
                }
                if (i == 0)
                    child.gameObject.SetActive(step == 0);
                else if (i <= step)
                    child.gameObject.SetActive(true);
                else
                    child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides every step_ child using the same name lookup as UpdateVisualState; the anchor itself
    /// is left active.
    /// </summary>
    public void ResetVisualState()
    {
        if (targetBuilding != null)
        {
            questAnchor.gameObject.SetActive(true);
            if (questAnchor == null)
            {
                Debug.LogWarning("Could not find quest anchor for " + targetBuilding);
                return;
            }

            int num = currentQuestTransform.childCount;
            for (int i = 0; i < num; i++)
            {
                var child = currentQuestTransform.Find("step_" + i);
                if (child == null)
                {
                    Debug.LogError("Could not find step_" + i + " for village quest");
                    continue;
                    
                }
                child.gameObject.SetActive(false);
            }
        }
    }

    private void TargetTapped()
    {
        Show();
    }

    /// <summary>
    /// A repeatable quest adds 1 to the inventory entry named after its category plus "_count",
    /// e.g. "village_quest_count". Non-repeatable quests add nothing here.
    /// </summary>
    protected override void OnQuestCompleted()
    {
        if (ServerData.is_repeatable)
        {
            GameMaster.Instance.Inventory.Add(new BalancingRequirement()
            {
                amount = 1,
                reference = category + "_count"
            });
        }
    }

    /// <summary>
    /// Removes the icon and the message listener. A non-repeatable quest then unhooks its tap
    /// handler, while a repeatable quest destroys its prefab and switches the navmesh obstacle back
    /// off. The base cleanup runs last.
    /// </summary>
    public override void DestroyQuest()
    {
        if (notificationIcon != null)
        {
            GameObject.Destroy(notificationIcon.gameObject);
        }

        Messenger.RemoveListener("loadingFinished", InitVisualState);

        if (!ServerData.is_repeatable)
        {
            if (targetBuilding != null)
            {
                targetBuilding.OnBuildingTapped -= TargetTapped;
            }
        }
        else
        {
            //Destroy Balancing Changes
            if (currentQuestGameobject != null)
            {
                GameObject.Destroy(currentQuestGameobject);
            }
            if (targetBuilding != null)
            {
                targetBuilding.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
            }
        }

        base.DestroyQuest();
    }

    /// <summary>
    /// Overwrites each amount in the quest's "IS" list with the current inventory count for its
    /// reference, or 0 when the inventory lacks that reference; 7 wood in the inventory sets
    /// {r:"wood"} to 7. The actions dictionary must contain "IS".
    /// </summary>
    public void GetCurrentValuesFromInventory()
    {
        foreach (BalancingRequirement requirement in serverData.actions["IS"])
        {
            requirement.amount = GameMaster.Instance.Inventory.ContainsKey(requirement.reference) ? GameMaster.Instance.Inventory[requirement.reference] : 0;
        }
    }
}
