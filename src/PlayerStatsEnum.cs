/// <summary>
/// The player's statistics. Stored stats are saved by their int value; the computed ones are
/// negative, so they are neither saved nor cleared.
/// </summary>
public enum PlayerStatsEnum
{
    TotalBattles = 0,
    Wins = 1,
    Loose = 2,
    PlayerKills = 3,
    PlayerDeaths = 4,
    ELO = 5,
    ELOV2 = 6,
    TrueElo = 7,

    Level = -1,
    KDRatio = -2,
    OverallUpgradeLevel = -3,
    ShipCount = -4,
    DestroyerSpecLevel = -5,
    CruiserSpecLevel = -6,
    BShipSpecLevel = -7,
    Elites = -8,
}
