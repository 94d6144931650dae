/// <summary>
/// Game events the achievements and quests listen to; the names are kept in achievement data
/// and are localisation keys.
/// </summary>
public enum GameEventTypeEnum
{
    LocalPlayerSpawn,
    LocalPlayerKill,
    LocalPlayerDie,
    LocalPlayerHit,
    LocalPlayerDamaged,
    LocalPlayerCapture,
    LocalPlayerGetGG,
    LocalPlayerWin,
    LocalPlayerSwitchWeaponMode,
    BotHit,
    BotDamaged,
    BuffUsed,
    UpgradeComplete,
    AchievementComplete,
}
