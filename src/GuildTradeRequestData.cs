/// <summary>
/// Holds one trade request from the server: asset id, amount and price.
/// </summary>
public class GuildTradeRequestData
{
    public int id;
    public string asset_id;
    public int amount;
    public int price;
}
