/*
 * Runs a card lottery. It loads the draw list from the server and shows every possible reward face
 * up on cards. The cards are then flipped, gathered at the shuffle point and dealt goods again at
 * random, and sent back to their slots for the player to pick one. Entry 0 of the list is the next
 * payout and its GIVE list the price of drawing again. A pick is paid out from entry 0, after
 * which that card and entry are removed and a paid draw or replay is offered. Closing is blocked
 * from showing until a card is collected, and again once a redraw is paid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CyviVel;

namespace Lottery
{
	class LotteryGamePanel : WindowTab
	{
		[Tooltip("The Prefab, which encapsulates the Frontside and Backside of a Card")]
		public GameObject pref_LotteryCard;
							
		/// <summary>
		/// One entry per card; index 0 is the draw the next pick pays out, and every claim removes
		/// it.
		/// </summary>
		List<LotteryServerDataNew> lotteryServerData_local;
		Dictionary<string, int> rewardAmounts;


		[SerializeField]
		[Tooltip("The Slots that hold the cards later on. They also define the original Position of the cards")]
		List<Transform> SlotTransforms;

		[SerializeField]
		[Tooltip("The Slot Transform where the cards get shuffled")]
		Transform shuffleTransform;

		List<CardController> cardControllers;

		[Tooltip("The Template Good(just like in the storage window), which is instantiated and attachted to the Frontside of the cards")]
		public StorageGood DummyGood;
		public RectTransform GoodParent;

		ItemPool<StorageGood, Producable> goodPool;

		bool middlePointAlreadySet = false;

		[Tooltip("This amount of seconds is waited when all cards are in the middle during shuffling")]
		public float CardsFaceDownWaitTime = 0.5f;

		/// <summary>
		/// Compared with the squared distance, so a card within about 7 units (the square root of
		/// 50) counts as arrived.
		/// </summary>
		float allowedSquaredPositionError = 50.0f;
		/// <summary>
		/// Seconds the revealed reward stays on screen before it is claimed.
		/// </summary>
		float showRewardTime = 2f;

		[Tooltip("This amount of seconds is waited initally when the possible rewards are shown, befor they get shuffled")]
		public float ShowPossibleRewardsTime = 4f;

		public float RewardCardScale = 1.5f;

		public float CardMovementSpeed = 1000f;

		public AdditionalConfirmButton DrawAgainButton;
		public AdditionalConfirmButton PlayAgainButton;
		/// <summary>
		/// Set by the first claim of a round; the draw-again button is only shown once it is true.
		/// </summary>
		bool alreadyClaimedOnce = false;

		public GameObject PlayAgainWindow;

		public Button CloseButton;

		public bool IgnoreServerData;
		bool allowedToCloseWindow;

		/// <summary>
		/// Applies one flag to both the close button and the shared background close button, so
		/// both ways of closing are enabled or blocked together.
		/// </summary>
		void SetAllowedToCloseWindow(bool value)
        {
			allowedToCloseWindow = value;
			CloseButton.interactable = value;
			CloseButton.gameObject.SetActive(value);
			GUIController.Instance.backgroundCloseButton.interactable = value;
        }

		/// <summary>
		/// Static so that SetNotificationState can reach the icon without an instance; it holds
		/// whichever panel woke last.
		/// </summary>
		static NotificationIconController notificationIcon;
		public NotificationIconController NotificationIconController;

		public void Awake()
		{
			notificationIcon = NotificationIconController;
		}
		public void Start()
		{
			cardControllers = new List<CardController>();

			DrawAgainButton.OnConfirmedClick += PayToDrawAgain;
			DrawAgainButton.gameObject.SetActive(false);

			PlayAgainButton.OnConfirmedClick += PayToPlay;
			PlayAgainButton.gameObject.SetActive(false);

			PlayAgainWindow.SetActive(false);
		}

        public static void SetNotificationState(NotificationState newState)
        {
            if(notificationIcon != null)
            {
				notificationIcon.SetState(newState);
			}
        }

		/// <summary>
		/// Prepares the next round after a claim and turns the cards face up. With one card or none
		/// left, only the paid replay is offered and closing is allowed; otherwise the draw-again
		/// button is shown. For example, with five cards the fourth claim leaves one card and
		/// switches to the replay offer.
		/// </summary>
		void MakeLotteryReady()
        {			
			FlipCards(false);
			if (cardControllers.Count <= 1)
			{
				SetAllowedToCloseWindow(true);
				PlayAgainWindow.SetActive(true);
				DrawAgainButton.gameObject.SetActive(false);
				PlayAgainButton.gameObject.SetActive(true);
				PlayAgainButton.ButtonText.text = ServerResponse.LotteryCosts.ToString("N0");

				return;
			}
			PlayAgainWindow.SetActive(false);

			DrawAgainButton.gameObject.SetActive(alreadyClaimedOnce);
            // Entry 0 is already the next draw here, because the claim removed the previous entry.
            DrawAgainButton.ButtonText.text = lotteryServerData_local[0].actions["GIVE"][0].amount.ToString("N0");
		}


		/// <summary>
		/// Requests the lottery list, reads the lotteries_list subkey and yields every frame; only
		/// the positive callback, after storing the data, ends the wait.
		/// </summary>
		IEnumerator GetLotteryDataFromServer()
		{
			ServerRequest<List<LotteryServerDataNew>> sr = new ServerRequest<List<LotteryServerDataNew>>("gamestate/lotteries");
			sr.subkey = "lotteries_list";
			bool receivedServerData = false;
			sr.positiveAction = (List<LotteryServerDataNew> lotteryServerData) => { SetLotteryServerData(lotteryServerData); receivedServerData = true; };

			sr.Send();
			
			while(receivedServerData == false)
            {
				yield return new WaitForEndOfFrame();
            }
		}

		void PayToPlay()
        {
			// The replay costs ServerResponse.LotteryCosts in hard currency, paid without a
			// confirmation dialog.
			InventoryPayment payment = new InventoryPayment { giveRequirements = new List<BalancingRequirement> { new BalancingRequirement { amount = ServerResponse.LotteryCosts, reference = "hard" } }, showConfirmationDialoge = false };
			// On payment the show sequence restarts with fresh server data; the analytics event is
			// sent only after a successful payment.
			payment.positiveAction = () => { Show(); MakeLotteryReady(); PlayAgainWindow.gameObject.SetActive(false); PlayAgainButton.gameObject.SetActive(false); Messenger.Broadcast("hardCurrencySpent", payment.giveRequirements[0].amount, AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.LotteryPlay, string.Empty); };			
			payment.Execute();
		}

		void PayToDrawAgain()
		{
			// A redraw costs the next entry's GIVE list.
			List<BalancingRequirement> lotteryCosts = lotteryServerData_local[0].actions["GIVE"];

			InventoryPayment payment = new InventoryPayment { giveRequirements = lotteryCosts, showConfirmationDialoge = false};
			// Closing is barred only once the draw is paid, so a refused payment leaves the window closable.
			payment.positiveAction = () => { StartLottery(); SetAllowedToCloseWindow(false); Messenger.Broadcast("hardCurrencySpent", payment.giveRequirements[0].amount, AnalyticsManager.HARDCURRENCYTRANSACTIONCONTEXT.LotteryDrawAgain, string.Empty); };
			payment.Execute();
		}

		/// <summary>
		/// Grants entry 0's first EARN reward. Soft, xp and hard currency fly in as a collection
		/// orb from the good's position, and anything else goes through the inventory. The entry is
		/// then dropped, so the next draw becomes entry 0.
		/// </summary>
		void AddRewardToInventory(StorageGood good)
		{
			BalancingRequirement reward = lotteryServerData_local[0].actions["EARN"][0];

			if (reward.reference == "soft" || reward.reference == "xp" || reward.reference == "hard")
			{
				OrbFactory.CreateCollectionOrb(lotteryServerData_local[0].actions["EARN"][0], good.transform.position);
				// Only hard currency is also reported to analytics.
				if(reward.reference == "hard") Messenger.Broadcast("hardCurrencyEarned", reward.amount, AnalyticsManager.HARDCURRENCYEARNEDCONTEXT.Lottery);
			}
			else
			{ 			
				GameMaster.Instance.Inventory.ExecuteRequirement(reward, false);
			}
			lotteryServerData_local.RemoveAt(0);

			Messenger.Broadcast("pickUp", reward.reference);

		}

		/// <summary>
		/// Replaces the server list and rebuilds the good pool from scratch: old panels are
		/// destroyed, and a new pool is pre-filled with one panel per entry before FillGoods loads
		/// the rewards.
		/// </summary>
		public void SetLotteryServerData(List<LotteryServerDataNew> data)
		{
			lotteryServerData_local = data;
			if (goodPool != null)
			{
				// Panels are collected first and removed afterwards, because a list cannot be
				// changed while it is being enumerated.
				List<StorageGood> destroyed = new List<StorageGood>();
				foreach (StorageGood goodPanel in goodPool.Items)
				{
					if (goodPanel != null)
					{
						destroyed.Add(goodPanel);
						if (goodPanel.gameObject != null)
						{
							Destroy(goodPanel.gameObject);
						}
					}
				}
				foreach (StorageGood go in destroyed)
				{
					goodPool.Items.Remove(go);
				}
				goodPool.Items.Clear();
			}
			goodPool = new ItemPool<StorageGood, Producable>(DummyGood, GoodParent, 5);
			goodPool.PreFill(data.Count);
			goodPool.ItemModifiers += SetGoodData;
			FillGoods();
		}

		private void AddGoodsToCardFrontsides()
		{
			// A mismatch is only logged; dealing still runs over the card count.
			if (goodPool.Items.Count != cardControllers.Count)
			{
				Debug.LogError(string.Format("Lottery: Unequal amount of goods({0}) and cards({1})!", goodPool.Items.Count, cardControllers.Count));
			}

			DistributeGoodsRandomOnCards();
		}

		/// <summary>
		/// Deals each card a different good, chosen at random from the indices not yet used.
		/// </summary>
		void DistributeGoodsRandomOnCards()
		{
			List<int> remainingGoodsIndex = new List<int>();
			for (int i = 0; i < goodPool.Items.Count; i++)
			{
				remainingGoodsIndex.Add(i);
			}
			for (int i = 0; i < cardControllers.Count; i++)
			{
				// Random.Range with floats can return its maximum, so subtracting 0.0001 keeps the
				// index below the count; with 3 indices left, the value lies in [0, 2.9999] and
				// truncates to 0, 1 or 2.
				int goodIndex = remainingGoodsIndex[(int)Random.Range(0, remainingGoodsIndex.Count - 0.0001f)];
				// Removing by value is exact, because each index appears once.
				remainingGoodsIndex.Remove(goodIndex);
				StorageGood good = goodPool.Items[goodIndex];
				cardControllers[i].AddToFrontside(good);
			}
		}

		/// <summary>
		/// Gathers the EARN rewards of all entries in order and maps each to good data. Rewards
		/// whose reference has no asset id are skipped, and known assets that are not goods get a
		/// minimal Producable carrying only the id.
		/// </summary>
		void FillGoods()
		{
			List<Producable> newData = new List<Producable>();
			List<BalancingRequirement> rewards = new List<BalancingRequirement>();
			foreach (LotteryServerDataNew item in lotteryServerData_local)
			{
				rewards.AddRange(item.actions["EARN"]);
			}
			foreach (BalancingRequirement reward in rewards)
			{
				string id = reward.reference;

				BalancingAsset assetData;
				if (GameMaster.Instance.Balancing.asset_ids.TryGetValue(id, out assetData))
				{
					Producable info;
					if (!GameMaster.Instance.Balancing.goods.TryGetValue(id, out info))
					{
						info = new Producable { asset_id = id };
					}
					newData.Add(info);
				}
			}
			goodPool.FillPool(newData);
			// Descriptions are stripped from every pooled good, leaving the good and the amount
			// SetGoodData wrote.
			RemoveProductionGoodDescription();

		}
		void RemoveProductionGoodDescription()
        {
			foreach(var good in goodPool.Items)
            {
				good.RemoveProductionGoodDescription();
            }
		}

        /// <summary>
        /// Returns at once; the rest of the opening runs in CoShow.
        /// </summary>
        public override void Show()
		{
			base.Show();

			StartCoroutine(CoShow());

		}

		/// <summary>
		/// Waits for server data, resets the round flags and locks closing. It then deals fresh
		/// cards face up with their buttons off and clears the notification. Finally it snaps the
		/// cards to their slots instantly and starts the lottery after ShowPossibleRewardsTime.
		/// </summary>
		System.Collections.IEnumerator CoShow()
        {
			yield return StartCoroutine(GetLotteryDataFromServer());

			alreadyClaimedOnce = false;
			DrawAgainButton.gameObject.SetActive(alreadyClaimedOnce);

			PlayAgainButton.gameObject.SetActive(false);

			SetAllowedToCloseWindow(false);
			PlayAgainWindow.SetActive(false);

			AddCards();
			AddGoodsToCardFrontsides();
			FlipCards(false);
			SetAllCardButtonsActive(false);

			SetNotificationState(NotificationState.none);

			yield return StartCoroutine(CoMoveCardsBackToOrigin(true));
			
			yield return StartCoroutine(CoStartLotteryAfterShowPossibleRewards());
		}

		IEnumerator CoStartLotteryAfterShowPossibleRewards()
        {
			yield return new WaitForSeconds(ShowPossibleRewardsTime);
			StartLottery();
		}

		public void StopAndDeleteEverything()
        {
			StopAllCoroutines();
		}

		/// <summary>
		/// Stopping every coroutine of this panel interrupts any running show, shuffle or claim
		/// sequence.
		/// </summary>
		public override void Hide()
        {
			StopAndDeleteEverything();
			base.Hide();
		}


		/// <summary>
		/// Flips all cards face down with buttons off, then starts moving them after the current
		/// animation length, read from the first card.
		/// </summary>
		public void StartLottery()
		{
			DrawAgainButton.gameObject.SetActive(false);
			FlipCards(true);
			SetAllCardButtonsActive(false);
            Invoke("StartAnimateCardPositions", cardControllers[0].GetCurrentAnimLength());
		}

		/// <summary>
		/// Replaces the cards with one new card per server entry, each parented to the slot with
		/// the same index; a shortage of slots is logged before the loop.
		/// </summary>
		void AddCards()
		{
			//Remove old cards
			foreach(CardController c in cardControllers)
            {
				Destroy(c.gameObject);
            }
			cardControllers.Clear();


			cardControllers = new List<CardController>();
			if (SlotTransforms.Count < lotteryServerData_local.Count)
			{
				Debug.LogError(string.Format("Maximum designated number of cards: {0}. Number of cards sent by server: {1}", SlotTransforms.Count, lotteryServerData_local.Count));
			}
			for (int i = 0; i < lotteryServerData_local.Count; i++)
			{
				var parent = SlotTransforms[i];
                var cardGO = Instantiate(pref_LotteryCard);

                var cardController = cardGO.GetComponent<CardController>();
                

                // A prefab without a CardController is logged and its card is not tracked.
                if (cardController == null)
                {
                    Debug.LogError("No Card Controller was attached to card prefab");
                }
				else
				{
					cardControllers.Add(cardController);
					cardController.SetParent(parent);
				}

				var btn = cardGO.GetComponent<Button>();
				if (btn == null)
				{
					Debug.LogError("No Button Component was attached to card prefab");
				}
				else
                {
                    // The controller is declared inside the loop, so each lambda captures its own
                    // card.
                    btn.onClick.AddListener(() => CardButtonClicked(cardController));
                }
			}
		}


		/// <summary>
		/// Sets the FACEDOWN animator flag on every card; false turns them face up.
		/// </summary>
		void FlipCards(bool FaceDown)
		{
            foreach(CardController c in cardControllers)
            {
                c.AnimSetBool("FACEDOWN", FaceDown);
			}
		}

		void StartAnimateCardPositions()
		{
			StartCoroutine(CoStartAnimateCardPositions());
		}

        /// <summary>
        /// In the first phase, every card moves straight toward the shuffle point each frame until
        /// all are within the allowed error. Goods are then dealt again while the cards lie
        /// together. After CardsFaceDownWaitTime the cards are sent back to their slots, and the
        /// buttons turn on once none is moving.
        /// </summary>
        IEnumerator CoStartAnimateCardPositions()
        {
			List<CardController> toMove = new List<CardController>();
			while (true)
			{
				int atDestPoint = 0;

				toMove.Clear();
				foreach (var card in cardControllers)
				{
					Vector3 vec = card.transform.position - shuffleTransform.position;
					// The squared magnitude is the squared distance; a card this close is snapped
					// exactly onto the point and counted as arrived.
					if ((vec.magnitude * vec.magnitude) <= allowedSquaredPositionError)
					{
						card.transform.position = shuffleTransform.position;
						atDestPoint++;
					}
					else
					{
						toMove.Add(card);
					}
				}
				if (atDestPoint >= cardControllers.Count)
				{
					break;
				}

				foreach (var card in toMove)
				{
					var startPos = card.transform.position;
					var vec = shuffleTransform.position - startPos;
					var dirNorm = vec.normalized;
					// The step is CardMovementSpeed per second scaled by frame time: 1000 at 0.016
					// s per frame gives 16 units. It is clamped to the remaining distance so that
					// no card overshoots.
					var moveVec = dirNorm * Time.deltaTime * CardMovementSpeed;
					if (vec.magnitude < moveVec.magnitude)
					{
						moveVec = vec;
					}

					card.transform.Translate(moveVec);
				}
				yield return new WaitForEndOfFrame();
			}

			// The new deal happens while the cards are stacked face down at the shuffle point.
			DistributeGoodsRandomOnCards();

			yield return new WaitForSeconds(CardsFaceDownWaitTime);

			foreach(var card in cardControllers)
            {

                card.MoveBackToLocalOrigin(false, CardMovementSpeed, allowedSquaredPositionError);
            }

			while (true)
			{
				int atDestPos = 0;
				for (int i = 0; i < cardControllers.Count; i++)
                {
					// Counts the cards whose Moving flag is off.
					atDestPos = cardControllers[i].Moving ? atDestPos : atDestPos + 1;					
                }
				if (atDestPos >= cardControllers.Count)
				{
					break;
				}

				yield return new WaitForEndOfFrame();
			}

			SetAllCardButtonsActive(true);
		}

		void SetAllCardButtonsActive(bool value)
        {
			foreach(var card in cardControllers)
            {
				card.SetBtnInteractable(value);
			}
        }


		/// <summary>
		/// The payout is fixed by entry 0. If the picked card shows another good, it swaps fronts
		/// with the first other card that holds entry 0's reward.
		/// </summary>
		void CardButtonClicked(CardController cardController)
		{
			Messenger.Broadcast("buttonPressed");

			SetAllCardButtonsActive(false);

			///Check, ob falscher Goods richtig getauscht wird(mit passendem)

			if (cardController.Good.GoodData.asset_id != lotteryServerData_local[0].actions["EARN"][0].reference)
            {
				foreach(var card in cardControllers)
                {
                    if (card != cardController && card.Good.GoodData.asset_id == lotteryServerData_local[0].actions["EARN"][0].reference)
                    {
						cardController.SwapGoodsOnFrontside(card);
						break;
                    }
                }
            }


			StartCoroutine(CoCollectGoodAfterShowRewardTime(cardController));
		}

        /// <summary>
        /// Brings the picked card to the front, then moves and scales it to the shuffle point and
        /// waits until it stops. It flips the card face up, plays the REWARD animation and holds
        /// for showRewardTime. Then it claims the reward, removes the card, prepares the next
        /// round, returns the other cards to their slots and allows closing.
        /// </summary>
        System.Collections.IEnumerator CoCollectGoodAfterShowRewardTime(CardController cardController)
        {
			//Activates the UI, tht hides everything expect the selected card
			cardController.MoveParentTransformToFrontOfScreen();

			Vector3 newPos = shuffleTransform.position;

			cardController.MoveToNewPos(newPos, CardMovementSpeed, allowedSquaredPositionError);

			cardController.ScaleDuringMovement(new Vector3(RewardCardScale, RewardCardScale, RewardCardScale));

			while (cardController.Moving)
			{
				yield return new WaitForEndOfFrame();
			}



            //Flips around to show Reward
            cardController.AnimSetBool("FACEDOWN", false);

            yield return new WaitForSeconds(cardController.GetCurrentAnimLength()); //Wait a little so that the snowflakes can play

            cardController.AnimSetBool("REWARD", true);

            yield return new WaitForSeconds(cardController.GetCurrentAnimLength());
			yield return new WaitForSeconds(showRewardTime);

			//Gives reward
			ClaimReward(cardController.Good);
			// Removed before MakeLotteryReady, so that method's count check sees only the cards
			// left.
			cardControllers.Remove(cardController);
			Destroy(cardController.gameObject);


			MakeLotteryReady();


			//Moves cards back to start Position
			StartCoroutine(CoMoveCardsBackToOrigin());

			SetAllowedToCloseWindow(true);
		}
        /// <summary>
        /// Sends the draw request with fakePost set, grants the reward right after Send returns,
        /// and removes the good from both the scene and the pool.
        /// </summary>
        void ClaimReward(StorageGood good)
        {
			ServerRequest sr = new ServerRequest("gamestate/lotteries/draw");
			sr.fakePost = true;
			sr.Send();
			
			AddRewardToInventory(good);
			Destroy(good.gameObject);
			goodPool.Items.Remove(good);

			// From now on MakeLotteryReady shows the draw-again button.
			alreadyClaimedOnce = true;
		}

		/// <summary>
		/// Sets a panel's good and its label. The label takes the amount of every EARN entry with a
		/// matching reference, so with duplicates the last match wins.
		/// </summary>
		void SetGoodData(StorageGood goodPanel, Producable good)
		{
			goodPanel.GoodData = good;

			foreach (LotteryServerDataNew datum in lotteryServerData_local)
			{
				foreach (BalancingRequirement rewardAmount in datum.actions["EARN"])
				{
					if (rewardAmount.reference == good.asset_id)
					{
						goodPanel.text.text = rewardAmount.amount.ToString("N0");
					}
				}
			}
		}

		/// <summary>
		/// Instant mode snaps the cards to their slots at once; otherwise it first waits the first
		/// card's current animation length, then moves them at CardMovementSpeed.
		/// </summary>
		IEnumerator CoMoveCardsBackToOrigin(bool moveInstant = false)
        {

			if (moveInstant == false)
			{
				yield return new WaitForSeconds(cardControllers[0].GetCurrentAnimLength());

				foreach (var card in cardControllers)
				{
					card.MoveBackToLocalOrigin(moveInstant, CardMovementSpeed, allowedSquaredPositionError);
				}
			}
			else
            {
				foreach (var card in cardControllers)
				{
					card.MoveBackToLocalOrigin(moveInstant, 0f, 0f);
				}
			}
		}

	}
}
