using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// A loot table (a chest's, or the battle loot): its loot is in groups, and a drop gives one loot of
/// each group, picked at random by weight.
/// </summary>
public class WeightedLootTable : MonoBehaviour
{
    public WeightedLootBase[] loot;

    /// <summary>
    /// Rolls one loot of each group. With claim the result is granted at once (and saved with
    /// withSaving); otherwise the caller grants it.
    /// </summary>
    public WeightedLootResult Drop(bool claim = false, bool withSaving = false)
    {
        var result = new WeightedLootResult();
        foreach (var group in loot.GroupBy(x => x.group).OrderBy(x => x.Key))
        {
            float roll = UnityEngine.Random.Range(0f, group.Sum(x => x.weight));
            WeightedLootBase picked = group.Last();
            foreach (var l in group)
            {
                if (roll < l.weight)
                {
                    picked = l;
                    break;
                }
                roll -= l.weight;
            }
            result.content.Add(picked.CreateElement());
        }
        if (claim)
        {
            result.ClaimReward(1f);
            if (withSaving)
            {
                SingletonObject<CurrencyManager>.Instance.Save();
            }
        }
        return result;
    }

    /// <summary>
    /// How many loots a drop gives.
    /// </summary>
    public int GetGroupCount()
    {
        return loot.Select(x => x.group).Distinct().Count();
    }

    /// <summary>
    /// Every loot the table can give, with its weight as DropChance.
    /// </summary>
    public WeightedLootResult GetDropChanceList()
    {
        var result = new WeightedLootResult();
        foreach (var l in loot)
        {
            result.content.Add(l.CreateElement());
        }
        return result;
    }
}

/// <summary>
/// What a drop gave.
/// </summary>
[Serializable]
public class WeightedLootResult
{
    public List<WeightedLootResultElement> content = new List<WeightedLootResultElement>();

    /// <summary>
    /// Grants every loot, currencies multiplied by mult. Ships and items are saved as they are
    /// given; the currencies with the wallet's next save.
    /// </summary>
    public void ClaimReward(float mult)
    {
        foreach (var element in content)
        {
            if (element.content == null && element.currencyCost != null)
            {
                SingletonObject<CurrencyManager>.Instance.AddCurrency(element.currencyCost, mult);
            }
            else
            {
                element.GetContent().GiveReward((int)element.amount);
            }
        }
    }
}

/// <summary>
/// One loot of a drop: a ship or an item (content), or a currency (content null, currencyCost set).
/// </summary>
[Serializable]
public class WeightedLootResultElement
{
    public WeightedLootBase content;
    public CurrencyCost currencyCost;
    public ObscuredInt amount;
    public float DropChance;

    [NonSerialized]
    public WeightedLootBase source;

    /// <summary>
    /// The loot that gives this element, currencies too.
    /// </summary>
    public WeightedLootBase GetContent()
    {
        return content != null ? content : source;
    }
}

/// <summary>
/// A loot of a WeightedLootTable, in its group with its weight.
/// </summary>
public abstract class WeightedLootBase : MonoBehaviour
{
    public int group;
    public float weight = 1f;

    /// <summary>
    /// Big loot (ships, items) is shown apart from the currencies.
    /// </summary>
    public abstract bool ShowAsSpecial();
    public abstract Sprite GetIcon();
    public abstract string GetDescription();
    public abstract string GetName();

    /// <summary>
    /// Grants the loot now and saves.
    /// </summary>
    public abstract void GiveReward(int amount);

    public virtual void InitTooltipForInfo(TooltipStarter tooltip)
    {
        tooltip.text = GetDescription();
        tooltip.isLocalized = false;
    }

    /// <summary>
    /// This loot as an element of a drop.
    /// </summary>
    public virtual WeightedLootResultElement CreateElement()
    {
        return new WeightedLootResultElement { content = this, amount = 1, DropChance = weight, source = this };
    }
}

/// <summary>
/// Loot of a currency.
/// </summary>
public class WeightedLootCurrency : WeightedLootBase
{
    public CurrencyCost currency;

    public override bool ShowAsSpecial()
    {
        return false;
    }

    public override Sprite GetIcon()
    {
        return SingletonObject<CurrencyManager>.Instance.GetCurrency(currency.type).icon;
    }

    public override string GetDescription()
    {
        return currency.cost + " " + GetName();
    }

    public override string GetName()
    {
        return currency.type.ToString();
    }

    public override void GiveReward(int amount)
    {
        SingletonObject<CurrencyManager>.Instance.AddCurrencyValue(currency.type, amount, true);
    }

    public override WeightedLootResultElement CreateElement()
    {
        return new WeightedLootResultElement { currencyCost = new CurrencyCost(currency.type, (int)currency.cost), amount = (int)currency.cost, DropChance = weight, source = this };
    }
}
