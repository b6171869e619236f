/*
 * Turns a button into a two-click confirm. The first click arms it, sets the animator's
 * confirmation bool and schedules a jump trigger; a second click on the button raises
 * OnConfirmedClick. While armed, a coroutine watches for mouse presses anywhere and disarms on one
 * outside the button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AdditionalConfirmButton : MonoBehaviour
{
    public event System.Action OnConfirmedClick;
    public Button ButtonComponent { get; private set; }
    public Text ButtonText;
    private Animator anim;
    private const string animatorBool = "CONFIRMATION";
    private const string animatorJumpingTrigger = "JUMPING";
    private bool waitingForConfirm;
    public float JumpingDelay = 0.5f;

    void Awake()
    {
        ButtonComponent = GetComponent<Button>();
        anim = GetComponent<Animator>();
        ButtonComponent.onClick.AddListener(ButtonClick);
    }

    void ButtonClick()
    {
        if (waitingForConfirm)
        {
            if (OnConfirmedClick != null)
                OnConfirmedClick();

            waitingForConfirm = false;
        }
        else
        {
            waitingForConfirm = true;
            StartCoroutine(ListenForGlobalClick());
            // StartJumping runs after JumpingDelay seconds and does nothing if the button was
            // disarmed in the meantime.
            Invoke("StartJumping", JumpingDelay);
        }
        
        if(anim.isActiveAndEnabled)
            anim.SetBool(animatorBool, waitingForConfirm);
    }

    IEnumerator ListenForGlobalClick()
    {
        while (waitingForConfirm)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // A press inside the button ends the watch without resetting, leaving that click
                // to ButtonClick.
                if (RectTransformUtility.RectangleContainsScreenPoint((RectTransform)transform, Input.mousePosition))
                    break;

                // ResetState clears waitingForConfirm, so the loop exits here without yielding.
                ResetState();
            }
            else
            {
                yield return null;
            }
        }
    }

    void StartJumping()
    {
        if(waitingForConfirm)
            anim.SetTrigger(animatorJumpingTrigger);
    }

    public void ResetState()
    {
        waitingForConfirm = false;
        if (anim.isActiveAndEnabled)
            anim.SetBool(animatorBool, waitingForConfirm);
    }

}
