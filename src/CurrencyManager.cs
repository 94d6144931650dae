using System;
using System.Collections.Generic;
using System.Linq;
using BralaVik.SaveCloud;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJson;
using UnityEngine;

/// <summary>
/// The player's wallets, the rank computed from experience and the premium (VIP) time. Saved in
/// ObscuredPrefs "currency", like the inventory.
/// </summary>
public class CurrencyManager : SingletonObject<CurrencyManager>
{
    public const string CurrencyPrefsKey = "currency";
    const string PremiumEndKey = "premium.end";

    /// <summary>
    /// Raised on every change of a balance, with the new balance.
    /// </summary>
    public event Action<CurrencyType, int> eventCurrencyValueChange;

    /// <summary>
    /// True when premium starts, false when it ends or is stopped.
    /// </summary>
    public event Action<bool> eventPremiumChange;

    [Header("Currencies")]
    public Currency[] currencies;

    [Header("Ranks")]
    /// <summary>
    /// needExpirience ascending; the first rank needs 0.
    /// </summary>
    public RankInfo[] ranks;

    [Header("Exchange")]
    /// <summary>
    /// Hard currency paid for each ship experience point turned into free experience.
    /// </summary>
    public float freeExpHardExchangeFactor;

    [Header("Dev")]
    public bool devDisablePriceCheck;

    /// <summary>
    /// End of premium, in UTC ticks; 0 when never bought.
    /// </summary>
    long premiumEnd;
    bool premiumWasActive;

    protected override void Awake()
    {
        base.Awake();
        // Every type gets a wallet, so GetCurrency never returns null.
        var list = new List<Currency>(currencies ?? new Currency[0]);
        foreach (CurrencyType type in Enum.GetValues(typeof(CurrencyType)))
        {
            if (!list.Any(x => x.type == type))
            {
                list.Add(new Currency { type = type });
            }
        }
        currencies = list.ToArray();
        Load();
        premiumWasActive = PremiumIsActive;
    }

    protected virtual void Update()
    {
        // Premium that runs out while playing is reported once.
        if (premiumWasActive && !PremiumIsActive)
        {
            premiumWasActive = false;
            if (eventPremiumChange != null) eventPremiumChange(false);
        }
    }

    protected virtual void OnApplicationQuit()
    {
        Save();
    }

