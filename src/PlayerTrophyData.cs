/*
 * Defines serializable data records. PlayerStatInfo holds a stat counter that its methods keep
 * between zero and maxCount, and RankInfo describes a rank with its icon, required experience,
 * rewards and localized name.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;
using MiniJson;


[Serializable]
public class PlayerStatInfo
{
    public PlayerStatsEnum statType;
    public int count;
    public int maxCount;

    public PlayerStatInfo(PlayerStatsEnum type, int count = 0, int maxCount = int.MaxValue)
    {
        this.statType = type;
        this.maxCount = maxCount;
        // maxCount is set first so the starting count is clamped against it; a negative start
        // becomes 0.
        AddCount(count);
    }

    public void AddCount(int count)
    {
        this.count = Mathf.Clamp(this.count + count, 0, maxCount);
    }

    public void SetCount(int count)
    {
        this.count = Mathf.Clamp(count, 0, maxCount);
    }
}

[Serializable]
public class RankInfo
{
    public Sprite icon;
    public string rankNameTerm;
    public int needExpirience;
    public CurrencyCost[] levelupReward;

    public string RankName
    {
        get
        {
            return I2.Loc.ScriptLocalization.Get("ranks/"+rankNameTerm);
        }
    }
}
