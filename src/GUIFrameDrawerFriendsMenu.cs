/*
 * Drives the friends drawer: each Show requests the friend list from the server and refills a pool
 * of list items, binding each one to a name, an avatar and a click that opens the player panel.
 * Init syncs the guild button with the guild_token count and keeps it synced through Messenger
 * updates. The invite button opens a native share sheet with a localised message and the
 * configured share URL.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
//this class is a child of GUIFrame is spans the window and blocks the background of the game...

public class GUIFrameDrawerFriendsMenu : GUIFrameDrawer
{
	public ImageTextItem defaultItem;
	public Transform scrollViewContents;
	public PlayerContextPanel PlayerInfo;

	private ItemPool<ImageTextItem,PlayerData> friendPool;

	public Button InviteFriendButton, GuildButton;

	public override void Awake ()
	{
		// The pool starts with five hidden items and applies SetFriendData to each item it fills.
		friendPool = new ItemPool<ImageTextItem,PlayerData>(defaultItem, scrollViewContents, 5);
		friendPool.PreFill (5);
		friendPool.ItemModifiers += this.SetFriendData;
		friendPool.HideAll ();

		GuildButton.onClick.AddListener(Singleton<GUIController>.Instance.frames.guildWindow.Show);

		InviteFriendButton.onClick.AddListener(delegate {
			TryInviteFriend();
		});

		base.Awake ();
	}

	public void Init(){
		SetGuildButtonActive ("guild_token", GameMaster.Instance.Inventory ["guild_token"]);
		Messenger.AddListener<string,int> ("inventoryAbsoluteUpdate_guild_token", SetGuildButtonActive);
	}

	public override void Show ()
	{
		// The window shows at once; the list is refilled whenever the reply arrives.
		var request = new ServerRequest<List<PlayerData>> ("social/friends");
		request.subkey = "friend_list";
		request.positiveAction = delegate(List<PlayerData> friends) {
			// An empty friend list clears the pool; a null one leaves it as it was.
			if (friends != null) {
				friendPool.FillPool(friends);
			}
		};

		request.Send ();

		base.Show ();
	}

	public override void Hide ()
	{
		base.Hide ();
		PlayerInfo.Hide ();
	}

	private void SetFriendData (ImageTextItem friendItem, PlayerData playerData)
	{
		friendItem.text.text = playerData.username;
		// The default avatar is shown first and replaced when the web image arrives.
		friendItem.image.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite> ("spr_default_avatar_DUMMY");

		if (!string.IsNullOrEmpty (playerData.avatar_url)) {
			ResourceLoader.LoadWebImage (this, playerData.avatar_url, delegate(Sprite image) {
				friendItem.image.sprite = image;
			}, null); //load avatar from web
		} else {
			Debug.LogWarning ("Avatar URL of user " + playerData.username + " is empty");
		}

		// Pooled items are reused, so old click listeners are cleared before binding this friend.
		friendItem.buttonComponent.onClick.RemoveAllListeners ();
		friendItem.buttonComponent.onClick.AddListener (delegate() {
			PlayerInfo.Show (playerData, friendItem.transform as RectTransform);
		});
	}

	private void SetGuildButtonActive(string itemId, int amount){
		// At least one guild token is needed to show the guild button.
		GuildButton.gameObject.SetActive (amount >= 1);
	}

	void TryInviteFriend ()
	{
		ShareSheet shareSheet = new ShareSheet ();

		shareSheet.Text = GameMaster.Instance.LocaManager.GetLocalisedString ("gui", "social_invite_message");
		shareSheet.URL = GameMaster.Instance.ServerController.currentEnvironment.firebaseShareURI;
		// An empty exclusion list leaves every share option available.
		shareSheet.ExcludedShareOptions = new eShareOptions[]{ };


		NPBinding.UI.SetPopoverPointAtLastTouchPosition ();
		NPBinding.Sharing.ShowView (shareSheet, FinishedSharing);
	}

	void FinishedSharing (eShareResult _result)
	{
		Debug.Log (_result);
	}
}
