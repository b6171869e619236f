/*
 * One reusable scroll-list row filled from player, leaderboard or guild data. Each SetData
 * overload writes its fields into the same texts and icons and then calls ResetButtonAction, so a
 * recycled row never keeps the click action of the item it showed before. Player and leaderboard
 * rows store the player id in EntryID and load the main icon through SetWebIcon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollListEntry : MonoBehaviour
{
    public Text MainText;
    public Image MainIcon;

    public Text SecondaryText;
    public Image SecondaryIcon;

    public Text TertiaryText;

    public Button InteractButton;

    public int EntryID
    {
        get;
        private set;
    }

    void Destroy()
    {
        InteractButton.onClick.RemoveAllListeners();
    }

    public void SetData(PlayerData data, UnityAction buttonAction = null)
    {
        EntryID = data.id;

        MainText.text = data.username;
        SetWebIcon(MainIcon.sprite, data.avatar_url);

        ResetButtonAction(buttonAction);
    }

    /// <summary>
    /// The local player's own row is bolded with rich text and its button disabled, so the row does
    /// not offer a visit to oneself. Rank and amount use "N0" grouping, for example 12345 becomes
    /// "12,345", depending on the culture.
    /// </summary>
    public void SetData(LeaderboardData data, UnityAction buttonAction = null)
    {
        EntryID = data.PlayerId;

        SetWebIcon(MainIcon.sprite, string.Empty);

        MainText.text = data.rank.ToString("N0");
        if (data.PlayerId == GameMaster.Instance.UserConfig.ServerData.account_id)
        {
            SecondaryText.text = "<b>" + data.PlayerName + "</b>";
            InteractButton.interactable = false;
        }
        else
        {
            SecondaryText.text = data.PlayerName;
            InteractButton.interactable = true;
        }
        TertiaryText.text = data.amount.ToString("N0");
        SecondaryIcon.sprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_" + data.rankType);

        ResetButtonAction(buttonAction);
    }

    public void SetData(GuildData data, UnityAction buttonAction = null)
    {
        // Joining is enabled only while there is room: 19/20 enables the button, 20/20 disables
        // it. TertiaryText shows the same pair as "19/20".
        InteractButton.interactable = data.member_count < data.members_counter;

        MainText.text = data.name;
        SecondaryText.text = data.level.ToString("N0");
        TertiaryText.text = data.member_count + "/" + data.members_counter;

        MainIcon.sprite = GameMaster.Instance.AssetBundleManager.GetGuildIconForLevel(data.level);

        ResetButtonAction(buttonAction);
    }

    /// <summary>
    /// RemoveAllListeners clears only the listeners added in code, so listeners set in the
    /// Inspector stay. A null action leaves the button with no code listener.
    /// </summary>
    void ResetButtonAction(UnityAction buttonAction = null)
    {
        InteractButton.onClick.RemoveAllListeners();

        if (buttonAction != null)
            InteractButton.onClick.AddListener(buttonAction);
    }

    /// <summary>
    /// Without a given loading sprite, the default avatar asset is used; the callback later swaps
    /// in the downloaded image.
    /// </summary>
    void SetWebIcon(Sprite toBeSet, string url, Sprite loadingSprite = null)
    {
        if (loadingSprite == null)
            loadingSprite = GameMaster.Instance.AssetBundleManager.GetResourceForAssetID<Sprite>("spr_default_avatar_DUMMY");

        // The loading sprite shows on MainIcon until the downloaded image replaces it.
        MainIcon.sprite = loadingSprite;
        ResourceLoader.LoadWebImage(this, url, delegate (Sprite image)
        {
            MainIcon.sprite = image;
        });
    }
}
