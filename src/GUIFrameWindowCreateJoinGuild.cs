/*
 * A small menu window with two buttons. One opens the frame for creating a guild and the other
 * opens the frame for finding a guild to join.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIFrameWindowCreateJoinGuild : GUIFrameWindow
{
	public Button createGuildButton;
	public Button joinGuildButton;

	public override void Awake()
	{
		createGuildButton.onClick.AddListener(CreateGuildHandler);
		joinGuildButton.onClick.AddListener(JoinGuildHandler);

		base.Awake();
	}

	void CreateGuildHandler()
	{
		Singleton<GUIController>.Instance.frames.createGuild.Show();
	}

	void JoinGuildHandler()
	{
		Singleton<GUIController>.Instance.frames.joinGuild.Show();
	}
}
