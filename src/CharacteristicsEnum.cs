/// <summary>
/// A stat of a ship, weapon or ability. The names are localisation keys ("stats/" + name) and the
/// ints are saved in counters and upgrade data.
/// </summary>
public enum CharacteristicsEnum
{
    FiringRange = 0,
    Dispersion = 1,
    DispersionCoef = 2,
    ReloadTime = 3,
    RotationSpeed = 4,
    ShellDamage = 5,
    ShellSpeed = 6,
    CritDamage = 7,
    NonCritDamage = 8,
    DetectRadiusBoost = 9,
    ActivePower = 10,
    ActiveTime = 11,
    RadarRadius = 12,
    Size = 13,
    Level = 14,
    RewardExpBonus = 15,
    RewardSoftBonus = 16,
    /// <summary>Hit points of the hull.</summary>
    Health = 17,
    /// <summary>Top speed of the ship.</summary>
    Speed = 18,
    /// <summary>How fast the ship turns.</summary>
    TurnSpeed = 19,
}

/// <summary>
/// How a stat value is written: plain, "n%", "ns", or tenths of a second ("12.5s").
/// </summary>
public enum CaharacteristicsFormat
{
    normal = 0,
    percent = 1,
    seconds = 2,
    secondsD10 = 3,
}
