/// <summary>
/// Battle modes; kept as an int in the room property "C1" and localised as "common/&lt;mode&gt;".
/// </summary>
public enum GameModeEnum
{
    Deathmatch = 0,
    TeamDeathmatch = 1,
    Epicenter = 2,
    Tutorial = 3,
    WaitForFriend = 4,
    F8test = 5,
}
