using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CyviVel;
using System.Collections.Generic;

namespace Lottery
{
    class LotteryWelcomePanel : WindowTab
    {
        public AdditionalConfirmButton StartButton;
		[SerializeField]
		public UnityAction OnStartConfirmedClicked;

		bool alreadyPayed = false;

        public override void Show()
        {
            base.Show();
            alreadyPayed = false;
			StartButton.ButtonText.text = ServerResponse.LotteryCosts.ToString("N0");

			// Subscribed on every Show, so repeated opens add further handlers to the same button.
			StartButton.OnConfirmedClick += PayToPlay;
			StartButton.gameObject.SetActive(true);
		}

		void PayToPlay()
		{
			InventoryPayment payment = new InventoryPayment { giveRequirements = new List<BalancingRequirement> { new BalancingRequirement { amount = ServerResponse.LotteryCosts, reference = "hard" } }, showConfirmationDialoge = false };
			payment.positiveAction = () => { if (OnStartConfirmedClicked != null) { OnStartConfirmedClicked() ; Messenger.Broadcast("hardCurrencySpent", payment.giveRequirements[0].amount, AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.LotteryPlay, string.Empty); } };
			// Guards against paying twice per showing; reset when the tab is shown again.
			if (!alreadyPayed) 
			{ 
				payment.Execute();
				alreadyPayed = true; 
			}
		}
	}


}
