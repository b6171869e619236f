using System;
using System.Text;
using UnityEngine;

namespace AutomatedProduction {
/// <summary>
/// State for a slot with a production running or finished but not yet collected; it leaves only
/// through nextState, set by the OnProcessActuallyCollected handlers once the server confirms a
/// collect.
/// </summary>
public class MayorSlot_State_Producing : MayorSlotState {
    ProductionProcess productionProcess;
    Producable producable;

    Action OnProcessActuallyCollected;

    public MayorSlot_State_Producing(MayorSlot mayorSlot) : base(mayorSlot) { }
    
    public override void Enter() {
        // Removing before adding keeps a re-entered state from holding the handler twice, which
        // would boost twice per click.
        mayorSlot.BoostProductionButton.OnConfirmedClick -= BoostProduction;
        mayorSlot.BoostProductionButton.OnConfirmedClick += BoostProduction;
        mayorSlot.BoostProductionButton.ResetState();

        // A dropped good's boost shows once the server has started it, as the boost collects it by its id.
        mayorSlot.BoostProductionButton.gameObject.SetActive(producable == null);
        mayorSlot.ProductionTimerText.gameObject.SetActive(true);
        mayorSlot.UnlockTimerText.gameObject.SetActive(true);
        mayorSlot.HardCurrencyPanel.gameObject.SetActive(false);

        // A dropped good takes precedence; a process handed in from outside is used only when no
        // good was set.
        if (producable != null) {
            StartProductionWithProducable();
        } else if (productionProcess != null) {
            StartProductionWithProcess();
        } else {
            Debug.LogError("producable AND productionProcss were null, but mayor slot state was changed to producing!");
        }

        base.Enter();
    }

    public override void Show() {
        mayorSlot.LockingAnimator.SetBool("UNLOCK", true);

        if (productionProcess != null) {
            // A process that ran out while the slot was hidden is highlighted as collectable as
            // soon as it is shown.
            if (productionProcess.GetTimeLeft().TotalSeconds <= 0) {
                mayorSlot.HighlightAnimator.SetBool("HIGHLIGHT", true);
            }
        }
    }

    public override void Exit() {
        mayorSlot.BoostProductionButton.OnConfirmedClick -= BoostProduction;
        mayorSlot.MayorSlotButton.onClick.RemoveListener(CollectOnClick);
        mayorSlot.HighlightAnimator.SetBool("HIGHLIGHT", false);

        // A process still set here means the state is left before its collect was confirmed, so
        // the tap handler is detached to keep the building from collecting for a state that is
        // gone.
        if (productionProcess != null) {
            Debug.LogError($"Exit of MayorSlot_State_Producing with productionProcess != null (\"{productionProcess.Good.asset_id}\")");
            BuildingController prodBuilding = productionProcess.GetBuildingController();
            if (prodBuilding != null) {
                prodBuilding.OnBuildingTapped -= CollectCurrentProcessOnTap;
            }
        }
    }

    public override MayorSlotState Update() {
        // Update the timer with the current started production
        if (productionProcess != null) {
            TimeSpan timeLeft = productionProcess.GetTimeLeft();
            // Past zero, or once the process stops producing, the timer shows "..." and boosting
            // is hidden, as nothing is left to speed up.
            if (timeLeft.TotalSeconds > 0 && productionProcess.IsProducing){
                mayorSlot.ProductionTimerText.text = TimeHelper.GetFormattedTimeString(timeLeft);
            } else {
                mayorSlot.ProductionTimerText.text = "...";
                mayorSlot.BoostProductionButton.gameObject.SetActive(false);
            }
        }

        TimeSpan timeUntilUnlock = TimeSpan.Zero;
        // Without unlock data the time left stays zero and the unlock label shows "...".
        if (mayorSlot.serverUnlocksData != null) {
            timeUntilUnlock = mayorSlot.serverUnlocksData.automated_production - DateTime.UtcNow;
        }
        if (timeUntilUnlock.TotalSeconds > 0) {
            mayorSlot.UnlockTimerText.text = TimeHelper.GetFormattedTimeString(timeUntilUnlock);
        } else {
            mayorSlot.UnlockTimerText.text = "...";
        }

        return base.Update();
    }

