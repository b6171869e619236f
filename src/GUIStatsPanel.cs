/*
 * Shows the player's soft and hard currency, villager count and villager token count, each
 * animated through its own NumberAnimator. Awake seeds the animators from the inventory, then
 * subscribes to each key's absolute inventory update and to the localisation load event. Updates
 * are animated only while the own player's town is shown. A localisation reload refills each idle
 * label with its current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIStatsPanel : MonoBehaviour {
    public Text SoftCurrencyText;
    public Text HardCurrencyText;
    public Text VillagerCountText;
    public Text VillgerTokenCountText;

    NumberAnimator softNumberAnim;
    NumberAnimator hardNumberAnim;
    NumberAnimator villagerNumberAnim;
    NumberAnimator villagerTokenNumberAnim;

    void Awake() {
        // Without a GameMaster no animator is created and no warning is logged; the listeners
        // below are still added.
        if (GameMaster.Instance != null) {
            InventoryController inventory = GameMaster.Instance.Inventory;
            if (inventory != null) {
                softNumberAnim = new NumberAnimator(SoftCurrencyText, inventory["soft"]);
                hardNumberAnim = new NumberAnimator(HardCurrencyText, inventory["hard"]);
                villagerNumberAnim = new NumberAnimator(VillagerCountText, inventory["villager"]);
                villagerTokenNumberAnim = new NumberAnimator(VillgerTokenCountText, inventory["villager_token"]);
            } else {
                Debug.LogWarning("Inventory not set up yet. Can't fill Stats Panel.");
            }
        }

        Messenger.AddListener<string, int>("inventoryAbsoluteUpdate_soft", SoftCurrencyUpdated);
        Messenger.AddListener<string, int>("inventoryAbsoluteUpdate_hard", HardCurrencyUpdated);
        Messenger.AddListener<string, int>("inventoryAbsoluteUpdate_villager_token", VillagerTokenCountUpdated);
        Messenger.AddListener<string, int>("inventoryAbsoluteUpdate_villager", VillagerCountUpdated);
        Messenger.AddListener("locaLoaded", OnLocaLoaded);
    }

    private void OnLocaLoaded() {
        RetriggerNumberAnim(softNumberAnim);
        RetriggerNumberAnim(hardNumberAnim);
        RetriggerNumberAnim(villagerNumberAnim);
        RetriggerNumberAnim(villagerTokenNumberAnim);
    }

    private void RetriggerNumberAnim(NumberAnimator numberAnimation) {
        // A running animation is left alone; animating from the current value to itself only
        // redraws the text, e.g. 1,250 to 1,250.
        if (!numberAnimation.IsAnimating) {
            int currentValue = (int)numberAnimation.CurrentValue;
            StartCoroutine(numberAnimation.AnimateChangeCo(currentValue, currentValue));
        }
    }

    void SoftCurrencyUpdated(string key, int newAmount) {
        // Updates are ignored while another player's town is shown, so the panel keeps the own
        // values.
        if (GameMaster.Instance.ServerController.IsAtOwnPlayer) {
            StartCoroutine(softNumberAnim.AnimateChangeCo(newAmount));
        }
    }

    void HardCurrencyUpdated(string key, int newAmount) {
        if (GameMaster.Instance.ServerController.IsAtOwnPlayer) {
            StartCoroutine(hardNumberAnim.AnimateChangeCo(newAmount));
        }
    }

    void VillagerCountUpdated(string key, int newAmount) {
        if (GameMaster.Instance.ServerController.IsAtOwnPlayer) {
            StartCoroutine(villagerNumberAnim.AnimateChangeCo(newAmount));
        }
    }

    void VillagerTokenCountUpdated(string key, int newAmount) {
        if (GameMaster.Instance.ServerController.IsAtOwnPlayer) {
            StartCoroutine(villagerTokenNumberAnim.AnimateChangeCo(newAmount));
        }
    }
}
