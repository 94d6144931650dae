using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One timed subsystem upgrade: which ship and upgrade it is for, when it ends on the server
/// clock, and the hard price of finishing it now.
/// </summary>
public class UpgradeProcess
{
    public InventoryItem ship;
    public UpgradeItem item;
    public DateTime endTime;

    /// <summary>
    /// Hard currency per started minute left; the price falls as the timer runs.
    /// </summary>
    public int hardPerMinute = 1;

    /// <summary>
    /// Time until the upgrade ends, never below zero. Without server time the full remainder is
    /// unknown, so it reads as zero only once the clock is there.
    /// </summary>
    public TimeSpan TimeLeft
    {
        get
        {
            if (ServerTiming.Instance == null || !ServerTiming.Instance.isInitilized)
                return TimeSpan.Zero;
            var left = endTime - ServerTiming.Instance.dateTime;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }
    }

    /// <summary>
    /// At least one hard unit, e.g. 90 seconds left at 2 per minute costs 4.
    /// </summary>
    public CurrencyCost AccelerateCost
    {
        get
        {
            return new CurrencyCost(CurrencyType.Hard, Math.Max(1, (int)Math.Ceiling(TimeLeft.TotalMinutes) * hardPerMinute));
        }
    }
}

/// <summary>
/// Runs the single timed upgrade: keeps it in the save, raises eventCompleteUpgrade when its time
/// is up or when it is finished early. The subscribers add the level; this manager does not.
/// </summary>
public class UpgradesManager : SingletonObject<UpgradesManager>
{
    public delegate void CompleteUpgradeDelegate(UpgradeProcess upgrade);

    public event CompleteUpgradeDelegate eventCompleteUpgrade;

    public const string UpgradePrefsKey = "upgrade.process";

    public int accelerateHardPerMinute = 1;

    public UpgradeProcess CurrentUpgrade { get; private set; }

    public bool UpgradeInProcess
    {
        get { return CurrentUpgrade != null; }
    }

    /// <summary>
    /// The save is read in Start, once the inventory's catalogue is there to resolve its ids.
    /// </summary>
    void Start()
    {
        LoadProcess();
    }

    /// <summary>
    /// Starts a timed upgrade of the ship's subsystem; only one runs at a time, so a second start
    /// is refused.
    /// </summary>
    public bool StartUpgrade(InventoryItem ship, UpgradeItem item, TimeSpan duration)
    {
        if (UpgradeInProcess || ServerTiming.Instance == null || !ServerTiming.Instance.isInitilized)
            return false;

        CurrentUpgrade = new UpgradeProcess
        {
            ship = ship,
            item = item,
            endTime = ServerTiming.Instance.dateTime + duration,
            hardPerMinute = accelerateHardPerMinute,
        };
        SaveProcess();
        return true;
    }

    /// <summary>
    /// Ends the running upgrade now; the caller has already paid its AccelerateCost.
    /// </summary>
    public void CompleteCurrentUpgrade()
    {
        if (!UpgradeInProcess)
            return;

        var done = CurrentUpgrade;
        CurrentUpgrade = null;
        SaveProcess();

        if (eventCompleteUpgrade != null)
            eventCompleteUpgrade(done);
    }

    void Update()
    {
        if (UpgradeInProcess && ServerTiming.Instance != null && ServerTiming.Instance.isInitilized && CurrentUpgrade.TimeLeft <= TimeSpan.Zero)
            CompleteCurrentUpgrade();
    }

    /// <summary>
    /// Saved as ship id, upgrade id and end time in ticks; an empty string means nothing runs.
    /// </summary>
    void SaveProcess()
    {
        if (CurrentUpgrade == null)
        {
            ObscuredPrefs.SetString(UpgradePrefsKey, string.Empty);
            return;
        }

        var data = new Dictionary<string, object>
        {
            { "ship", CurrentUpgrade.ship.id },
            { "item", CurrentUpgrade.item.id },
            { "end", CurrentUpgrade.endTime.Ticks.ToString() },
        };
        ObscuredPrefs.SetString(UpgradePrefsKey, Json.Serialize(data));
    }

    /// <summary>
    /// A saved process whose ship or upgrade is no longer in the catalogue is dropped.
    /// </summary>
    void LoadProcess()
    {
        string json = ObscuredPrefs.GetString(UpgradePrefsKey, string.Empty);
        if (string.IsNullOrEmpty(json))
            return;

        var data = Json.Deserialize(json) as Dictionary<string, object>;
        var inventory = SingletonObject<InventoryManager>.Instance;
        if (data == null || inventory == null)
            return;

        var ship = inventory.GetItem(data["ship"] as string);
        var item = inventory.GetItem(data["item"] as string) as UpgradeItem;
        if (ship == null || item == null)
            return;

        CurrentUpgrade = new UpgradeProcess
        {
            ship = ship,
            item = item,
            endTime = new DateTime(long.Parse(data["end"] as string)),
            hardPerMinute = accelerateHardPerMinute,
        };
    }
}
