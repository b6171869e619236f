/*
 * Credits window that turns its mask on at Start. Each Show resets the auto-scroller and starts
 * it, and Hide stops it before hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIFrameWindowCredits : GUIFrameWindow
{

    public Mask mask;
    public CreditsAutoScroller creditsAutoScroll;
    
    public override void Start()
    {
        base.Start();

        mask.enabled = true;
    }

    public override void Show()
    {
        base.Show();

        creditsAutoScroll.ResetScroll(true);
        creditsAutoScroll.StartAutoScroll();
    }

    public override void Hide()
    {
        creditsAutoScroll.StopAutoScroll();

        base.Hide();
    }
}
