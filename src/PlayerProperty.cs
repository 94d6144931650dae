/// <summary>
/// Collects the string keys for per-player properties as constants, so code reading and writing
/// them uses one spelling; RoomProperty below does the same for rooms.
/// </summary>
public class PlayerProperty
{
	public const string PlayerId = "player.id";
	/// <summary>
	/// Same text as PlayerInfo's PlayerNameKey, but the two are separate constants, so changing one
	/// does not change the other.
	/// </summary>
	public const string PlayerName = "player.name";
	public const string PlayerRank = "player.rank";
	public const string PlayerTeam = "player.team";
	public const string PlayerShipInfo = "player.shipinfo";
	public const string PlayerBuffInfo = "player.buffinfo";
	public const string PlyaerIsLife = "player.isLife";
	public const string Kills = "player.kills";
	public const string Deaths = "player.deaths";
	public const string Assists = "player.assists";
	public const string GG = "player.gg";
	public const string Ping = "ping";
	public const string FPS = "FPS";
	public const string Team = "Team";
	public const string Friend = "Friend";
	/// <summary>
	/// The value is "ELo" with a lower-case o, and lookups must use exactly that spelling.
	/// </summary>
	public const string Elo = "ELo";
	public const string IsLoaded = "player.loaded";
    public const string ShipCount = "ShipCount";
    public const string ClientVersion = "ClientVersion";
	/// <summary>
	/// Differs from RoomProperty.MinVersion, which is "MV", so player and room version keys are not
	/// interchangeable.
	/// </summary>
	public const string MinVersion = "MinVersion";
}


/// <summary>
/// ServerGameSettings.CreateRoom fills these keys as room custom properties.
/// </summary>
public class RoomProperty
{
	public const string RedTeamScore = "RS";
	public const string BlueTeamScore = "BS";
	public const string StartTime = "ST";

	public const string Map = "C0";
	public const string Mode = "C1";
	public const string RoomElo = "C2";
	public const string RoomPasword = "C3";
	public const string MapLevelRequired = "C4";

	public const string  WaitPlayersTime= "P1";
	public const string WinScoreLimit = "P2";
	public const string WaitForBattleStart = "P3";
	public const string MasterName = "N1";
	public const string VSBot = "VS";
    public const string CurVersion = "CV";
	public const string MinVersion = "MV";
}
