/*
 * Lists guild members in a pooled scroll list and opens a member info panel or a join-request
 * dialog on click. UpdateDisplay reads the own member data from the guild window, so that must be
 * set first. Admins see pending join requests and get an active invite button, while others see
 * only active members.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
//this class is a child of GUIFrame is spans the window and blocks the background of the game...

public class GUIFrameDrawerGuildMembers : GUIFrame
{
	public ImageTextItem DummyMember;
	public Transform MemberContent;
	public Button InviteButton;
	public PlayerContextPanel MemberInfo;

	ItemPool<ImageTextItem, GuildMemberData> memberPool;

	public override void Awake ()
	{
		memberPool = new ItemPool<ImageTextItem,GuildMemberData>(DummyMember, MemberContent, 5);
		memberPool.PreFill (5);
		memberPool.ItemModifiers += this.SetMemberData;
		memberPool.HideAll ();


		InviteButton.onClick.AddListener(Singleton<GUIController>.Instance.frames.inviteToGuild.Show);

		base.Awake ();
	}

	public void UpdateDisplay(GuildMemberData[] memberData){
		MemberInfo.Hide ();
		var openMembers = new List<GuildMemberData>();

		//only include users that have accepted the invite, and for an admin the join requests
		bool isAdmin = Singleton<GUIController>.Instance.frames.guildWindow.OwnMemberData.is_admin;
		// A null array counts as empty for filtering, but then the pool is not refilled, and the
		// previous list stays shown.
		foreach(var m in memberData ?? new GuildMemberData[0]){
			// E.g. pending is listed only for admins, and any status other than active or pending
			// is never listed.
			if(m.status == "active" || (isAdmin && m.status == "pending")){
				openMembers.Add(m);
			}
		}

		if (memberData != null) {
			memberPool.FillPool(openMembers);
		}

		InviteButton.interactable = isAdmin;
	}

	public override void Hide ()
	{
		base.Hide ();
		MemberInfo.Hide ();
	}

	private void SetMemberData (ImageTextItem memberItem, GuildMemberData memberData)
	{
		memberItem.text.text = memberData.username;
		memberItem.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite> ("spr_default_avatar_DUMMY");

		if (!string.IsNullOrEmpty (memberData.avatar_url)) {
			ResourceLoader.LoadWebImage (this, memberData.avatar_url, delegate(Sprite image) {
				memberItem.image.sprite = image;
			}, null); //load avatar from web
		} else {
			Debug.LogWarning ("Avatar URL of user " + memberData.username + " is empty");
		}

		// Cleared because pooled items keep the listeners of earlier members.
		memberItem.buttonComponent.onClick.RemoveAllListeners ();

		// Pending entries open the join-request dialog, the own member entry gets no click action,
		// and the others open the info panel.
		if (memberData.status == "pending") {
			memberItem.buttonComponent.onClick.AddListener (() => GuildInteractions.ShowJoinRequestDialog (memberData));
		}
		else if (memberData != Singleton<GUIController>.Instance.frames.guildWindow.OwnMemberData){ // don't send request on self
			memberItem.buttonComponent.onClick.AddListener (delegate() {
				MemberInfo.Show(memberData, memberItem.transform as RectTransform);
			});
		}

	}
}
