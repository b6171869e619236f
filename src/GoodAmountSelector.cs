/*
 * Lets the player pick a good and a quantity of it, between a minimum and the amount held in
 * inventory. Assigning SelectedGood shows or hides the panel, loads the icon, caps the maximum by
 * inventory and resets the amount. The CurrentGoodAmount setter clamps the value, refreshes the
 * label and button states, and reports every change through OnGoodOrAmountChanged. Accept plays a
 * shrink tween on the icon and raises OnAcceptButtonClicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoodAmountSelector : MonoBehaviour
{
    public  GameObject overallPanel;
    public Button acceptButton;
    public Text buttonLabel;
    public Image SelectedGoodIcon;
    public Button MinusButton;
    public Button PlusButton;
    public Text CurrentAmountText;

    public System.Action<Producable, int> OnGoodOrAmountChanged;
    public System.Action OnSalvageAnimationFinished;
    public System.Action OnAcceptButtonClicked;

    private Producable _selectedGood;
    /// <summary>
    /// The range attribute limits startMinAmount to 0 or 1 in the Inspector.
    /// </summary>
    [Range(0f, 1f)]
    public int startMinAmount = 1;

    int _currentGoodAmount = 1;
    int minGoodAmount = 1;
    int maxGoodAmount = 1;

    public int CurrentGoodAmount {
        get {
            return _currentGoodAmount;
        }
        set {
            // Example: with minimum 1 and maximum 5, setting 7 stores 5, disables Plus and enables
            // Minus; Accept stays enabled only while the amount is above zero.
            _currentGoodAmount = Mathf.Clamp(value, MinGoodAmount, MaxGoodAmount);

            CurrentAmountText.text = _currentGoodAmount.ToString("N0");
            acceptButton.interactable = _currentGoodAmount > 0;
            PlusButton.interactable = CurrentGoodAmount < maxGoodAmount;
            MinusButton.interactable = CurrentGoodAmount > minGoodAmount;

            if (OnGoodOrAmountChanged != null)
                OnGoodOrAmountChanged(SelectedGood, _currentGoodAmount);
        }
    }

    int MinGoodAmount {
        get {
            return minGoodAmount;
        }
        set {
            minGoodAmount = value;
            MinusButton.interactable = CurrentGoodAmount > minGoodAmount;
        }
    }

    public int MaxGoodAmount {
        get {
            return maxGoodAmount;
        }
        set {
            // Caps the requested maximum by the inventory count of the selected good, or by 0 if
            // none is held, so _selectedGood must already be set.
            maxGoodAmount = Mathf.Min(value, GameMaster.Instance.Inventory.ContainsKey(_selectedGood.asset_id) ? GameMaster.Instance.Inventory[_selectedGood.asset_id] : 0);

            // Lowering the amount here goes through the CurrentGoodAmount setter, so listeners
            // hear of the change.
            if (CurrentGoodAmount > maxGoodAmount)
                CurrentGoodAmount = maxGoodAmount;
            
            PlusButton.interactable = CurrentGoodAmount < maxGoodAmount;
        }
    }

    public Producable SelectedGood {
        get {
            return _selectedGood;
        }
        set {
            _selectedGood = value;

            // Null hides the panel and leaves the amounts unchanged.
            if (_selectedGood == null) {
                overallPanel.SetActive(false);
                return;
            }

            overallPanel.SetActive(true);
            SelectedGoodIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + SelectedGood.asset_id);
            SelectedGoodIcon.enabled = true;

            MaxGoodAmount = GameMaster.Instance.Inventory[SelectedGood.asset_id];
            // Clamped against the new good's maximum, so it starts at the minimum while any is held.
            CurrentGoodAmount = MinGoodAmount = startMinAmount;
            // The amount now equals the minimum, so Minus starts disabled.
            MinusButton.interactable = false;
        }
    }

    void Awake()
    {
        MinusButton.onClick.AddListener(MinusButtonClicked);
        PlusButton.onClick.AddListener(PlusButtonClicked);
        // Nothing happens, not even the tween, unless a handler is subscribed to
        // OnAcceptButtonClicked.
        acceptButton.onClick.AddListener(()=> {
            if (OnAcceptButtonClicked != null) {
	
                PlaySalvageAnimation();
                OnAcceptButtonClicked();

            }
        });

        // Starts hidden; the null branch of the setter touches nothing but the panel.
        SelectedGood = null;
    }

    void MinusButtonClicked()
    {
        PlusButton.interactable = true;

        CurrentGoodAmount -= 1;
        MinusButton.interactable = CurrentGoodAmount > MinGoodAmount;
    }

    void PlusButtonClicked()
    {
        MinusButton.interactable = true;

        CurrentGoodAmount += 1;
        PlusButton.interactable = CurrentGoodAmount < MaxGoodAmount;
    }

    public BalancingRequirement CreateBalancingRequirementFromSelectedGood() {
        return new BalancingRequirement()
        {
            amount = CurrentGoodAmount,
            reference = SelectedGood.asset_id
        };
    }

    internal void PlaySalvageAnimation() {
        // Accept stays disabled until the tween completes; the icon's scale is then restored to
        // one before OnSalvageAnimationFinished fires.
        acceptButton.interactable = false;
        GoTween salvageAnimation = SelectedGoodIcon.transform.scaleTo(1f, 0, false);
        salvageAnimation.setOnCompleteHandler(ani => {
            SelectedGoodIcon.transform.localScale = Vector3.one; 
            if (OnSalvageAnimationFinished != null)
                OnSalvageAnimationFinished();
            acceptButton.interactable = true;
        });
        salvageAnimation.easeType = GoEaseType.CubicInOut;
    }
}
