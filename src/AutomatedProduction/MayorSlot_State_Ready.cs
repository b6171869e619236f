/*
 * Idle state of an unlocked mayor slot: it hides the production controls, clears the slot, and
 * counts down until the unlock runs out. A dropped good moves it to Producing, and the end of the
 * countdown moves it to Locked.
 */
using System;
using UnityEngine;

namespace AutomatedProduction{
public class MayorSlot_State_Ready : MayorSlotState {
    public MayorSlot_State_Ready(MayorSlot mayorSlot) : base(mayorSlot) { }

    public override void Enter() {
        mayorSlot.BoostProductionButton.gameObject.SetActive(false);
        mayorSlot.ProductionTimerText.gameObject.SetActive(false);
        mayorSlot.UnlockTimerText.gameObject.SetActive(true);
        mayorSlot.HardCurrencyPanel.gameObject.SetActive(false);

        mayorSlot.productionSlot.ClearSlot();

        base.Enter();
    }

    public override void Show() {
        mayorSlot.LockingAnimator.SetBool("UNLOCK", true);   // Shows the drop areas
    }

    public override void Exit() { }

    public override MayorSlotState Update() {
        // Needs serverUnlocksData to be set; once the remaining time is zero or less, Locked is
        // returned on this same call.
        TimeSpan timeUntilUnlock = mayorSlot.serverUnlocksData.automated_production - DateTime.UtcNow;
        if (timeUntilUnlock.TotalSeconds > 0) {
            mayorSlot.UnlockTimerText.text = TimeHelper.GetFormattedTimeString(timeUntilUnlock);
        } else {
            nextState = new MayorSlot_State_Locked(mayorSlot);
        }
        return base.Update();
    }

    public override void HandleGoodDropped(Producable goodData) {
        // The new state only stores the good; production starts when its Enter runs.
        var producingState = new MayorSlot_State_Producing(mayorSlot);
        producingState.SetProducableData(goodData);
        nextState = producingState;
        base.HandleGoodDropped(goodData);
    }
}
}
