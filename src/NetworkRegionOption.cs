/// <summary>
/// The server region the player picks in the settings, localised as "common/&lt;option&gt;"; kept
/// as Constants.PreferenceRegion, one less: Auto is no preference (-1), the others are the
/// CloudRegionCode eu, us and asia.
/// </summary>
public enum NetworkRegionOption
{
    Auto = 0,
    Europe = 1,
    America = 2,
    Asia = 3,
}
