/// <summary>
/// The server region the player picks in the settings; kept as an int in "photon.region" and
/// localised as "common/&lt;option&gt;".
/// </summary>
public enum NetworkRegionOption
{
    Auto = 0,
    Europe = 1,
    America = 2,
    Asia = 3,
}