    /// <summary>
    /// Pays BoostCost in "hard" currency without a confirmation dialog; the boost and the analytics
    /// event happen only in the payment's success callback.
    /// </summary>
    void BoostProduction() {
        InventoryPayment payment = null; payment = new InventoryPayment {
            giveRequirements = new System.Collections.Generic.List<BalancingRequirement>() {
                new BalancingRequirement() {
                    amount = productionProcess.BoostCost,
                    reference = "hard"
                }
            },
            showConfirmationDialoge = false,
            headerText = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "dialoge_payment_boost_production_header"),
            positiveAction = () => {
                Singleton<GUIController>.Instance.HideCurrentFrame();
                productionProcess.Boost();
                // Reads the amount back from the payment so analytics reports exactly what was
                // charged.
                Messenger.Broadcast<int, CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT, string>("hardCurrencySpent", payment.giveRequirements[0].amount, CyviVel.AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.BoostAutomatedProduction, productionProcess.Good.asset_id);
            }
        };
        payment.Execute();
    }

    /// <summary>
    /// Used for a process that already exists, such as one restored from server data; it is flagged
    /// automated and its building production window is hidden.
    /// </summary>
    public void SetProductionProcess(ProductionProcess productionProcess) {
        this.productionProcess = productionProcess;
        productionProcess.SetIsAutomatedProcess(true);
        productionProcess.ProcessFinished -= OnProductionFinish;
        productionProcess.ProcessFinished += OnProductionFinish;
        mayorSlot.guiFrameWindowBuildingProduction.HideForProductionOfProcess(productionProcess);
    }

    public void SetProducableData(Producable goodData) {
        producable = goodData;
    }

    private void StartProductionWithProcess() {
        // Set all "normal" stuff so everything functions as a normal started production
        productionProcess.ProcessFinished -= OnProductionFinish;
        productionProcess.ProcessFinished += OnProductionFinish;
        mayorSlot.guiFrameWindowBuildingProduction.HideForProductionOfProcess(productionProcess);

        UpdateBoostButton(productionProcess.BoostCost);
        // BoostCostChanged is added without removing first, so every start of the same process
        // adds one more subscriber.
        productionProcess.BoostCostChanged += UpdateBoostButton;
        productionProcess.Start();

        BuildingController productionBuilding = productionProcess.GetBuildingController();
        if (productionBuilding != null) {
            // Actually start the production with all vital functions
            productionBuilding.RegisterMayorSlotProcess(productionProcess);
            productionProcess.Update();
        } else {
            // The building is not loaded yet, so registration waits for "loadingFinished"; it is
            // skipped when another player's town is shown, since the building then is not ours.
            // Each load of our town builds the building anew, so it registers again until the
            // process is collected; then it is removed.
            Action registerOnLoad = null;
            registerOnLoad = () => {
                if (productionProcess == null) {
                    Messenger.RemoveListener("loadingFinished", registerOnLoad);
                } else if (this != null && GameMaster.Instance.ServerController.IsAtOwnPlayer){
                    if (productionProcess.GetBuildingController() != null) {
                        productionProcess.GetBuildingController().RegisterMayorSlotProcess(productionProcess);
                        productionProcess.Update();
                    }
                }
            };
            Messenger.AddListener("loadingFinished", registerOnLoad);
        }

        mayorSlot.productionSlot.UpdateDisplay(productionProcess.Good);
        Messenger.Broadcast("production_started");
    }

