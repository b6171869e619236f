/*
 * Locked state of the mayor slot. Enter hides the timers and the boost button, shows the unlock
 * cost in hard currency, clears the slot and hooks the slot button to a payment dialog, and Exit
 * unhooks it. Both the button and a dropped good open that dialog. When the player confirms, an
 * unlock request goes to the server, and its reply sets nextState, which the base Update hands
 * back to MayorSlot. The slot then switches to Producing when a good had been dropped, and to
 * Ready otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using CyviVel;

namespace AutomatedProduction
{
	public class MayorSlot_State_Locked : MayorSlotState
	{
		private Producable draggedProducable;
		
		private BuildingController buildingController;

		public MayorSlot_State_Locked (MayorSlot mayorSlot) : base(mayorSlot)
		{
		}

		public override void Enter ()
		{
			mayorSlot.BoostProductionButton.gameObject.SetActive(false);
			mayorSlot.ProductionTimerText.gameObject.SetActive(false);
			mayorSlot.UnlockTimerText.gameObject.SetActive(false);
			// Paired with RemoveListener in Exit, so each time this state is entered exactly one
			// handler is on the button.
			mayorSlot.MayorSlotButton.onClick.AddListener(OpenPaymentConfirmationDialoge);

			// show unlock cost
			mayorSlot.HardCurrencyPanel.gameObject.SetActive(true);
			// N0 formats with group separators and no decimals, so a cost of 1500 shows as "1,500"
			// under an English culture.
			mayorSlot.HardCurrencyText.text = mayorSlot.CostOfUnlock.ToString("N0");

			// clear the slot
			mayorSlot.productionSlot.ClearSlot();

			draggedProducable = null;

			base.Enter();
		}

		public override void Show ()
		{
			// Clears a leftover UNLOCK flag so the lock animation does not stay in its unlocked
			// pose when the window opens again.
			if(mayorSlot.LockingAnimator.GetBool("UNLOCK"))
			{
				mayorSlot.LockingAnimator.SetBool("UNLOCK", false);
			}

			mayorSlot.HardCurrencyText.text = mayorSlot.CostOfUnlock.ToString("N0");

			// This building is the one the production window reopens on after a confirmed payment.
			buildingController = mayorSlot.GetFocusedBuilding();
		}

		public override void Exit ()
		{
			mayorSlot.MayorSlotButton.onClick.RemoveListener(OpenPaymentConfirmationDialoge);
		}

		public override MayorSlotState Update ()
		{
			return base.Update();
		}

		public override void HandleGoodDropped ( Producable goodData )
		{
			// Stored before the dialog opens so that the confirm callback can pass the good on and
			// production starts right after the unlock.
			draggedProducable = goodData;

			OpenPaymentConfirmationDialoge();

			base.HandleGoodDropped( goodData );
		}

        private void OpenPaymentConfirmationDialoge()
        {
            InventoryPayment paymentToUnlock = new InventoryPayment();
            paymentToUnlock.giveRequirements = new List<BalancingRequirement>()
            {
                new BalancingRequirement()
                {
                    // Pays CostOfUnlock as it was when the dialog opened, which MayorSlot.Show
                    // sets to 0 while the unlock date is still the 1970 value.
                    amount = mayorSlot.CostOfUnlock, 
                    reference = "hard"
                }
            };
            paymentToUnlock.headerText = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "dialoge_payment_mayor_slot_unlock");
            paymentToUnlock.showConfirmationDialoge = true;
            paymentToUnlock.positiveAction += () =>
            {
                SetMayorUnlockOnServer ( draggedProducable );
                draggedProducable = null;

                // Reopening the window on the same building refreshes its display after the
                // purchase.
                mayorSlot.guiFrameWindowBuildingProduction.Open ( buildingController );
                // Reports the amount actually charged, read back from the requirement, to the
                // hard-currency spent listeners.
                Messenger.Broadcast<int, AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT, string>("hardCurrencySpent", paymentToUnlock.giveRequirements[0].amount, AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.UnlockAutomatedProductionSlot, string.Empty);
            };
            paymentToUnlock.negativeAction += () =>
            {
                // Cancelling drops the remembered good, so a later button click unlocks without
                // starting production.
                draggedProducable = null;
            };
            paymentToUnlock.Execute();
        }

		private void SetMayorUnlockOnServer(Producable immediateStartProducable)
		{
			ServerRequest<Dictionary<string, System.DateTime>> modServerRequest = new ServerRequest<Dictionary<string, System.DateTime>>("store/unlock_automated_production");
			
			modServerRequest.fakePost = true;
			modServerRequest.subkey = "unlocks";
			modServerRequest.positiveAction = unlocks => 
			{
				// The reply must contain the key automated_production, and its timestamp replaces
				// the stored unlock date.
				mayorSlot.serverUnlocksData.automated_production = unlocks["automated_production"];
                Debug.Log("Received Mayor Slot Unlock Time: " + mayorSlot.serverUnlocksData.automated_production.ToString());
                // Uses the good captured as a parameter, because the confirm callback clears
                // draggedProducable right after sending the request.
                if (immediateStartProducable != null)
                {
                    MayorSlot_State_Producing producing_state = new MayorSlot_State_Producing(mayorSlot);
                    producing_state.SetProducableData(immediateStartProducable);
                    // nextState is what the base Update returns, so the switch to producing or
                    // ready happens on the slot's next Update.
                    nextState = producing_state;
                }
                else {
                    nextState = new MayorSlot_State_Ready ( mayorSlot );
                }

			};
			modServerRequest.Send();
		}
	}
}
