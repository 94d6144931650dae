/// <summary>
/// Ship class: Type1 destroyer, Type2 cruiser, Type3 battleship, Type4 other. 0..2 are the fleet
/// shop tabs, and "VEHICLE_" + name is the localised class name.
/// </summary>
public enum ShipClassEnum
{
    Type1 = 0,
    Type2 = 1,
    Type3 = 2,
    Type4 = 3,
}
