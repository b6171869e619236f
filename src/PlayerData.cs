/// <summary>
/// Player records from the server. The defaults of -1 and UNDEFINED mark fields the JSON left out,
/// and also a null founder.
/// </summary>
public class PlayerData
{
    public string avatar_url;
    public int id = -1;
    public int level = -1;
    public string username = "UNDEFINED";
}

public class VisitPlayerData : PlayerData
{
    public int gift_pickups_left { get; set; }
}


public class GuildMemberData : PlayerData
{
    public string guild_status;
    public string status;
    public bool is_admin;
}
