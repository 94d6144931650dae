using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The rating seasons: equal runs of days from the first season's start, numbered from 1, read on
/// the server's clock. The season the player was last rewarded in is kept in ObscuredPrefs.
/// </summary>
public class SeasonsManager : SingletonPersistent<SeasonsManager>
{
    private const string SeasonKey = "season.id";

    /// <summary>
    /// Start of season 1, as yyyy-MM-dd (UTC).
    /// </summary>
    public string firstSeasonStart = "2020-01-06";
    public int seasonDays = 28;

    public int GetCurrentSeasonId()
    {
        return GetSeasonId(GetServerTime());
    }

    public int GetLastSeasonId()
    {
        return GetCurrentSeasonId() - 1;
    }

    /// <summary>
    /// Calls back when the current season is not the one stored. Nothing is checked before the
    /// server's clock is known. A profile that never stored a season only stores the current one,
    /// since it has no finished season to pay.
    /// </summary>
    public void CheckIfSeasonChanged(Action onChanged)
    {
        if (SingletonDontDestroy<ServerTiming>.Instance == null || !SingletonDontDestroy<ServerTiming>.Instance.isInitilized)
        {
            return;
        }

        if (!ObscuredPrefs.HasKey(SeasonKey))
        {
            MarkSeasonAsChanged();
            return;
        }

        if (ObscuredPrefs.GetInt(SeasonKey, 0) != GetCurrentSeasonId())
        {
            onChanged();
        }
    }

    public void MarkSeasonAsChanged()
    {
        ObscuredPrefs.SetInt(SeasonKey, GetCurrentSeasonId());
    }

    private int GetSeasonId(DateTime time)
    {
        DateTime start = DateTime.ParseExact(firstSeasonStart, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        return 1 + (int)Math.Floor((time.ToUniversalTime() - start).TotalDays / seasonDays);
    }

    /// <summary>
    /// The server's clock once known, else the device's.
    /// </summary>
    private DateTime GetServerTime()
    {
        ServerTiming timing = SingletonDontDestroy<ServerTiming>.Instance;
        return timing != null && timing.isInitilized ? timing.dateTime : DateTime.UtcNow;
    }
}
