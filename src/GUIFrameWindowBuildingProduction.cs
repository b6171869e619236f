/*
 * Drives the production window of one building. Open shows the window, records the focused
 * building and passes it to MayorSlot, then fills and locks the production slots, builds buttons
 * for the goods the player owns and starts a timer coroutine. Production starts locally first and
 * is then posted to the server, and if the server refuses, the inventory and the building resync.
 * The window subscribes to the current process's finished and boost-cost events and drops those
 * subscriptions when the process finishes or the window hides. A finish on the focused building
 * closes the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUIFrameWindowBuildingProduction : GUIFrameWindow {
	public event System.Action OnItemsFilled;
	
	public Text BuildingNameText;
	public Text BuildingLevelText;
	public ProductionSlot[] ProductionSlots;
	public Text TimerText;
	public AdditionalConfirmButton BoostProductionButton;
	public UpgradeButton UpgradeButton;
	public Transform ProductionGoodsContentPanel;
	public ProductionGoodButton DummyProductionButton;
	
	public float ProductMissingRequirementBrightness = 0.4f;
	
	private ItemPool<ProductionGoodButton, Producable> goodPool;
	public ProductionGoodsAutoScroller autoScroll;
	public AutomatedProduction.MayorSlot MayorSlot;

	public BuildingController FocusedBuilding { get; private set; }

	public override void Awake() 
	{
		base.Awake();
		// Open and Hide broadcast their own buildingOpened_ and buildingClosed messages instead.
		sendOpenCloseMessages = false;
		
		goodPool = new ItemPool<ProductionGoodButton, Producable>(DummyProductionButton, ProductionGoodsContentPanel, 5);
		goodPool.PreFill(6);
		goodPool.ItemModifiers += DisplayProductionGoodData;
		
		BoostProductionButton.OnConfirmedClick += 
			() => 
				{
					// Boosts whichever building is focused at the time of the click.
					FocusedBuilding.BoostCurrentProduction();
				};

        // MayorSlot.Show reads FocusedBuilding through this registration, so it has to happen
        // before the first Open.
        MayorSlot.RegisterWindowBuildingProduction ( this );
    }
	
	public void Open(BuildingController controller)
	{
		Show();
		Messenger.Broadcast("buildingOpened_" + controller.BalancingData.category);

		// Must be set before UpdateDisplay, which reads FocusedBuilding throughout.
		FocusedBuilding = controller;
        MayorSlot.SetFocusedBuilding(FocusedBuilding);

        UpdateDisplay(controller.BalancingData);
		int count = FillContents(controller);
		// With four or more goods the list resets and auto-scrolls, while with three or fewer it
		// only resets.
		if (count > 3)
        {
			autoScroll.ResetScroll(false);
			autoScroll.StartAutoScroll();
		}
		else autoScroll.ResetScroll(true);
		
		// Each Open starts a new timer coroutine, and it ends once IsShown turns false.
		StartCoroutine(UpdateTimer());

        // Only buildings in the production_buildings category get the mayor slot.
        if ( controller.BalancingData.category == GlobalNames.Buildings.Category.production_buildings.ToString () )
        {
            MayorSlot.Show();
        }
        else
        {
            MayorSlot.Hide();
        }
	}
	
	private void UpdateDisplay(BalancingBuilding buildingData)
	{
		BuildingNameText.text = GameMaster.Instance.LocaManager.GetLocalisedString(buildingData);
		BuildingLevelText.text = string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("#gui.building_level"), FocusedBuilding.Level.ToString());
		
		// If the level is missing, nothing below runs, so the slots, boost button and upgrade
		// button keep their old content.
		if (!buildingData.levels.ContainsKey(FocusedBuilding.Level))
		{
			Debug.LogError("Building Data doesn't contain key for level " + FocusedBuilding.Level);
			return;
		}
		
		BalancingBuildingLevel curLevel = buildingData.levels[FocusedBuilding.Level];
		int? neededSlots = curLevel.slots;
		// Slot 0 is never locked here. A null slots value locks all the others, and with slots = 3
		// and five slots, slots 1 and 2 unlock while 3 and 4 lock.
		if (neededSlots == null)
		{
			// Lock all slots except the first
			for (int i = 1; i < ProductionSlots.Length; i++)
				ProductionSlots[i].IsLocked = true;
		}
		else 
		{
			// lock unneeded ones
			int i = 1;
			while (neededSlots != null && i < neededSlots)
				ProductionSlots[i++].IsLocked = false;
			
			for (; i < ProductionSlots.Length; i++)
				ProductionSlots[i].IsLocked = true;
		}
		
		int l = 0;
		// Fills the slots in queue order, ignores processes beyond the number of slots, and clears
		// the slots left over.
		foreach (ProductionProcess process in FocusedBuilding.ProductionQueue)
		{
			if (l >= ProductionSlots.Length) break;
			ProductionSlots[l].ClearSlot();
			ProductionSlots[l].OccupySlot(process.Good);
			l++;
		}
		for (; l < ProductionSlots.Length; l++)
			ProductionSlots[l].ClearSlot();
		
		ProductionProcess curProc = FocusedBuilding.GetCurrentProduction();
		bool hasProduction = curProc != null;
		BoostProductionButton.gameObject.SetActive(hasProduction);
		if (hasProduction)
		{
			UpdateBoostButton(curProc.BoostCost);
			
			// These handlers are removed again in HideForProduction or Hide.
			curProc.ProcessFinished += HideForProduction;
			curProc.BoostCostChanged += UpdateBoostButton;
		}
		
		this.UpgradeButton.Setup(FocusedBuilding, this);
	}
	
	public void HideForProductionOfProcess(ProductionProcess proc)
	{
		proc.ProcessFinished += HideForProduction;
	}
	
	private int FillContents(BuildingController controller)
	{
		// Candidate goods come from the level-0 produce action's PROD requirements, and a good is
		// kept only when the inventory meets its HAVE requirements.
		List<BalancingRequirement> possibleGoodReqs = controller.BalancingData.levels[0].actions["produce"].req["PROD"];
		List<BalancingRequirement> possessedGoodReqs = new List<BalancingRequirement>();
		foreach (BalancingRequirement requirement in possibleGoodReqs)
		{
			if (GameMaster.Instance.Balancing.all_events_and_goods.ContainsKey(requirement.reference) &&
				GameMaster.Instance.Inventory.CheckHaveRequirements(GameMaster.Instance.Balancing.all_events_and_goods[requirement.reference].actions["HAVE"]))
				possessedGoodReqs.Add(requirement);
		}
		List<Producable> possessedGoods = new List<Producable>(possessedGoodReqs.Count);
		foreach (BalancingRequirement requirement in possessedGoodReqs)
		{
			if (GameMaster.Instance.Balancing.all_events_and_goods.ContainsKey(requirement.reference))
				possessedGoods.Add(GameMaster.Instance.Balancing.all_events_and_goods[requirement.reference]);
			else Debug.LogWarning("Balancing all_events_and_goods does not contain the key " + requirement.reference);
		}
		
		// Sort
		possessedGoods.Sort((x,y) => 
		{
			if(x.level < y.level) {
				return -1;
			}
			else if(x.level > y.level) {
				return 1;
			}
			return 0;
		});
		
		// Display Items
		goodPool.FillPool(possessedGoods);
		
		if (OnItemsFilled != null)
			OnItemsFilled();

		return possessedGoods.Count;
	}
	
	private void ReCheckGoodButtons()
	{
		foreach (ProductionGoodButton goodButton in goodPool.Items)
		{
			if (goodButton.gameObject.activeSelf)
				CheckGoodEnabled(goodButton, goodButton.GoodData);
		}
	}
	
	public ProductionGoodButton GetButtonForProduct(string assetID)
	{
		foreach (ProductionGoodButton goodButton in goodPool.Items)
		{
			if (goodButton.GoodData != null && string.Equals(assetID, goodButton.GoodData.asset_id))
			{
				return goodButton;
			}
		}
		
		Debug.LogWarning("No Button for " + assetID + " found");
		return null;
	}
	
	private void DisplayProductionGoodData(ProductionGoodButton button, Producable good)
	{
		button.GoodData = good;
		CheckGoodEnabled(button, good);
	}
	
	private void CheckGoodEnabled(ProductionGoodButton button, Producable good)
	{
		// A good with a GIVE cost the inventory cannot pay is only dimmed, and interactable is set
		// only in the branch for goods without GIVE.
		if (good.actions.ContainsKey("GIVE"))
		{
			List<BalancingRequirement> requirements = good.actions["GIVE"];
			
			bool hasRequiredGoods = GameMaster.Instance.Inventory.CheckGiveRequirements(requirements);
			if (!hasRequiredGoods)
				ChangeButtonBrightness(button, ProductMissingRequirementBrightness);
			else
				ChangeButtonBrightness(button, 1f);
		}
		else 
		{
			button.interactable = true;
			ChangeButtonBrightness(button, 1f);
		}
	}
	
	private void ChangeButtonBrightness(ProductionGoodButton button, float brightness)
	{
		// Builds a grey with full alpha, for example 0.4 gives (0.4, 0.4, 0.4, 1).
		Color col = new Color(brightness, brightness, brightness);
		button.GoodImage.color = col;
	}
	
	public bool TryStartProductionLocally(Producable good, out ProductionSlot occupiedSlot, bool displayGood = true)
	{
		// Without a free unlocked slot it returns false before the building is touched.
		occupiedSlot = FindFreeSlot();
		if (occupiedSlot == null) return false;
		
		ProductionProcess process;
		bool success = FocusedBuilding.TryStartProductionLocally(good, out process);
		if (success)
		{
			// The server is asked only after the local start succeeded, and the buttons are
			// rechecked so their brightness matches the inventory after the start.
			TryStartProductionOnServer(good.asset_id);
			ReCheckGoodButtons();
			
			if (displayGood)
				occupiedSlot.OccupySlot(good);
			else 
				occupiedSlot.OccupySlot();
			
			ProductionProcess curProc = FocusedBuilding.GetCurrentProduction();
			if (curProc != null)
			{
				BoostProductionButton.gameObject.SetActive(true);
				UpdateBoostButton(curProc.BoostCost);
				
				// Removing first and then adding leaves one subscription even if this process was
				// already hooked by UpdateDisplay.
				curProc.ProcessFinished -= HideForProduction;
				curProc.ProcessFinished += HideForProduction;
				
				curProc.BoostCostChanged -= UpdateBoostButton;
				curProc.BoostCostChanged += UpdateBoostButton;
			}
			
			Messenger.Broadcast("production_started");
		}
		return success;
	}
	
	private void TryStartProductionOnServer(string assetID)
	{
		WWWForm form = new WWWForm();
		form.AddField("building_id", FocusedBuilding.ServerData.id);
		form.AddField("asset_id", assetID);
		form.AddField("slot_id", 1);
		
		ServerRequest request = new ServerRequest("gamestate/buildings/produce");
		request.form = form;
		
		// Captured so that a failure resyncs the building that started production even if the
		// focus has moved on.
		BuildingController prodBuilding = FocusedBuilding;
		
		request.negativeAction += (ServerResponse response) => 
			{ 
				// Production could not be started, sync building data
				Debug.LogError("Resync Inventory because of failed start of process "+assetID+" on server");
				GameMaster.Instance.Inventory.ResyncWithServer();
				prodBuilding.ResyncWithServer(true);
			};
		request.Send();
	}
	
	public bool TryStartProduction(Producable good, bool displayGood = true)
	{
		ProductionSlot slot;
		return TryStartProductionLocally(good, out slot, displayGood);
	}
	
	public ProductionSlot FindFreeSlot()
	{
		for (int l = 0; l < ProductionSlots.Length; l++)
		{
			// Occupied slot, check next one
			if (ProductionSlots[l].IsOccupied) continue;
			// Returns the first slot in array order that is neither occupied nor locked.
			if (ProductionSlots[l].IsLocked) continue;
			
			// Free slot, use it
			return ProductionSlots[l];
		}
		
		// No slot free
		return null;
	}

	private IEnumerator UpdateTimer()
	{
		while (IsShown)
		{
			ProductionProcess curProcess = FocusedBuilding.GetCurrentProduction();
			if (curProcess == null)
				TimerText.gameObject.SetActive(false);
			else
			{
				TimerText.gameObject.SetActive(true);
				TimerText.text = TimeHelper.GetFormattedTimeString(curProcess.GetTimeLeft());
			}
			
			// Refreshes the timer text once per frame while the window is shown.
			yield return new WaitForEndOfFrame();
		}
	}

	private void HideForProduction(ProcessFinishedEvent e)
	{
		// Unhooks both handlers from the finished process, then closes the frame only if it is
		// still shown for that process's building.
		e.FinishedProcess.ProcessFinished -= HideForProduction;
		e.FinishedProcess.BoostCostChanged -= UpdateBoostButton;
		
		if (IsShown && FocusedBuilding == e.FinishedProcess.GetBuildingController())
		{
			GUIController.Instance.HideCurrentFrame();
		}
	}
	
	private void UpdateBoostButton(int boostCost)
	{
		BoostProductionButton.ButtonText.text = boostCost.ToString("N0");
	}

    public override void Hide ()
    {
        base.Hide ();

        // Hiding the window also hides the mayor slot and unhooks the current process's events.
        MayorSlot.Hide ();

        BoostProductionButton.ResetState ();
        ProductionProcess curProcess = FocusedBuilding.GetCurrentProduction();
        if ( curProcess != null )
        {
            curProcess.ProcessFinished -= HideForProduction;
            curProcess.BoostCostChanged -= UpdateBoostButton;
        }
        autoScroll.StopAutoScroll();
        GUIController.Instance.frames.goodDescription.Hide();
        Messenger.Broadcast("buildingClosed");
    }
}
