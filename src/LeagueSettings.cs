using System;
using UnityEngine;

/// <summary>
/// One league: the rating it starts at and the reward for reaching it. Seasonal leagues pay at
/// the season's end instead, and the rating falls back below them with the new season.
/// </summary>
[Serializable]
public class LeagueSettings
{
    /// <summary>
    /// Localisation term of the league's name.
    /// </summary>
    public string name;
    public Sprite icon;
    public int elo;
    public bool seasonal;
    public CurrencyCost[] rewards;
}
