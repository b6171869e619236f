using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;
//this class is a child of GUIFrame is spans the window and blocks the background of the game...

public class GUIFrameDrawer : GUIFrame
{
	/// <summary>
	/// Shared base for full-screen frames that register themselves as the current frame with
	/// GUIController.
	/// </summary>
	public override void Awake ()
	{
		base.Awake ();
	}

	public override void Show ()
	{
		if (Singleton<GUIController>.Instance != null) {
			Singleton<GUIController>.Instance.SetCurrentFrame (this);
		}
		base.Show ();
	}

    /// <summary>
    /// Shows this frame while leaving the current frame unchanged, so overlays don't close other
    /// windows.
    /// </summary>
    protected void ShowWithoutHidingOtherWindows()
    {
        base.Show();
    }

	public override void Hide ()
	{
		base.Hide ();
	}

	public override void HideInstant ()
	{
		base.HideInstant ();
	}
}
