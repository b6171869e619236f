/*
 * Runs the extra automated production slot in the building production window through a swappable
 * state object: Locked, Ready or Producing. Awake collects the background images of the regular
 * slots and sends two server requests, one for unlock data and one for any running automated
 * process, and their callbacks replace the current state, calling Exit on the old one. Every frame
 * Update asks the state for a successor and swaps it in with Exit and then Enter. The window
 * registers itself first, and Show, Hide and dropped goods are forwarded to the current state. A
 * drag message highlights this slot and dims the regular ones.
 */
using CyviVel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

namespace AutomatedProduction
{
	public class MayorSlot : MonoBehaviour
    {
        public UnityEngine.UI.Text ProductionTimerText;
        public UnityEngine.UI.Text UnlockTimerText;
        public AdditionalConfirmButton BoostProductionButton;
        public ProductionSlot productionSlot;
        public ProcessServerData processServerData;

		private bool occupied;
		private bool toLockAfterProcess; 
        private Producable draggedProducable;

		public Animator HighlightAnimator;
		public Animator LockingAnimator;
		public GameObject SlotsBound;
		private List<Image> productionSlotBackgroundImages;

		public GameObject HardCurrencyPanel;
		public Text HardCurrencyText;

        private BuildingController focusedBuilding;

        public GUIFrameWindowBuildingProduction guiFrameWindowBuildingProduction { get; private set; }
        public bool IsOpen { get; private set; }

		private bool locked = true;
		private Color productionSlotsDisabledColor = new Color(1, 1, 1, 0.5f);

		//Unlocking
		public ServerUnlocksData serverUnlocksData;
		[HideInInspector]
		public int CostOfUnlock;
		public Button MayorSlotButton;
        private MayorSlotState state;
        public MayorSlotServerData mayorSlotServerData;

		private bool init = true;
		private int minLevel = 100;

		//Tutorial
		public GameObject MayorSlotWindow;
		public GameObject SpeechBubbleGO;
		private bool hasTutorialFinished;

        public void RegisterWindowBuildingProduction ( GUIFrameWindowBuildingProduction window )
        {
            guiFrameWindowBuildingProduction = window;
        }

        private void GetUnlocksFromServer ()
		{
			ServerRequest<ServerUnlocksData> serverRequest = new ServerRequest<ServerUnlocksData>("store/unlocks");

			serverRequest.subkey = "unlocks";
			serverRequest.positiveAction += serverUnlocksData => 
			{
				this.serverUnlocksData = serverUnlocksData;

				// if there has been an unlock:
				if (serverUnlocksData.automated_production > System.DateTime.UtcNow)
				{
					if (state != null)
						state.Exit();

					this.state = new MayorSlot_State_Ready(this);
				}
				// production not unlocked yet
				else
				{
					if (state != null)
						state.Exit();

					this.state = new MayorSlot_State_Locked(this);
				}
			};

			serverRequest.negativeAction += serverResponse => 
			{
				if (state != null)
					state.Exit();

				this.state = new MayorSlot_State_Locked(this);
			};

			serverRequest.Send();
		}

        void Awake ()
        {
			// Show hides the slot when the player's level is below this balancing minimum.
			this.minLevel = (int)GameMaster.Instance.Balancing.global["automated_production_unlock_level"].min;

			this.productionSlotBackgroundImages = new List<Image>();

			// Expects every child of SlotsBound to hold the slot background as its first child,
			// and takes that child's Image.
			for(int i = 0; i < SlotsBound.transform.childCount; i++)
			{
				Transform slot = SlotsBound.transform.GetChild(i);
				Transform productionSlotBackground = slot.GetChild(0);
				productionSlotBackgroundImages.Add(productionSlotBackground.GetComponent<Image>());
			}

			// unlock data for automated production
			GetUnlocksFromServer();
			
			// data of current automated process (if there is one)
			GetCurrentAutomatedProcessFromServer();

			hasTutorialFinished = false;

			// A broadcast with true highlights the slot and dims the regular slots, and
			// HandleGoodDropped sends false to undo both.
			Messenger.AddListener<bool>("PRODUCTDRAGMAYORSLOT", HighlightMayorSlot);
		}

        public void SetFocusedBuilding ( BuildingController buildingController )
        {
            focusedBuilding = buildingController;
        }

        /// <summary>
        /// A drop reaches the state only while the slot is open and a state exists, but the
        /// highlight and dimming are cleared in either case.
        /// </summary>
        public void HandleGoodDropped ( Producable goodData )
        {
            if ( IsOpen && state != null )
                state.HandleGoodDropped ( goodData );

			HighlightMayorSlot(false);
        }

