/*
 * Runs a purchase: set the requirement lists, callbacks and header, then call Execute. Execute
 * checks the inventory and either confirms and pays or explains what is missing. When the only
 * shortfall is soft currency it offers to convert hard currency through a store request before
 * paying; when only hard currency is missing it points to the shop; otherwise it just lists the
 * gap. Each completed payment runs serverAction, deducts the give requirements locally, then calls
 * positiveAction, while declines route to negativeAction.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using System;

public class InventoryPayment {

    /// <summary>
    /// Resources the payment consumes.
    /// </summary>
    public List<BalancingRequirement> giveRequirements;
    /// <summary>
    /// Resources the player must own but does not spend.
    /// </summary>
    public List<BalancingRequirement> haveRequirements;
    public UnityAction positiveAction;
    public UnityAction negativeAction;
    
    /// <summary>
    /// Called just before the local deduction whenever a payment goes through.
    /// </summary>
    public UnityAction serverAction;

    public string headerText = "UNDEFINED";
    public bool showConfirmationDialoge = true;
    public UnityAction<int> OnSpentHardForSoftAction;

    public void Execute() {
        List<BalancingRequirement> missingGiveRequirements;
        List<BalancingRequirement> missingHaveRequirements = null;
        bool checkGive = GameMaster.Instance.Inventory.CheckGiveRequirements(giveRequirements, out missingGiveRequirements);
        // Short-circuits: when the give check fails the have list is not checked and stays null.
        bool checkHave = checkGive && GameMaster.Instance.Inventory.CheckHaveRequirements(haveRequirements, out missingHaveRequirements);
        if (checkGive && checkHave)
            PaymentSufficient();
        else
            PaymentInsufficient(missingGiveRequirements, missingHaveRequirements);
    }

    void PaymentSufficient() {
        string requirementsString = string.Empty;
        foreach (BalancingRequirement r in giveRequirements) {
            BalancingAsset giveRequirementAsset;
            // Only references known to the balancing data appear in the confirmation text, joined
            // by commas, e.g. "50 Coins, 3 Wood".
            if (GameMaster.Instance.Balancing.asset_ids.TryGetValue(r.reference, out giveRequirementAsset)) {
                if (requirementsString != string.Empty)
                    requirementsString += ", ";
                requirementsString += r.amount + " " + GameMaster.Instance.LocaManager.GetLocalisedString("goods", r.reference);
            }
        }

        string payString = string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("#gui.dialoge_payment_confirmation_text"), requirementsString);

        if (showConfirmationDialoge) {
            Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.YesNo, headerText, payString, () => {
                ExecutePaymentServerAndLocal(giveRequirements);
                // positiveAction is invoked without a null check, so it must be set before
                // Execute.
                positiveAction.Invoke();
            }, negativeAction);
        }
        else {
            ExecutePaymentServerAndLocal(giveRequirements);
            positiveAction.Invoke();
        }
    }


    void PaymentInsufficient(List<BalancingRequirement> failedGiveRequirements, List<BalancingRequirement> failedHaveRequirements) {
        // A conversion offer needs exactly one failed give requirement; two failures, even soft
        // plus hard, fall through to FailedMore.
        bool canBuySoft = failedGiveRequirements.Count == 1 && failedGiveRequirements[0].reference == "soft";
        bool canBuyHard = failedGiveRequirements.Count == 1 && failedGiveRequirements[0].reference == "hard";

        string missingString = string.Empty;


        if (failedGiveRequirements != null) {
            for (int i = 0; i < failedGiveRequirements.Count; i++) {
                if (i > 0)
                    missingString += " ";

                var failedGiveRequirement = failedGiveRequirements[i];
                if (failedGiveRequirement.reference.EndsWith("_token")) {
                    string templateMissingToken = GameMaster.Instance.LocaManager.GetLocalisedString("#gui.dialoge_payment_missing_building_token");
                    // Strips the suffix to get the building ID, e.g. "mill_token" becomes "mill",
                    // and the message shows how many of that building are available.
                    string buildingId = failedGiveRequirement.reference.Substring(0, failedGiveRequirement.reference.Length - "_token".Length);
                    missingString += string.Format(templateMissingToken, GameMaster.Instance.BuildingManager.GetAvailableCount(buildingId).ToString("N0"));
                }
                else {

                    string templateMissing = GameMaster.Instance.LocaManager.GetLocalisedString("#gui.dialoge_payment_missing_generic");
                    // Shows the shortfall, not the full price, e.g. needing 100 with 40 owned
                    // reads "60 x" followed by the localised name.
                    missingString += string.Format(templateMissing, (failedGiveRequirement.amount - GameMaster.Instance.Inventory[failedGiveRequirement.reference]).ToString("N0") + " x " + GameMaster.Instance.LocaManager.GetLocalisedString("goods", failedGiveRequirement.reference));

                }
            }
        }
        if (failedHaveRequirements != null) {
            foreach (BalancingRequirement failed in failedHaveRequirements) {
                // Have shortfalls show the raw reference rather than a localised name.
                missingString += (failed.amount - GameMaster.Instance.Inventory[failed.reference]).ToString("N0") + " " + failed.reference;
            }
        }

        if (canBuySoft)
            FailedSoft(failedGiveRequirements, missingString);
        else if (canBuyHard)
            FailedHard(failedGiveRequirements, missingString);
        else
            FailedMore(missingString);
    }

    void FailedSoft(List<BalancingRequirement> failedRequirements, string missingString) {
        string templateInstead = GameMaster.Instance.LocaManager.GetLocalisedString("#gui.dialoge_payment_instead_generic");
        string hardString = string.Empty;
        string softString = string.Empty;

        // Converts the soft shortfall to a hard price, then that price back to soft, so the dialog
        // shows the soft yield of the hard price rather than the bare shortfall.
        int calculatedSoftRequirementAmount = failedRequirements[0].amount - GameMaster.Instance.Inventory[failedRequirements[0].reference];
        BalancingRequirement calculatedHardRequirement = new BalancingRequirement { reference = "hard", amount = GermanTownHelper.GetHardFromSoft(calculatedSoftRequirementAmount) };
        BalancingRequirement calculatedSoftRequirement = new BalancingRequirement { reference = "soft", amount = GermanTownHelper.GetSoftFromHard(calculatedHardRequirement.amount) };
        hardString += calculatedHardRequirement.amount.ToString("N0") + " " + GameMaster.Instance.LocaManager.GetLocalisedString("goods", calculatedHardRequirement.reference);
        softString += calculatedSoftRequirement.amount.ToString("N0") + " " + GameMaster.Instance.LocaManager.GetLocalisedString("goods", calculatedSoftRequirement.reference);

        string instead = string.Format(templateInstead, hardString, softString);
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.YesNo, headerText, missingString + " " + instead, () =>
        {
            // Checked when the player confirms; without enough hard the shop opens and the
            // purchase is abandoned.
            if (GameMaster.Instance.Inventory.CheckGiveRequirement(calculatedHardRequirement)) {
                var request = new ServerRequest("store/buy_soft");
                var wwwForm = new UnityEngine.WWWForm();
                wwwForm.AddField("amount_hard", calculatedHardRequirement.amount);
                // Runs only after the store request succeeds: credits the bought soft, takes the
                // hard, then pays the original price, so the soft is in the inventory before it is
                // spent.
                request.positiveAction = () => {
                    BalancingRequirement softRequirement = new BalancingRequirement { amount = GermanTownHelper.GetSoftFromHard(calculatedHardRequirement.amount), reference = "soft" };
                    GameMaster.Instance.Inventory.ExecuteRequirement(softRequirement, false);
                    GameMaster.Instance.Inventory.ExecuteRequirement(calculatedHardRequirement, true);
                    ExecutePaymentServerAndLocal(giveRequirements);
                    if (OnSpentHardForSoftAction != null) {
                        // Reports how much hard the conversion cost.
                        OnSpentHardForSoftAction.Invoke(calculatedHardRequirement.amount);
                    }
                    positiveAction.Invoke();
                };
                request.form = wwwForm;
                request.Send();
            }
            else {
                Singleton<GUIController>.Instance.frames.shopWindow.ShowShop(false);
                if (negativeAction != null) {
                    negativeAction();
                }
            }

        }, negativeAction);
    }

    void FailedHard(List<BalancingRequirement> failedRequirements, string missingString) {
        string shop = GameMaster.Instance.LocaManager.GetLocalisedString("#gui.dialoge_payment_shop");
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.YesNo, headerText, missingString + " " + shop, () =>
                {
                    // Opening the shop does not complete the payment; positiveAction is not called
                    // on this path.
                    Singleton<GUIController>.Instance.frames.shopWindow.ShowShop(false);
                }, negativeAction);
    }

    void FailedMore(string missingString) {
        // A single Accept button, which runs negativeAction.
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.Accept, headerText, missingString, negativeAction, null);
    }

    void ExecutePaymentServerAndLocal(List<BalancingRequirement> giveRequirements) {

        // serverAction runs first and the local deduction follows as soon as it returns.
        if (serverAction != null)
            serverAction();

        GameMaster.Instance.Inventory.ExecuteRequirements(giveRequirements, true);
    }
}
