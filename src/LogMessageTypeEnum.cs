/// <summary>
/// Kinds of battle log line; localised as "LOG_&lt;type&gt;".
/// </summary>
public enum LogMessageTypeEnum
{
    Kill,
    Suicide,
    Join,
    Exit,
    Login,
    Start,
    GG,
    Victory,
    Defeat,
}