    /// <summary>
    /// Starts locally with the recursive cost as a provisional duration, then sends the start to
    /// the server, which sets the real end time once it answers.
    /// </summary>
    private void StartProductionWithProducable() {
        StringBuilder recursionOutput = new StringBuilder();
        int recursiveCost = producable.GetRecursiveCost(recursionOutput);
        Debug.Log($"Starting production of \"{producable.asset_id}\" with recursive costs: {recursiveCost}. Recursion Output: {recursionOutput.ToString()}");
        mayorSlot.productionSlot.UpdateDisplay(producable);
        // The recursive cost is shown as a time, so it is read as seconds of production.
        mayorSlot.ProductionTimerText.text = TimeHelper.GetFormattedTimeString(recursiveCost);

        productionProcess = new ProductionProcess(producable, mayorSlot.GetFocusedBuilding().ServerData.id);
        productionProcess.SetIsAutomatedProcess(true);
        productionProcess.ProcessFinished -= OnProductionFinish;
        mayorSlot.guiFrameWindowBuildingProduction.HideForProductionOfProcess(productionProcess);
        productionProcess.ProcessFinished += OnProductionFinish;
        StartProductionWithProcess();

        // Start the production on server and set time needed accordingly
        TryStartProductionOnServer(producable.asset_id);
    }

    private void TryStartProductionOnServer(string assetID) {
        WWWForm startForm = new WWWForm();
        startForm.AddField("building_id", mayorSlot.GetFocusedBuilding().ServerData.id);
        startForm.AddField("asset_id", assetID);
        // Only slot 1 is ever sent.
        startForm.AddField("slot_id", 1);
        var startAutomatedProcessRequest = new ServerRequest<MayorSlotServerData>("gamestate/buildings/auto_produce") {
            form = startForm,
            subkey = "automated_production_process",
        };
        BuildingController prodBuilding = mayorSlot.GetFocusedBuilding();
        startAutomatedProcessRequest.positiveAction += (mayorSlotServerData) => {
            mayorSlot.mayorSlotServerData = mayorSlotServerData;
            mayorSlot.processServerData = mayorSlotServerData.ToProcessServerData();
            mayorSlot.BoostProductionButton.gameObject.SetActive(true);

            DateTime nowUTC = DateTime.UtcNow;
            // Converts the server end time to a local duration. Example: ending_at 100 s after now
            // with a clock offset of -2 s gives 98 + 1 = 99 s; the extra second is added before
            // the cast cuts off fractions.
            productionProcess.SetTimeNeeded((int)((mayorSlotServerData.ending_at - nowUTC + TimeHelper.serverClientTimeDiff).TotalSeconds + 1));
        };
        // On a failed start, inventory and building are resynced so whatever was spent locally
        // matches the server again.
        startAutomatedProcessRequest.negativeAction += (response) => {
            Debug.LogError($"Resync Inventory because of failed start of automated process {assetID} on server");
            GameMaster.Instance.Inventory.ResyncWithServer();
            prodBuilding.ResyncWithServer(reinitializeBuilding: true);
        };
        startAutomatedProcessRequest.Send();
    }

    private void UpdateBoostButton(int boostCost) {
        mayorSlot.BoostProductionButton.ButtonText.text = boostCost.ToString("N0");
    }

