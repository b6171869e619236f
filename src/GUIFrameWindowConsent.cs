/*
 * Holds a consent prompt that the GUIController receives through InjectToGUI. ChangeConfig sets
 * the body text. "Confirm" shows the terms group with the confirm button, and "YesNo" shows the
 * accept and reject group. Any other type leaves the layout unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GUIFrameWindowConsent : GUIFrameWindow
{
    public Button AcceptButton;
    public Button RejectButton;
    public Button ConfirmButton;
    public GameObject ButtonGroup;
    public GameObject TermsGroup;
    public Text ContentText;

    public void ChangeConfig(string type, string text)
    {
        ContentText.text = text;
		switch(type)
        {
            case "Confirm":
                ButtonGroup.SetActive(false);
                TermsGroup.SetActive(true);
                ConfirmButton.gameObject.SetActive(true);
                break;
            case "YesNo":
                ButtonGroup.SetActive(true);
                TermsGroup.SetActive(false);
                ConfirmButton.gameObject.SetActive(false);
                break;
        }

        // All three buttons lose their listeners on every change, so callers must add handlers
        // after calling ChangeConfig.
        AcceptButton.onClick.RemoveAllListeners();
        RejectButton.onClick.RemoveAllListeners();
        ConfirmButton.onClick.RemoveAllListeners();
    }

    public void InjectToGUI()
    {
        Singleton<GUIController>.Instance.InjectConsentWindow(this);
    }
}
