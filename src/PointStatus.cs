/// <summary>
/// Owner of a capture point. Blue and Red are named like the teams, because ownership is compared
/// through ToString() with TeamEnum.
/// </summary>
public enum PointStatus
{
    Neutral = 0,
    Blue = 1,
    Red = 2,
}