    /// <summary>
    /// Runs when the process ends, boosted or not; it arms both collect paths, the slot button and
    /// a tap on the building.
    /// </summary>
    void OnProductionFinish(ProcessFinishedEvent e) {
        mayorSlot.MayorSlotButton.onClick.AddListener(CollectOnClick);
        mayorSlot.HighlightAnimator.SetBool("HIGHLIGHT", true);

        Debug.Log($"Automated Process \"{productionProcess.Good.asset_id}\" finished!");

        BuildingController prodBuilding = productionProcess.GetBuildingController();
        if (prodBuilding != null) {
            // The building might be already loaded
            prodBuilding.InjectProductionReward(e);
            prodBuilding.OnBuildingTapped += CollectCurrentProcessOnTap;
        } else if (GameMaster.Instance.ServerController.IsAtOwnPlayer) {
            // Or in may not be loaded yet... then each load of our town injects it into the building
            // built anew, until the process is collected; then the listener is removed.
            Action injectOnLoad = null;
            injectOnLoad = () => {
                if (productionProcess == null) {
                    Messenger.RemoveListener("loadingFinished", injectOnLoad);
                } else if (GameMaster.Instance.ServerController.IsAtOwnPlayer) {
                    productionProcess.GetBuildingController().InjectProductionReward(e);
                    productionProcess.GetBuildingController().OnBuildingTapped += CollectCurrentProcessOnTap;
                }
            };
            Messenger.AddListener("loadingFinished", injectOnLoad);
        }

        if (e.WasBoosted) {
            Messenger.Broadcast("boosted");
            // Collect will call the OnProcessActuallyCollected delegate, it will set the state to MayorSlot_State_Ready so we don't have to do it always from here
            CollectCurrentProcess(e.WasBoosted);
            if (prodBuilding != null) {
                prodBuilding.CollectAllGoods(true, true);
            }
        } else {
            // When not boosted we stay in this state until the player collects, because for the boosting we always use CollectAllGoods when the timer is done
            Messenger.Broadcast("production_finished");
        }


        // Added after the collect above, yet it still fires, because the server answers later; it
        // picks Ready while the unlock lasts, otherwise Locked.
        OnProcessActuallyCollected += () => {
            if (mayorSlot.serverUnlocksData.automated_production > DateTime.UtcNow) {
                nextState = new MayorSlot_State_Ready(mayorSlot);
            } else {
                nextState = new MayorSlot_State_Locked(mayorSlot);
            }
        };
    }

    /// <summary>
    /// Returns true only when there was room and the collect request was sent; a false return
    /// leaves the process in place.
    /// </summary>
    bool CollectCurrentProcess(bool wasBoosted = false) {
        if (productionProcess == null) {
            Debug.LogError("Attempt to collect not existing production Process");
            return false;
        }

        if (!GameMaster.Instance.Inventory.HasEnoughSpace(1)) {
            // Even without room, a boosted process is collected on the server, and the
            // storage-full dialog is still shown.
            if (wasBoosted) {
                // special case: When a player boosted the process and we can't add the additional amount from the boosting we fill the storage anyway
                CollectCurrentProcessOnServer(wasBoosted);
            }
            InvokeStorageFullDialogDelayed();
            return false;
        }

        CollectCurrentProcessOnServer(wasBoosted);
        return true;
    }

    private void CollectCurrentProcessOnServer(bool wasBoosted) {
        WWWForm collectMayorSlotForm = new WWWForm();
        collectMayorSlotForm.AddField("id", mayorSlot.mayorSlotServerData.id);

        // Boosted and normal collects use different server endpoints.
        var collectMayorProdRequest = new ServerRequest(wasBoosted ? "gamestate/buildings/auto_boost" : "gamestate/buildings/auto_collect") {
            form = collectMayorSlotForm,
        };
        collectMayorProdRequest.positiveAction += () => {
            Debug.Log($"Sucessfully collected automated Process \"{productionProcess.Good.asset_id}\" on server");

            BuildingController prodBuilding = productionProcess.GetBuildingController();
            if (prodBuilding != null) {
                prodBuilding.OnBuildingTapped -= CollectCurrentProcessOnTap;
            }
            // Clearing the process before invoking the handlers makes Exit see that the collect is
            // done.
            productionProcess = null;
            OnProcessActuallyCollected?.Invoke();
        };
        // On failure, the goods are handed to the player through the building, a boost's cost is
        // refunded in "hard" currency, the first EARN reward is taken back, and the slot is
        // reloaded from the server.
        collectMayorProdRequest.negativeAction += (response) => {
            Debug.Log($"Could not collect automated Process(id: {mayorSlot.mayorSlotServerData.id}, asset_id: {mayorSlot.mayorSlotServerData.asset_id}) on server!");
            productionProcess.GetBuildingController().CollectMayorSlotCollectable(); // returns the process Goods to the player because we could not receive it properly
            mayorSlot.GetCurrentAutomatedProcessFromServer();
            if (wasBoosted) {
                GameMaster.Instance.Inventory.Add(new BalancingRequirement() { amount = productionProcess.BoostCost, reference = "hard" });
            }
            GameMaster.Instance.Inventory.Add(new BalancingRequirement() { amount = -productionProcess.Good.actions["EARN"][0].amount, reference = productionProcess.Good.actions["EARN"][0].reference }); // Remove the Rospos we just gave the player
        };
        collectMayorProdRequest.Send();
    }

