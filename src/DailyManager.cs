using System;
using System.Collections.Generic;
using BralaVik.SaveCloud;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJson;
using UnityEngine;

/// <summary>
/// The daily reward calendar: one reward a day, claimed at least HOURS_STEP hours after the last
/// claim on server time, going on to the next day of the list and round again after the last.
/// Opens the daily reward window when a reward waits and the main menu is showing.
/// </summary>
public class DailyManager : SingletonObject<DailyManager>
{
    public const string DailyPrefsKey = "daily";
    const double HOURS_STEP = 24;

    public DailyRewardBase[] rewards;

    /// <summary>
    /// Name of the daily reward window in MainMenuWindowsBase.
    /// </summary>
    public string windowName = "DailyReward";

    int currentDay;
    /// <summary>
    /// Server time of the last claim; null before the first.
    /// </summary>
    DateTime? lastClaim;
    bool windowShown;

    /// <summary>
    /// Index of the day that is claimed next.
    /// </summary>
    public int CurrentDay
    {
        get { return currentDay; }
    }

    /// <summary>
    /// True when the server time is known and the step has passed since the last claim.
    /// </summary>
    public bool DailyRewardAvailable
    {
        get
        {
            if (ServerTiming.Instance == null || !ServerTiming.Instance.isInitilized)
            {
                return false;
            }
            return !lastClaim.HasValue || lastClaim.Value.AddHours(HOURS_STEP) <= ServerTiming.Instance.dateTime;
        }
    }

    /// <summary>
    /// Time until the next reward can be claimed.
    /// </summary>
    public TimeSpan TimeLeft
    {
        get
        {
            if (!lastClaim.HasValue || ServerTiming.Instance == null || !ServerTiming.Instance.isInitilized)
            {
                return TimeSpan.Zero;
            }
            var left = lastClaim.Value.AddHours(HOURS_STEP) - ServerTiming.Instance.dateTime;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Load();
    }

    protected virtual void Update()
    {
        if (windowShown || !DailyRewardAvailable || MainMenuWindowsBase.Instance == null)
        {
            return;
        }
        var panel = MainMenuWindowsBase.Instance.GetCurrentPanel();
        if (panel == null || panel.IsMainPanel())
        {
            windowShown = true;
            MainMenuWindowsBase.Instance.OpenWindow(windowName);
        }
    }

    /// <summary>
    /// Grants today's reward multiplied by mult, then goes on to the next day.
    /// </summary>
    public void Reward(int mult)
    {
        if (!DailyRewardAvailable)
        {
            return;
        }
        var reward = rewards[currentDay];
        if (reward is CurrencyReward)
        {
            foreach (var cost in (reward as CurrencyReward).currency.costList)
            {
                SingletonObject<CurrencyManager>.Instance.AddCurrency(cost, mult);
            }
            SingletonObject<CurrencyManager>.Instance.Save();
        }
        else if (reward is PremiumReward)
        {
            SingletonObject<CurrencyManager>.Instance.ActivatePremium((reward as PremiumReward).dayCount * mult);
        }
        lastClaim = ServerTiming.Instance.dateTime;
        currentDay = (currentDay + 1) % rewards.Length;
        Save();
    }

    /// <summary>
    /// Claims today's reward multiplied by Constants.rewardDailyMult after a rewarded video.
    /// </summary>
    public void ShowADS()
    {
        SingletonObject<AdsVideo>.Instance.ShowRewardedAd(() =>
        {
            Reward((int)Constants.Instance.rewardDailyMult);
        }, null, "Daily");
    }

    /// <summary>
    /// The multiplied reward is offered while today's reward waits and a video is ready.
    /// </summary>
    public bool CanMultReward()
    {
        return DailyRewardAvailable && SingletonObject<AdsVideo>.Instance != null && SingletonObject<AdsVideo>.Instance.IsRewardedVideoReady();
    }

    #region Serialization

    public virtual void Load()
    {
        var data = Json.Deserialize(ObscuredPrefs.GetString(DailyPrefsKey, string.Empty)) as Dictionary<string, object>;
        if (data == null)
        {
            return;
        }
        currentDay = Mathf.Clamp(Convert.ToInt32(data["day"]), 0, rewards.Length - 1);
        lastClaim = new DateTime(Convert.ToInt64(data["last"]));
    }

    public virtual void Save()
    {
        // When SantaClaus.HidePresents is set, nothing is written, either locally or to the cloud.
        if (SantaClaus.HidePresents)
        {
            return;
        }
        var data = new Dictionary<string, object>();
        data["day"] = currentDay;
        data["last"] = lastClaim.HasValue ? lastClaim.Value.Ticks : 0L;
        ObscuredPrefs.SetString(DailyPrefsKey, Json.Serialize(data));
        CloudSaveManager.CreateNewSave();
    }

    #endregion
}
