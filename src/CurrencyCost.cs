using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// An amount of one currency: a price, a reward or a requirement.
/// </summary>
[Serializable]
public class CurrencyCost
{
    public CurrencyType type;
    public ObscuredInt cost;

    public CurrencyCost()
    {
    }

    public CurrencyCost(CurrencyType type, int cost)
    {
        this.type = type;
        this.cost = cost;
    }

    /// <summary>
    /// A copy of source with the amount multiplied, rounded to the nearest unit: 100 × 1.5 gives 150.
    /// </summary>
    public CurrencyCost(CurrencyCost source, float mult)
    {
        this.type = source.type;
        this.cost = Mathf.RoundToInt((int)source.cost * mult);
    }

    public CurrencyCost MultCopy(float mult)
    {
        return new CurrencyCost(this, mult);
    }

    public override string ToString()
    {
        return type + " " + cost;
    }
}

/// <summary>
/// The price list of a shop item, a daily reward or an upgrade: costs and requirements together.
/// </summary>
[Serializable]
public class CurrencyOffer
{
    public CurrencyCost[] costList = new CurrencyCost[0];

    /// <summary>
    /// The index-th cost of that type (a level index for upgrade price tables), or null.
    /// </summary>
    public CurrencyCost GetCost(CurrencyType type, int index = 0)
    {
        return costList.Where(x => x != null && x.type == type).Skip(index).FirstOrDefault();
    }

    /// <summary>
    /// True when the list holds a requirement (rank, ship level, branch or class specialisation)
    /// rather than only prices.
    /// </summary>
    public bool HaveRequirements()
    {
        return costList.Any(x => x != null && IsRequirement(x.type));
    }

    /// <summary>
    /// The first customisation resource price (Paint, Flag or Horn), or null.
    /// </summary>
    public CurrencyCost GetResourceCost()
    {
        return costList.FirstOrDefault(x => x != null && (x.type == CurrencyType.Paint || x.type == CurrencyType.Flag || x.type == CurrencyType.Horn));
    }

    static bool IsRequirement(CurrencyType type)
    {
        switch (type)
        {
            case CurrencyType.Level:
            case CurrencyType.ShipLevel:
            case CurrencyType.Specialization:
            case CurrencyType.SpecDestroyer:
            case CurrencyType.SpecCruiser:
            case CurrencyType.SpecBattleship:
                return true;
            default:
                return false;
        }
    }
}