    /// <summary>
    /// Changes made without saving (battle rewards, buffs) are kept when the scene closes.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Save();
    }

    #region Currencies

    public Currency GetCurrency(CurrencyType type)
    {
        return currencies.FirstOrDefault(x => x.type == type);
    }

    public bool HaveMoneyForCost(CurrencyCost cost)
    {
        return HaveMoneyForCost(cost.type, (int)cost.cost);
    }

    public bool HaveMoneyForCost(CurrencyType type, int cost)
    {
        return (int)GetCurrency(type).value >= cost;
    }

    /// <summary>
    /// Callers check HaveMoneyForCost first. A null cost (a purchase paid with real money) spends nothing.
    /// </summary>
    public void SpendCurrencyCost(CurrencyCost cost, bool withSaving = false)
    {
        if (cost == null)
        {
            return;
        }
        SpendCurrencyValue(cost.type, (int)cost.cost, withSaving);
    }

    public void SpendCurrencyValue(CurrencyType type, int value, bool withSaving = false)
    {
        ChangeValue(type, -value, withSaving);
    }

    /// <summary>
    /// Adds the cost multiplied by mult, rounded to the nearest unit as CurrencyCost.MultCopy does.
    /// </summary>
    public void AddCurrency(CurrencyCost cost, float mult = 1f, bool withSaving = false)
    {
        AddCurrencyValue(cost.type, Mathf.RoundToInt((int)cost.cost * mult), withSaving);
    }

    public void AddCurrencyValue(CurrencyType type, int value, bool withSaving = false)
    {
        ChangeValue(type, value, withSaving);
    }

    void ChangeValue(CurrencyType type, int delta, bool withSaving)
    {
        var currency = GetCurrency(type);
        currency.value = (int)currency.value + delta;
        if (withSaving)
        {
            Save();
        }
        if (eventCurrencyValueChange != null) eventCurrencyValueChange(type, (int)currency.value);
    }

    /// <summary>
    /// The icon of the specialisation currency of a ship class (Type1 destroyers, Type2 cruisers,
    /// Type3 battleships).
    /// </summary>
    public Sprite GetSpecialisationCurrencyIcon(ShipClassEnum shipClass)
    {
        switch (shipClass)
        {
            case ShipClassEnum.Type1: return GetCurrency(CurrencyType.SpecDestroyer).icon;
            case ShipClassEnum.Type2: return GetCurrency(CurrencyType.SpecCruiser).icon;
            case ShipClassEnum.Type3: return GetCurrency(CurrencyType.SpecBattleship).icon;
            default: return null;
        }
    }

    #endregion

    #region Rank

    /// <summary>
    /// Zero-based rank: the last rank whose needExpirience the experience balance has reached.
    /// </summary>
    public int CurrentLevel
    {
        get
        {
            int exp = GetCurrency(CurrencyType.Expirience).value;
            int level = 0;
            for (int i = 0; i < ranks.Length; i++)
            {
                if (ranks[i].needExpirience <= exp)
                {
                    level = i;
                }
            }
            return level;
        }
    }

    public bool isMaxLevel
    {
        get { return CurrentLevel >= ranks.Length - 1; }
    }

    /// <summary>
    /// The rank at that level, clamped to the table; -1 is the current rank.
    /// </summary>
    public RankInfo GetRankInfo(int level = -1)
    {
        if (level < 0)
        {
            level = CurrentLevel;
        }
        return ranks[Mathf.Clamp(level, 0, ranks.Length - 1)];
    }

    /// <summary>
    /// The next rank; the last rank again at max level.
    /// </summary>
    public RankInfo GetNextRankInfo()
    {
        return GetRankInfo(CurrentLevel + 1);
    }

    #endregion

    #region Premium

    public bool PremiumIsActive
    {
        get { return PremiumLeft > TimeSpan.Zero; }
    }

    public TimeSpan PremiumLeft
    {
        get
        {
            var left = new DateTime(premiumEnd, DateTimeKind.Utc) - DateTime.UtcNow;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }
    }

    /// <summary>
    /// Adds days to the premium time left (from now, when none is left).
    /// </summary>
    public void ActivatePremium(int dayCount)
    {
        var from = PremiumIsActive ? new DateTime(premiumEnd, DateTimeKind.Utc) : DateTime.UtcNow;
        premiumEnd = from.AddDays(dayCount).Ticks;
        premiumWasActive = true;
        Save();
        if (eventPremiumChange != null) eventPremiumChange(true);
    }

    public void StopPremium()
    {
        premiumEnd = 0;
        premiumWasActive = false;
        Save();
        if (eventPremiumChange != null) eventPremiumChange(false);
    }

    #endregion

    #region Serialization

    public virtual string GetDataInJson()
    {
        var data = new Dictionary<string, object>();
        foreach (var currency in currencies)
        {
            data[currency.type.ToString()] = (int)currency.value;
        }
        data[PremiumEndKey] = premiumEnd;
        return Json.Serialize(data);
    }

    /// <summary>
    /// Saved balances replace the inspector's starting ones; types not in the save keep theirs.
    /// </summary>
    public virtual void LoadDataFromJson(string json)
    {
        var data = Json.Deserialize(json) as Dictionary<string, object>;
        if (data == null)
        {
            return;
        }
        foreach (var currency in currencies)
        {
            object value;
            if (data.TryGetValue(currency.type.ToString(), out value))
            {
                currency.value = Convert.ToInt32(value);
            }
        }
        object end;
        if (data.TryGetValue(PremiumEndKey, out end))
        {
            premiumEnd = Convert.ToInt64(end);
        }
    }

    public virtual void Load()
    {
        LoadDataFromJson(ObscuredPrefs.GetString(CurrencyPrefsKey, string.Empty));
    }

    public virtual void Save()
    {
        // When SantaClaus.HidePresents is set, nothing is written, either locally or to the cloud.
        if (SantaClaus.HidePresents)
        {
            return;
        }
        ObscuredPrefs.SetString(CurrencyPrefsKey, GetDataInJson());
        CloudSaveManager.CreateNewSave();
    }

    #endregion
}
