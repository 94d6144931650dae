/// <summary>
/// Kind of equipment on a ship. The names are localisation keys ("items/", "common/") and 0..3 are
/// iterated by the profile and level-up windows.
/// </summary>
public enum EquipmentTypes
{
    MainCannon = 0,
    SubCannons = 1,
    Torpedo = 2,
    Ability = 3,

    /// <summary>The main guns, as the rewards name them.</summary>
    Main = MainCannon,
}
