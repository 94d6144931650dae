using UnityEngine;

/// <summary>
/// The game's fixed settings, set in the inspector of the persistent object the preloader holds:
/// the Photon application, the regions, battle timings and the outside links.
/// </summary>
public class Constants : SingletonDontDestroy<Constants>
{
    public const string PreferenceRegionKey = "photon.preference.region";

    [Header("Photon")]
    public string photonId;
    public string photonVersion;
    /// <summary>
    /// The SQL lobby's name, also written before a shared photo's text.
    /// </summary>
    public string gameName;
    public CloudRegionCode[] availableRegions;
    public CloudRegionCode defaultRegion = CloudRegionCode.eu;
    public bool connectToOnlyDefaultRegion;

    [Header("Battle")]
    /// <summary>
    /// Seconds before a battle starts (room property "P3").
    /// </summary>
    public int battleStartTime = 10;
    /// <summary>
    /// Seconds the room waits for other players (room property "P1").
    /// </summary>
    public int battleStartWaitForOtherPlayers = 30;
    public float killCamCooldown = 5f;
    public int AutoRespawnTimeLimit = 10;

    [Header("Rewards")]
    public int rewardDailyMult = 2;

    [Header("Links")]
    public string MoreGamesUrl;
    public string facebookUrl;
    public string feedbackUrl;

    /// <summary>
    /// The region the player chose (a CloudRegionCode), or -1 to take the one with the best ping.
    /// </summary>
    public int PreferenceRegion
    {
        get { return PlayerPrefs.GetInt(PreferenceRegionKey, -1); }
        set { PlayerPrefs.SetInt(PreferenceRegionKey, value); }
    }

    /// <summary>
    /// The feedback link; "{0}" in it takes the version the player runs.
    /// </summary>
    public string FeedbackURL()
    {
        return string.Format(feedbackUrl ?? string.Empty, Application.version);
    }
}
