using System;
using UnityEngine;

/// <summary>
/// The reward of one day of the daily reward calendar.
/// </summary>
[Serializable]
public abstract class DailyRewardBase
{
}

/// <summary>
/// A day that gives currencies.
/// </summary>
[Serializable]
public class CurrencyReward : DailyRewardBase
{
    public CurrencyOffer currency;
}

/// <summary>
/// A day that gives premium (VIP) days.
/// </summary>
[Serializable]
public class PremiumReward : DailyRewardBase
{
    public Sprite icon;
    public int dayCount;
}