        public void Show ()
        {
			if (GameMaster.Instance.LevelManager.CurLvl < this.minLevel)
			{
				Hide();
				return;
			}

			// if payment has not been made yet
			if (this.serverUnlocksData.automated_production.Year == 1970)
			{
				hasTutorialFinished = false;
				CostOfUnlock = 0;
			}
			// if productions slot has been purchased
			else
			{
				hasTutorialFinished = true;
				CostOfUnlock = GermanTownHelper.GetScaledProductionUnlockCosts();
			}

			SpeechBubbleGO.SetActive(!hasTutorialFinished);
			// called for testing:
			hasTutorialFinished = true;
            
			MayorSlotWindow.SetActive(true);
            IsOpen = true;
            draggedProducable = null;
            // Re-reads the building from the registered window, so
            // RegisterWindowBuildingProduction must have run before Show.
            focusedBuilding = guiFrameWindowBuildingProduction.FocusedBuilding;

            if ( state != null )
                state.Show ();
        }
		
		public void GetCurrentAutomatedProcessFromServer ()
		{
			ServerRequest<List<MayorSlotServerData>> serverRequest = new ServerRequest<List<MayorSlotServerData>>("gamestate/buildings/auto_process");
			serverRequest.subkey = "automated_processes";
			
			serverRequest.positiveAction += (List<MayorSlotServerData> response) => {
				// With an empty list the state set by the unlock request stays, and only the first
				// process in the list is used.
				if(response.Count <= 0) return;

                this.mayorSlotServerData = response[0];
				
                this.processServerData = response[0].ToProcessServerData ();
				
                ProductionProcess process = new ProductionProcess(processServerData, processServerData.placed_object_id);

                MayorSlot_State_Producing producing_state = new MayorSlot_State_Producing(this);
                producing_state.SetProductionProcess(process);

                if(state != null)
                    state.Exit();
                            
                state = producing_state;
                
				// Unlike the unlock callbacks, this one enters the new state at once and clears
				// init, so Update does not call Enter on it a second time.
				state.Enter();
				
				init = false;
            };
			
			serverRequest.Send();
		}

		void Update ()
		{
			// States set by the unlock callbacks are not entered there, so the first Update that
			// finds a state calls Enter on it once.
			if(init && state != null)
			{
				state.Enter();
				init = false;
			}

			if(state != null)
			{
				// A state returns null to stay in place; any other value is the state to switch
				// to, with Exit on the old one before Enter on the new.
				MayorSlotState new_state = state.Update();

                if(new_state != null)
                {
                    state.Exit();
                    state = new_state;
                    state.Enter();
                }
			}
		}

		private void HighlightMayorSlot(bool flag)
		{
			SetHighlight(flag);

			// While a drag is on, the regular slots drop to half alpha, and when it ends they
			// return to opaque white.
			Color currentColor = flag ? productionSlotsDisabledColor : Color.white;
			SetAllSlotBackgroundsColor(currentColor);
		}
		
		private void SetHighlight(bool flag)
		{
			// Only the Locked and Ready states drive the highlight animator, so a producing slot
			// shows no highlight while a good is dragged.
			if(state != null &&
				(state.GetType() == typeof(MayorSlot_State_Locked) || 
				state.GetType() == typeof(MayorSlot_State_Ready)))
				HighlightAnimator.SetBool("HIGHLIGHT", flag);
		}

		private void SetAllSlotBackgroundsColor(Color c)
		{
			foreach(Image img in productionSlotBackgroundImages)
				img.color = c;
		}

        public void Hide ()
        {
			MayorSlotWindow.SetActive(false);
            IsOpen = false;
		}

		public BuildingController GetFocusedBuilding()
		{
			return focusedBuilding;
		}

		public bool CollectAutomatedProcessOnServer()
		{
			// Outside the Producing state nothing is sent: an error is logged and false comes
			// back.
			if(state.GetType() != typeof(MayorSlot_State_Producing))
			{
				Debug.LogError("Attempt to collect mayor slot product, but the state was " + state.GetType());
				return false;
			}

			MayorSlot_State_Producing producing_state = (MayorSlot_State_Producing)state;

			return producing_state.CollectProcessOnServer();
		}

		public bool IsCurrentProductionOnBuilding(BuildingController bc)
		{
			if(state == null || state.GetType() != typeof(MayorSlot_State_Producing))
				return false;

			MayorSlot_State_Producing producing_state = (MayorSlot_State_Producing)state;

			// True only when the producing state's building is bc and its process is still
			// producing.
			return producing_state.GetProcessBuildingController () == bc && producing_state.GetProductionProcess().IsProducing;
		}
	}
}
