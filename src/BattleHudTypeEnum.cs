/// <summary>
/// Battle HUD modes; each HUD object lists the modes it is shown in.
/// </summary>
public enum BattleHudTypeEnum
{
    Default = 0,
    PreStart = 1,
    StrategicMode = 2,
    KillCam = 3,
    Observer = 4,
    Scores = 5,
    SniperMode = 6,
}
