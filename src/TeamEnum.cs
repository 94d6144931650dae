/// <summary>
/// The two sides of a battle. Carried as an int in instantiation data and in the "Team" and
/// "player.team" properties; None is no side.
/// </summary>
public enum TeamEnum
{
    Blue = 0,
    Red = 1,
    None = 2,
}
