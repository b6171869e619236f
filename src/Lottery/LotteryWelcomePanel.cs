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

			// Removed before it is added, so repeated opens keep one handler on the button.
			StartButton.OnConfirmedClick -= PayToPlay;
			StartButton.OnConfirmedClick += PayToPlay;
			StartButton.gameObject.SetActive(true);
		}

		void PayToPlay()
		{
			InventoryPayment payment = new InventoryPayment { giveRequirements = new List<BalancingRequirement> { new BalancingRequirement { amount = ServerResponse.LotteryCosts, reference = "hard" } }, showConfirmationDialoge = false };
			payment.positiveAction = () => { alreadyPayed = true; if (OnStartConfirmedClicked != null) { OnStartConfirmedClicked() ; Messenger.Broadcast("hardCurrencySpent", payment.giveRequirements[0].amount, AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.LotteryPlay, string.Empty); } };
			// Guards against paying twice per showing; set once paid, reset when the tab is shown again.
			if (!alreadyPayed) 
			{ 
				payment.Execute();
			}
		}
	}


}
