/*
 * Yes/No or Accept dialog that other windows open through Show(type, title, text, actions). Show
 * adds CloseDialog to the buttons of that type and attaches the caller's actions as one-shot
 * listeners. It then switches the button layout and disables the background close button. Hide
 * strips every listener and re-enables the background close button. Because of that, each Show
 * must wire the buttons again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIFrameWindowConfirmation : GUIFrameWindow
{
    /// <summary>
    /// Chooses the layout. YesNo shows the Yes and No buttons, and Accept shows only the Accept
    /// button.
    /// </summary>
    public enum WindowType
    {
        YesNo,
        Accept
    }

    public Text BodyText;
    public Button YesButton;
    public Button NoButton;
    public Button AcceptButton;

    /// <summary>
    /// Set by Show to YesButton for YesNo and to AcceptButton otherwise.
    /// </summary>
    [HideInInspector]
    public Button currentPositiveButton;

    public override void Awake()
    {
        YesButton.onClick.AddListener(CloseDialog);
        NoButton.onClick.AddListener(CloseDialog);
        AcceptButton.onClick.AddListener(CloseDialog);

        base.Awake();
    }

    void OnDestroy()
    {
        AcceptButton.onClick.RemoveAllListeners();
        YesButton.onClick.RemoveAllListeners();
        NoButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Re-adds CloseDialog for the buttons this type shows. This is needed because Hide removes all
    /// listeners, including the ones added in Awake.
    /// </summary>
    void SetListenerByType(WindowType type)
    {
        switch(type)
        {
		    case WindowType.YesNo:
                {
                    YesButton.onClick.AddListener(CloseDialog);
                    NoButton.onClick.AddListener(CloseDialog);
                }
                break;
		    case WindowType.Accept:
                {
                    AcceptButton.onClick.AddListener(CloseDialog);
                }

                break;
		    default:
				break;
		}
    }

    /// <summary>
    /// Order matters: close listeners come first, then texts, then the positive button and its
    /// actions, then the layout, and base Show last. For example, Show(YesNo, "Reset Player", text,
    /// ResetPlayer) makes Yes close the dialog and run ResetPlayer once, while No only closes it.
    /// </summary>
    public void Show(WindowType type, string title, string text, UnityAction positiveAction = null, UnityAction negativeAction = null)
    {
        SetListenerByType(type);

        this.title.text = title;
        BodyText.text = text;

        if(type == WindowType.YesNo)
        {
            currentPositiveButton = YesButton;

            if (positiveAction != null)
            {
                AddSaveButtonListener(YesButton, positiveAction);
            }
            // A negative action is used only for YesNo. Accept dialogs ignore negativeAction.
            if (type == WindowType.YesNo && negativeAction != null)
            {
                AddSaveButtonListener(NoButton, negativeAction);
            }
        }
        else
        {
            currentPositiveButton = AcceptButton;

            if (positiveAction != null)
            {
                AddSaveButtonListener(AcceptButton, positiveAction);
            }
        }
        
        SetDialogType(type);
        
        Show();
    }

    void SetDialogType(WindowType type)
    {
        switch (type)
        {
            case WindowType.Accept:

                YesButton.gameObject.SetActive(false);
                NoButton.gameObject.SetActive(false);

                AcceptButton.gameObject.SetActive(true);
                AcceptButton.interactable = true;
                break;
            case WindowType.YesNo:
                YesButton.gameObject.SetActive(true);
                YesButton.interactable = true;
                NoButton.gameObject.SetActive(true);
                NoButton.interactable = true;

                AcceptButton.gameObject.SetActive(false);
                break;
        }
        // With the background close button off, the dialog can be closed only through its buttons.
        // Hide turns the background close button back on.
        Singleton<GUIController>.Instance.backgroundCloseButton.interactable = false;
    }

    public void CloseDialog()
    {

        Singleton<GUIController>.Instance.HideCurrentFrame();
    }

    public override void Hide()
    {
        Singleton<GUIController>.Instance.backgroundCloseButton.interactable = true;

        // Clearing here also drops one-shot actions that were never pressed, so an earlier Show's
        // callbacks cannot fire in a later dialog.
        AcceptButton.onClick.RemoveAllListeners();
        YesButton.onClick.RemoveAllListeners();
        NoButton.onClick.RemoveAllListeners();

        base.Hide();
    }

    /// <summary>
    /// Wraps the listener so that it unregisters itself after its first invocation. newListener is
    /// declared first so the delegate can refer to itself when removing.
    /// </summary>
    public void AddSaveButtonListener(Button button, UnityAction listener)
    {
        UnityAction newListener = null;
        newListener = delegate
        {
            listener();
            button.onClick.RemoveListener(newListener);
        };
        button.onClick.AddListener(newListener);
    }
}
