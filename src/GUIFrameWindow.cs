/*
 * Base for modal windows. Show makes the window the GUIController's current frame, shows the dim
 * frame, optionally broadcasts "windowOpened" and then shows itself. Hide runs these steps in
 * reverse order.
 */
using UnityEngine;

using TMPro;

public class GUIFrameWindow : GUIFrame
{
	public TextMeshProUGUI title;
    protected bool sendOpenCloseMessages = true;

	public override void Show ()
    {
		// Both GUIController steps are skipped when no instance exists.
		if(Singleton<GUIController>.Instance != null)
        {
			Singleton<GUIController>.Instance.SetCurrentFrame (this);
			Singleton<GUIController>.Instance.frames.dimFrame.Show ();
		}

        if(sendOpenCloseMessages)
        {
			Messenger.Broadcast("windowOpened");
		}

		base.Show();
	}

	public override void Hide ()
    {
		base.Hide ();

        if(Singleton<GUIController>.Instance != null)
        {
			Singleton<GUIController>.Instance.frames.dimFrame.Hide ();
		}

        if(sendOpenCloseMessages)
        {
			Messenger.Broadcast("windowClosed");
		}
	}

    public override void HideInstant()
    {
        base.HideInstant();
    }
}
