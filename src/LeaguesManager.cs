using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The league table, lowest league first, and the best leagues already rewarded, kept in
/// ObscuredPrefs.
/// </summary>
public class LeaguesManager : SingletonPersistent<LeaguesManager>
{
    private const string BestCommonLeagueKey = "league.best.common";
    private const string BestSeasonalLeagueKey = "league.best.seasonal";

    public LeagueSettings[] leagues = new LeagueSettings[0];

    /// <summary>
    /// Index of the highest non-seasonal league whose reward was paid.
    /// </summary>
    public static int BestReachedCommonLeague
    {
        get { return ObscuredPrefs.GetInt(BestCommonLeagueKey, 0); }
        set { ObscuredPrefs.SetInt(BestCommonLeagueKey, value); }
    }

    /// <summary>
    /// Index of the highest seasonal league reached this season.
    /// </summary>
    public static int BestReachedSeasonalLeague
    {
        get { return ObscuredPrefs.GetInt(BestSeasonalLeagueKey, 0); }
        set { ObscuredPrefs.SetInt(BestSeasonalLeagueKey, value); }
    }

    /// <summary>
    /// The player's own rating, as the leagues read it.
    /// </summary>
    public int GetSummaryEloCorrectedForLeagues()
    {
        return GetSummaryEloCorrectedForLeagues(SingletonObject<PlayerInfo>.Instance.Elo_v2);
    }

    /// <summary>
    /// A rating below the lowest league counts as that league's start, so every rating falls in a
    /// league.
    /// </summary>
    public int GetSummaryEloCorrectedForLeagues(int elo)
    {
        return leagues.Length > 0 ? Mathf.Max(elo, leagues[0].elo) : elo;
    }

    public void ForCurrentLeague(Action<LeagueSettings, int> callback)
    {
        int index = GetLeagueIndex(GetSummaryEloCorrectedForLeagues());
        if (index >= 0)
        {
            callback(leagues[index], index);
        }
    }

    public void ForEachLeague(Action<LeagueSettings, int> callback)
    {
        for (int i = 0; i < leagues.Length; i++)
        {
            callback(leagues[i], i);
        }
    }

    public void ForLeagueBasedOnElo(int elo, Action<LeagueSettings> callback)
    {
        int index = GetLeagueIndex(elo);
        if (index >= 0)
        {
            callback(leagues[index]);
        }
    }

    /// <summary>
    /// The highest league whose start the rating reaches; -1 below them all.
    /// </summary>
    private int GetLeagueIndex(int elo)
    {
        int found = -1;
        for (int i = 0; i < leagues.Length; i++)
        {
            if (elo >= leagues[i].elo)
            {
                found = i;
            }
        }

        return found;
    }
}