    void CollectOnClick() {
        if (productionProcess == null) {
            Debug.LogError("Attempt to collect production process which was null");
            return;
        }
        if (!GameMaster.Instance.Inventory.HasEnoughSpace(1)) {
            InvokeStorageFullDialogDelayed();
            return;
        }
        // The listener is removed before collecting so a second click during the request sends no
        // second collect.
        mayorSlot.MayorSlotButton.onClick.RemoveListener(CollectOnClick);
        mayorSlot.HighlightAnimator.SetBool("HIGHLIGHT", false);
        if (CollectCurrentProcess()) {
            productionProcess.GetBuildingController().CollectMayorSlotCollectable();
        }
    }

    void CollectCurrentProcessOnTap() {
        // CAUTION: GetBuildingController should never return null because this method should ONLY be called in methods with events that only get thrown form BuildingController classes
        if (productionProcess == null) {
            Debug.LogError("Production Process of Mayor Slot was null!");
            return;
        }
        if (productionProcess.GetBuildingController() == null) {
            Debug.LogError($"Building Controller({productionProcess.GetBuildingID()}) of mayor slot production ({productionProcess.Good.asset_id})");
            return;
        }
        // Nothing is detached here without room, so the tap stays armed and the process stays in
        // place for a later try.
        if (!GameMaster.Instance.Inventory.HasEnoughSpace(1)) {
            // Do nothing, because we would loose our production info for nothing
            return;
        }

        mayorSlot.MayorSlotButton.onClick.RemoveListener(CollectOnClick);
        productionProcess.GetBuildingController().OnBuildingTapped -= CollectCurrentProcessOnTap;
        if (CollectCurrentProcess()) {
            productionProcess.GetBuildingController().CollectMayorSlotCollectable();
        }
    }

    public bool CollectProcessOnServer() {
        return CollectCurrentProcess();
    }

    /// <summary>
    /// With a finished but uncollected process, that one is collected first; once it is done the
    /// slot moves to producing the dropped good.
    /// </summary>
    public override void HandleGoodDropped(Producable goodData) {  // we need the data in case the production timed out and the player did not collect before he picked another producable
        if (mayorSlot.IsOpen && productionProcess != null && !productionProcess.IsProducing) {
            CollectOnClick();
            // A still-set process together with a full inventory means the collect did not happen,
            // so the drop is ignored.
            if (productionProcess != null && !GameMaster.Instance.Inventory.HasEnoughSpace(1)) { // if production == null collect was successful
                return;
            }

            OnProcessActuallyCollected += () => {
                if (mayorSlot.serverUnlocksData.automated_production > DateTime.UtcNow) {
                    var producingState = new MayorSlot_State_Producing(mayorSlot);
                    producingState.SetProducableData(goodData);
                    nextState = producingState;
                } else {
                    nextState = new MayorSlot_State_Locked(mayorSlot);
                }
            };
        }
    }

    public BuildingController GetProcessBuildingController() {
        if (productionProcess == null) return null;
        return productionProcess.GetBuildingController();
    }

    public ProductionProcess GetProductionProcess() {
        return productionProcess;
    }

    /// <summary>
    /// Started on the building controller, so it throws if there is no process or no building.
    /// </summary>
    public void InvokeStorageFullDialogDelayed() {
        GetProcessBuildingController().StartCoroutine(ShowStorageFullDialog());
    }

    System.Collections.IEnumerator ShowStorageFullDialog() {
        // The short wait shows the dialog on a later frame, not inside the click or tap that
        // caused it.
        yield return new WaitForSeconds(0.01f);
        GameMaster.Instance.Inventory.ShowStorageFullDialog();
    }
}
}
