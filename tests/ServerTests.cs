using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The server stand-in answers the client's own requests in the shapes the client reads.</summary>
public class ServerTests
{
    /// <summary>
    /// The subkey picks the part of the answer that is read as T. On a negative answer result stays
    /// default(T), so a refused route shows up in the caller as 0 or null and fails there, not
    /// here.
    /// </summary>
    static T Get<T>(string route, string subkey, WWWForm form = null)
    {
        T result = default(T);
        bool answered = false;
        ServerRequest<T> request = new ServerRequest<T>(route);
        request.subkey = subkey;
        request.form = form;
        // Both callbacks set answered, so the wait ends on success and on refusal alike.
        request.positiveAction = data => { result = data; answered = true; };
        request.negativeAction = response => answered = true;
        request.Send();
        Play.Until(() => answered);
        return result;
    }

    [Fact]
    public void RoutesOfEachPartAnswerTheClientsShapes()
    {
        Play.ToVillage();
        GameServer.Account account = Play.Account();

        WWWForm place = new WWWForm();
        place.AddField("placed_object[asset_id]", account.Buildings[0].asset_id);
        place.AddField("placed_object[grid_pos_x]", 3);
        place.AddField("placed_object[grid_pos_z]", 4);
        // The id the place route returns is the key the buildings list is searched by, so
        // placement and listing have to agree on ids.
        int id = Get<int>("gamestate/buildings/place", "building/id", place);
        List<BuildingServerData> buildings = Get<List<BuildingServerData>>("gamestate/buildings", "placed_objects");
        // If the id is not in the list, Find returns null and the next line fails with a null
        // reference instead of a mismatch.
        BuildingServerData placed = buildings.Find(b => b.id == id);
        Assert.Equal(3, placed.grid_pos_x);
        Assert.Equal(4, placed.grid_pos_z);

        Dictionary<string, List<QuestServerData>> quests = Get<Dictionary<string, List<QuestServerData>>>("gamestate/quests", "quest_list");
        Assert.NotEmpty(quests["standard_quest"]);
        Assert.NotEmpty(Get<List<PlayerData>>("social/friends", "friend_list"));
        Assert.Equal(account.Id, Get<GuildMemberData>("accounts/info/" + account.Id, "user").id);
        Assert.Equal(account.Inventory["soft"], Get<Dictionary<string, BalancingItem>>("gamestate/inventory", "inventory")["soft"].amount);
    }

    [Fact]
    public void RefusedLoginIsAnsweredWithoutDroppingTheToken()
    {
        Play.ToVillage();
        ServerResponse refused = null;
        WWWForm form = new WWWForm();
        form.AddField("email", "nobody@example.com");
        form.AddField("password", "wrong");
        ServerRequest<UserConfigServerData> request = new ServerRequest<UserConfigServerData>("accounts/login/email");
        request.form = form;
        request.negativeAction = response => refused = response;
        request.Send();
        // Only the negative callback is set, so this wait ends only when the login is refused.
        Play.Until(() => refused != null);
        Assert.False(refused.status);
        Assert.Equal(Play.Account().Token, PlayerPrefs.GetString("auth_token"));
    }
}
