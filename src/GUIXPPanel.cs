using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIXPPanel : MonoBehaviour {
    public TextMeshProUGUI XPText;
    public ProgressBar XPBar;
    public Text LevelIndicatorText;

    int curXP;
    int nextLvlXP;
    int lastLvlXP;

    StringBuilder stringBuilder = new StringBuilder();

    /// <summary>
    /// Registers itself with the level manager and fills the bar straight away, without any
    /// animation.
    /// </summary>
    void Awake() {
        if (GameMaster.Instance != null) {
            InventoryController inventory = GameMaster.Instance.Inventory;
            LevelManager levelManager = GameMaster.Instance.LevelManager;

            levelManager.XPBar = this;

            XPBar.ParentSlider.onValueChanged.AddListener(UpdateXPDisplay);
            if (inventory != null) {
                int curLvl = levelManager.CurLvl;
                BalancingLevel lvlData = levelManager.GetLevelData(curLvl - 1);

                if(lvlData == null) {
                    lastLvlXP = 0;
                }else{
                    lastLvlXP = lvlData.xp_sum;
                }

                // SetLevelInstant copies nextLvlXP into lastLvlXP, so the previous level's sum is
                // passed through nextLvlXP first.
                nextLvlXP = lastLvlXP;
                SetLevelInstant(curLvl, levelManager.XPSumOfNextLvl);

                curXP = inventory["xp"];
                // The label shows progress within the level. Example: last 100, next 250, current
                // 180 gives "80 / 150".
                SetXPText(curXP - lastLvlXP, nextLvlXP - lastLvlXP);
                XPBar.SetValueInstant(curXP);
                LevelIndicatorText.text = levelManager.CurLvl.ToString();
            } else {
                Debug.LogWarning("Inventory is not set up yet. Can't fill XP GUI.");
            }

            Messenger.AddListener("locaLoaded", OnLocaLoaded);
        }
    }

    public void XPChanged(string key, int newValue) {
        curXP = newValue;
        UpdateXPBarValue(curXP, lastLvlXP, nextLvlXP);
    }

    /// <summary>
    /// Only RealValue is set; the bar animates to it and updates the label through onValueChanged.
    /// </summary>
    void UpdateXPBarValue(int curXP, int lastLvlUpXP, int lvlUpXP) {
        // XP at which the next lvl on server will be reached in total (No matter which current lvl we have)
        XPBar.RealValue = curXP;
    }

    // Called when the XP bar's value changes. It only updates the visuals directly
    void UpdateXPDisplay(float curXP) {
        SetXPText((int)curXP - lastLvlXP, nextLvlXP - lastLvlXP);
    }

    void SetXPText(int left, int right) {
        stringBuilder.Append(left.ToString("N0")).Append(" / ").Append(right.ToString("N0"));
        XPText.text = stringBuilder.ToString();
        // The builder is emptied after use so the next label starts blank.
        stringBuilder.Length = 0;
    }

    void OnLocaLoaded() {
        UpdateXPDisplay(curXP); // Refill the label when there was no update for the label itself
    }
    
    public void LevelChanged(int newLevel, int nextLvlXP) {
        // The bar fills to the old level's cap first; the new range is set only after that
        // animation.
        XPBar.RealValue = this.nextLvlXP;
        UpdateXPBarValue(this.nextLvlXP, lastLvlXP, this.nextLvlXP);

        // We cannot directly update the visual because we would spoil the visual xp - might only be done after the bar fill animation has finishec
        StartCoroutine(LevelUpAnimation(newLevel, nextLvlXP));
        
    }

    IEnumerator LevelUpAnimation(int newLevel, int nextLvlXP) {
        yield return XPBar.WaitForFillingAnimation();

        SetLevelInstant(newLevel, nextLvlXP);
    }

    public void SetLevelInstant(int newLevel, int nextLvlXP) {
        LevelIndicatorText.text = newLevel.ToString();

        // The old upper bound becomes the new lower bound, so this must run before nextLvlXP is
        // replaced.
        lastLvlXP = this.nextLvlXP;
        XPBar.ParentSlider.minValue = lastLvlXP; // we dont set the new values in level changed because we want to wait until the fill animation has finished
        XPBar.ParentSlider.maxValue = nextLvlXP;
        this.nextLvlXP = nextLvlXP;

        UpdateXPDisplay(XPBar.ParentSlider.value);
    }
}
