/// <summary>
/// A player's name, ship and match stats as the scoreboard and the log show them. The entry stays
/// in NetworkManager.PlayersCachedList after the player leaves, marked disconnected.
/// </summary>
public class PlayerCachedInfo
{
    public string PlayerName;
    public int Level;
    public ShipInventoryItem CurrentShip;
    public TeamEnum Team = TeamEnum.None;
    public int Kills;
    public int Deaths;
    public int Assists;
    public int GGcount;
    public bool isMe;
    public bool disconnected;

    /// <summary>
    /// Ships (lives) the player has for the match; EndMatch counts a team out when the sum of
    /// LiveCount - Deaths is zero.
    /// </summary>
    public int LiveCount;

    public bool isEnemy(TeamEnum other)
    {
        return Team != other;
    }
}
