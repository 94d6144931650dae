/// <summary>
/// What a ship ability does; bots pick when to use it by this kind.
/// </summary>
public enum AbilityTypeEnum
{
    speed = 0,
    heal = 1,
    rotate = 2,
    concentrate = 3,
    dive = 4,
}
