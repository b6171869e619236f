/*
 * Represents a clickable reward that passes its contents to the player when claimed. Init copies
 * the earn list, adds the item itself, and wires the button either to a server-checked automated
 * collection or to the owning building's collect-all. CollectItem takes effect once: currency and
 * XP fly to the HUD as orbs, other goods go straight to the inventory, then listeners and the
 * pickup sound are notified and the object is destroyed a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class Collectable : Selectable {

    public List<BalancingRequirement> EarnRequirements { get; private set; }

    [HideInInspector]
    public BuildingController building;

    private string asset_ID;

    private Button buttonComponent;
    public Image imageComponent;

    public bool IsAutomatedProductionCollectable = false;

    public event Action OnCollect;
    public bool IsCollected { get; private set; }


    public void Init(string asset_ID, List<BalancingRequirement> earnRequirements, BuildingController building) {
        this.building = building;



        buttonComponent = GetComponent<Button>();
        buttonComponent.onClick.AddListener(
            () =>
            {
                if (interactable) {
                    if (this.IsAutomatedProductionCollectable) {
                        CollectAutomatedItem();
                    }
                    else {
                        building.CollectAllGoods(false,false);
                    }
                }
            }
        );

        this.asset_ID = asset_ID;
        // The caller's list is copied so appending below leaves it untouched; it must not be null.
        EarnRequirements = new List<BalancingRequirement>(earnRequirements.Count);
        foreach (var req in earnRequirements) {
            EarnRequirements.Add(req);
        }
        // The collectable's own asset counts as one unit earned, e.g. an asset "wood" adds a
        // "wood" x1 entry beside any other rewards.
        EarnRequirements.Add(new BalancingRequirement { reference = asset_ID, amount = 1 });


        // The "idle" ID reuses the "spr_soft" sprite.
        imageComponent.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + (asset_ID == "idle" ? "soft" : asset_ID));

    }


    private void CollectAutomatedItem() {

        // Stops with no local change when the server call reports failure.
        if (!Singleton<GUIController>.Instance.frames.buildingProductionWindow.MayorSlot.CollectAutomatedProcessOnServer()) {
            return;
        }

        CollectItem();
        building.CollectMayorSlotCollectable();
    }

    public void CollectItem() {

        // IsCollected turns repeated clicks or calls into no-ops.
        if (IsCollected == false && interactable == true) {
            IsCollected = true;


            if (EarnRequirements != null) {
                foreach (var req in EarnRequirements) {
                    // These three are credited by the orb when it reaches the HUD; away from the
                    // player's own town they are neither animated nor added here.
                    if (req.reference == "soft" || req.reference == "xp" || req.reference == "hard") {
                        if (GameMaster.Instance.ServerController.IsAtOwnPlayer) {
                            OrbFactory.CreateCollectionOrb(req, transform.position);
                        }
                    }
                    else {
                        GameMaster.Instance.Inventory.Add(req);
                    }


                    if (GameMaster.Instance.ServerController.IsAtOwnPlayer) {
                        if (req.reference == "soft") {
                            SpawnFX("fx_coins_pickup");
                        }
                        else if (req.reference == "xp") {
                            SpawnFX("fx_xp_pickup");
                        }
                    }


                }
            }

            if (OnCollect != null) {
                OnCollect();
            }
            // AudioManager chooses the pickup sound from this asset ID.
            Messenger.Broadcast<string>("pickUp", asset_ID);
            GetComponent<Animator>().SetTrigger("CLAIM");
            // The delay lets the CLAIM animation play; the string must match the DestroyDelayed
            // method name.
            Invoke("DestroyDelayed", 1f);
        }
    }

    void DestroyDelayed() {
        Destroy(gameObject);
    }

    void SpawnFX(string fx) {
        GameObject particlesObject = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<GameObject>("pref_" + fx);

        if (particlesObject != null) {
            // Effects appear five units above the building centre, not at the collectable.
            Instantiate(particlesObject, building.Center + Vector3.up * 5, Quaternion.identity);
        }
        else {
            Debug.LogWarning("Could not spawn effect: " + fx);
        }
    }
}
