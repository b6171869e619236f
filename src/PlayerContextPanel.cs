/*
 * A small popup placed above a player or guild-member row, offering visit, kick and promote or
 * demote actions. BasicShow holds the shared state: clicking the same player again hides the
 * popup, while a different player moves it above the new row and restarts the auto-hide timer in
 * closeRoutine. The guild overload shows kick and promote only when the local member is an admin,
 * and rewires the promote button to promote or demote depending on the target. Each action posts
 * the target's user_id to a guild route and reloads the guild window when the request succeeds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerContextPanel : MonoBehaviour
{
	public Button PromoteButton;
	private Text promoteButtonText;
	public Button KickButton;
	public Button VisitButton;
	public float TimeUntilHide = 2f;

	private Coroutine closeRoutine;
	private PlayerData curPlayer;

	/// <summary>
	/// Hide runs first so the panel starts inactive with no current player, and the first Show
	/// counts as a new player.
	/// </summary>
	void Awake()
	{
		Hide();

		promoteButtonText = PromoteButton.GetComponentInChildren<Text>(true);

		KickButton.onClick.AddListener(KickPlayer);
		VisitButton.onClick.AddListener(VisitPlayer);
	}

	public void Show(PlayerData playerData, RectTransform position)
	{
		if (BasicShow(playerData, position))
		{
			KickButton.gameObject.SetActive(false);
			PromoteButton.gameObject.SetActive(false);
			VisitButton.gameObject.SetActive(true);
		}
	}

	public void Show(GuildMemberData memberData, RectTransform position)
	{
		if (BasicShow(memberData, position))
		{
			if (Singleton<GUIController>.Instance.frames.guildWindow.OwnMemberData.is_admin)
			{
				KickButton.gameObject.SetActive(true);
				PromoteButton.gameObject.SetActive(true);
				VisitButton.gameObject.SetActive(true);
			}
			else
			{
				KickButton.gameObject.SetActive(false);
				PromoteButton.gameObject.SetActive(false);
				VisitButton.gameObject.SetActive(true);
			}

			// Removing the opposite handler before adding one keeps the button from running both
			// promote and demote.
			if (memberData.is_admin)
			{
				promoteButtonText.text = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_demote_member");
				PromoteButton.onClick.RemoveListener(PromotePlayer);
				PromoteButton.onClick.AddListener(DemotePlayer);
			}
			else
			{
				promoteButtonText.text = GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_promote_member");
				PromoteButton.onClick.RemoveListener(DemotePlayer);
				PromoteButton.onClick.AddListener(PromotePlayer);
			}
		}
	}

	/// <summary>
	/// Returns false when the same player is shown twice, which acts as a toggle that closes the
	/// panel. The object is activated before StartCoroutine because Unity cannot start coroutines
	/// on an inactive object.
	/// </summary>
	bool BasicShow(PlayerData data, RectTransform position)
	{
		if (closeRoutine != null)
		{
			StopCoroutine(closeRoutine);
			closeRoutine = null;
		}
		if (curPlayer == null || data.id != curPlayer.id)
		{
			gameObject.SetActive(true);
			closeRoutine = StartCoroutine(HideDelayed());
		}
		else
		{
			Hide();
			return false;
		}

		curPlayer = data;
		Vector3 pos = gameObject.transform.position;

		pos.x = position.position.x;
		// sizeDelta is in canvas units, so it is scaled to place the panel above the row: a
		// 40-unit row at scale 1.5 gives 60 units above the row's position.
		pos.y = position.position.y + position.sizeDelta.y * Singleton<GUIController>.Instance.Canvas.scaleFactor;
		gameObject.transform.position = pos;

		return true;
	}

	IEnumerator HideDelayed()
	{
		yield return new WaitForSeconds(TimeUntilHide);
		Hide();
	}

	/// <summary>
	/// Clears curPlayer, so the next Show of any player counts as new and the action handlers do
	/// nothing until then.
	/// </summary>
	public void Hide()
	{
		if (closeRoutine != null)
		{
			StopCoroutine(closeRoutine);
			closeRoutine = null;
		}

		gameObject.SetActive(false);
		curPlayer = null;
	}

	void PromotePlayer()
	{
		if (curPlayer != null)
		{
			// The name is copied because Hide clears curPlayer right after Send, before the
			// success callback can run.
			string playerName = curPlayer.username;

			ServerRequest request = new ServerRequest("social/guilds/appoint");
			WWWForm requestForm = new WWWForm();
			requestForm.AddField("user_id", curPlayer.id);
			request.form = requestForm;
			request.positiveAction += delegate ()
			{
				Debug.Log("Successfully promoted " + playerName);
				GUIController.Instance.frames.guildWindow.ReloadGuildData();
			};

			request.Send();
		}
		Hide();
	}

	void DemotePlayer()
	{
		if (curPlayer != null)
		{
			string playerName = curPlayer.username;

			ServerRequest request = new ServerRequest("social/guilds/dismiss");
			WWWForm requestForm = new WWWForm();
			requestForm.AddField("user_id", curPlayer.id);
			request.form = requestForm;
			request.positiveAction += delegate ()
			{
				Debug.Log("Successfully demoted " + playerName);
				GUIController.Instance.frames.guildWindow.ReloadGuildData();
			};

			request.Send();
		}

		Hide();
	}

	void KickPlayer()
	{
		if (curPlayer != null)
		{
			string playerName = curPlayer.username;

			ServerRequest request = new ServerRequest("social/guilds/kick");
			WWWForm requestForm = new WWWForm();
			requestForm.AddField("user_id", curPlayer.id);
			request.form = requestForm;
			request.positiveAction += delegate ()
			{
				Debug.Log("Successfully kicked " + playerName);
				GUIController.Instance.frames.guildWindow.ReloadGuildData();
			};

			request.Send();
		}
	}

	/// <summary>
	/// Does nothing once the panel is hidden, because curPlayer is null then.
	/// </summary>
	void VisitPlayer()
	{
		if (curPlayer != null)
			GameMaster.Instance.GameStateManager.VisitPlayer(curPlayer.id);
	}
}
