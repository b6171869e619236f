/*
 * Sends the text typed into the input field to the guild create endpoint as the guild name. When
 * the request succeeds, it opens the guild window with the returned guild data.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIFrameWindowCreateGuild : GUIFrameWindow
{
	public InputField inputField;
	public Button acceptButton;

	public override void Awake()
	{
		acceptButton.onClick.AddListener(AcceptButtonClickedHandler);
		base.Awake();
	}

	void AcceptButtonClickedHandler()
	{
		WWWForm form = new WWWForm();
		form.AddField("name", inputField.text);

		ServerRequest<GuildData> request = new ServerRequest<GuildData>("social/guilds/create");
		request.subkey = "guild";
		request.form = form;
		request.positiveAction = (GuildData data) =>
		{
			Singleton<GUIController>.Instance.frames.guildWindow.ShowWithGuildData(data);
		};

		request.Send();
	}
}
