/*
 * Holds the JSON shapes for a neighbourhood and its members, plus the calls that change
 * membership. Json.NET fills GuildData from the server's data object and uses NullablePlayerData
 * so that a null founder becomes a placeholder PlayerData rather than null. GuildInteractions
 * builds ServerRequest objects, sets their callbacks and sends them through ServerController. Its
 * Show methods open a yes/no confirmation dialog whose buttons lead to these requests.
 */
using System;
using Facebook.MiniJSON;
using Newtonsoft.Json;
using UnityEngine.Events;
using UnityEngine;

[Serializable]
public class GuildData
{
    public int id;
    public string name;
    public int level;
    public DateTime created_at;
    public int xp;
    /// <summary>
    /// A JSON null founder becomes a PlayerData with id -1, level -1 and username UNDEFINED, so
    /// code reading founder.username never meets a null founder.
    /// </summary>
    [JsonConverter(typeof(NullablePlayerData))]
    public PlayerData founder;
    public int member_count;
    public int members_counter;
    public GuildMemberData[] member_list;
}

public class NullablePlayerData : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
    }

    /// <summary>
    /// A token that is not null is deserialized as an ordinary PlayerData by the same serializer,
    /// so its settings still apply.
    /// </summary>
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        //test for null value
        if (reader.TokenType == JsonToken.Null)
            return new PlayerData();

        //pass to normal deserializer
        return serializer.Deserialize(reader, typeof(PlayerData));
    }

    public override bool CanConvert(Type objectType)
    {
        return false;
    }
}

/// <summary>
/// Same fields as GuildData, plus the rank value sent by the server.
/// </summary>
public class RankedGuildData : GuildData
{
    public int rank;
}

/// <summary>
/// Server calls and dialogs for neighbourhood membership. A negativeAction passed in, null when
/// left out, replaces the default error printer in ServerRequest.
/// </summary>
public static class GuildInteractions
{
    public static void Leave()
    {
        // Passing null removes the default error printer, so a failed leave only shows up as
        // ServerController's warning.
        GuildInteractions.Leave(null, null);
    }

    public static void Leave(UnityAction positiveAction, UnityAction<ServerResponse> negativeAction = null)
    {
        var serverRequest = new ServerRequest("social/guilds/leave");
        serverRequest.positiveAction = positiveAction;
        serverRequest.negativeAction = negativeAction;
        // The leave call carries no form, so fakePost makes it a POST with a dummy field.
        serverRequest.fakePost = true;
        serverRequest.Send();
    }

    public static void LoadGuildData(UnityAction<GuildData> positiveAction, UnityAction<ServerResponse> negativeAction = null)
    {
        // The typed request deserializes the data.guild object into GuildData before
        // positiveAction runs.
        var serverRequest = new ServerRequest<GuildData>("social/guilds/own");
        serverRequest.subkey = "guild";
        serverRequest.positiveAction = positiveAction;
        serverRequest.negativeAction = negativeAction;
        serverRequest.Send();
    }

    public static void ShowInvitationDialog(GuildData invitationGuild)
    {
        // Yes accepts the invitation. No resolves to the parameterless Leave, so declining also
        // sends the leave request.
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(
            GUIFrameWindowConfirmation.WindowType.YesNo, 
            GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_invitation_header"),
            string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_invitation_body"), invitationGuild.name), 
            () => GuildInteractions.AcceptGuildInvite(invitationGuild), 
            GuildInteractions.Leave);
    }

    public static void ShowPendingDialog(GuildData pendingGuild)
    {
        // Yes sends the leave request, which withdraws the pending application. No has no action
        // attached.
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(GUIFrameWindowConfirmation.WindowType.YesNo, 
            GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_pending_header"),
            string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_pending_body"), pendingGuild.name), 
            GuildInteractions.Leave, null);
    }

    public static void AcceptGuildInvite(GuildData acceptedGuild, UnityAction<ServerResponse> negativeAction = null)
    {
        ServerRequest serverRequest = new ServerRequest("social/guilds/accept");
        serverRequest.fakePost = true;
        // On success only a localized confirmation naming the guild is shown. The accepted guild
        // data is not loaded again here.
        serverRequest.positiveAction = 
            () => Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(
            GUIFrameWindowConfirmation.WindowType.Accept, string.Empty,
            string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_invitation_successful"), acceptedGuild.name), null, null);
        serverRequest.negativeAction = negativeAction;
        serverRequest.Send();
    }

    public static void ShowJoinRequestDialog(GuildMemberData memberData)
    {
        Singleton<GUIController>.Instance.frames.confirmationDialoge.Show(
            GUIFrameWindowConfirmation.WindowType.YesNo, 
            GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_join_request_header"),
            string.Format(GameMaster.Instance.LocaManager.GetLocalisedString("gui", "neighbourhood_join_request_body"), memberData.username), 
            () => GuildInteractions.AcceptJoinRequest(memberData), null);

    }

    public static void AcceptJoinRequest(GuildMemberData memberData)
    {
        ServerRequest serverRequest = new ServerRequest("social/guilds/approve");
        WWWForm form = new WWWForm();
        // The server identifies the applicant by the member's id from PlayerData. A form is set,
        // so fakePost is not needed.
        form.AddField("user_id", memberData.id);
        serverRequest.form = form;
        serverRequest.positiveAction = 
            () => Debug.Log("Successfully accepted join request of " + memberData.username + ".");
        // This handler replaces the default printer, so server error details are not printed for a
        // failed approval.
        serverRequest.negativeAction = 
            response => Debug.LogError("Failed to accept join request");

        serverRequest.Send();
    }

}
