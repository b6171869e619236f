/*
 * Tutorial frame that shows the given body text. CloseDialog hides it as the GUI controller's
 * current frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIFrameWindowTutorial : GUIFrame
{

	public Text BodyText;

	public override void Awake()
	{
		base.Awake();
	}

    public void Show(string text)
    {
        BodyText.text = text;
        Show();
    }

	public void CloseDialog()
	{
		Singleton<GUIController>.Instance.HideCurrentFrame();
	}

    public override void Hide()
    {
        base.Hide();
    }

}
