using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A ship prefab: class, nation, tier, its level track and base stats. Stats read with
/// GetValueСharacteristics grow with the upgrades and flags the player has fitted to it.
/// </summary>
public class ShipInventoryItem : InventoryItem, IСharacteristicsItem
{
    [Space(10)]
    public ShipClassEnum classType;
    public NationEnum nation;
    /// <summary>Stars on the tile; ships sort by tier first.</summary>
    public int tier = 1;
    /// <summary>Premium ships do not count toward the class specialisation.</summary>
    public bool premium;
    /// <summary>Highest level of each subsystem or weapon upgrade; must be above 0.</summary>
    public int subsystemMaxLevel = 5;
    public LevelUpgradeItem baseUpgrade;
    public ShipEffect shipEffect;

    /// <summary>Size and RadarRadius must be listed: the battle reads them.</summary>
    public СharacteristicsInfo[] baseСharacteristics = new[]
    {
        new СharacteristicsInfo(CharacteristicsEnum.Size, 100),
        new СharacteristicsInfo(CharacteristicsEnum.RadarRadius, 300),
        new СharacteristicsInfo(CharacteristicsEnum.Level, 1),
        new СharacteristicsInfo(CharacteristicsEnum.RewardExpBonus, 1),
        new СharacteristicsInfo(CharacteristicsEnum.RewardSoftBonus, 1),
    };

    public СharacteristicsInfo[] BaseСharacteristics
    {
        get
        {
            return baseСharacteristics;
        }

        set
        {
            baseСharacteristics = value;
        }
    }

    /// <summary>Stats of the spawned ship for this battle; buffs change them in place.</summary>
    public Dictionary<CharacteristicsEnum, float> CachedCharacteristics { get; protected set; }

    /// <summary>
    /// Caches every base stat with the upgrades of shipInfo, the owned copy this ship was spawned
    /// from.
    /// </summary>
    public void Init(InventoryInfoItem shipInfo)
    {
        CachedCharacteristics = new Dictionary<CharacteristicsEnum, float>();
        foreach (СharacteristicsInfo info in baseСharacteristics)
        {
            CachedCharacteristics[info.type] = GetValueСharacteristics(info.type, shipInfo);
        }
    }

    /// <summary>
    /// Returns 0 when the type is not listed.
    /// </summary>
    public int GetBaseValueСharacteristics(CharacteristicsEnum type)
    {
        var item = BaseСharacteristics.FirstOrDefault(t => t.type == type);
        return item != null ? item.value : 0;
    }

    /// <summary>
    /// Base × (1 + bonus of the upgrades and fitted flags of the owned ship). itemInfo defaults to
    /// the player's copy of this ship; an unowned ship gives its base value. upgrade and levelDelta
    /// preview that upgrade levelDelta levels further.
    /// </summary>
    public float GetValueСharacteristics(CharacteristicsEnum type, InventoryInfoItem itemInfo = null, UpgradeItem upgrade = null, int levelDelta = 0)
    {
        int baseValue = GetBaseValueСharacteristics(type);

        var inventory = SingletonObject<InventoryManager>.Instance;
        if (itemInfo == null && inventory != null)
        {
            itemInfo = inventory.playerItems.FirstOrDefault(i => i.item != null && i.item.id == id);
        }

        float upgradeValue = 0;
        if (itemInfo != null && inventory != null)
        {
            upgradeValue = inventory.GetUpgradeValueFromInventoryItem(itemInfo, type, upgrade, levelDelta);
        }

        return (1f * baseValue) * (1 + upgradeValue);
    }

    /// <summary>
    /// Tech upgrades needed by all levels before this one, e.g. levels needing 3 and 5 give 8 for
    /// level 2.
    /// </summary>
    public int GetNeedSubsystemCountBeforeCurrentLevel(int level)
    {
        int result = 0;
        for (int i = 0; i < level && i < baseUpgrade.levels.Length; i++)
        {
            result += baseUpgrade.levels[i].subsystemLevel;
        }
        return result;
    }

    /// <summary>
    /// Levels the player's copy of this ship has taken (0 when not owned).
    /// </summary>
    public int GetProgressLevel()
    {
        var shipInfo = SingletonObject<InventoryManager>.Instance.GetInventoryItem(id);
        if (shipInfo == null || baseUpgrade == null)
        {
            return 0;
        }
        var level = shipInfo.GetInsideItem(baseUpgrade);
        return level != null ? (int)level.count : 0;
    }

    /// <summary>
    /// True when the owned ship has the tech upgrades its next level needs and can take it now.
    /// </summary>
    public bool IsLevelUp()
    {
        if (baseUpgrade == null || baseUpgrade.levels == null)
        {
            return false;
        }
        var shipInfo = SingletonObject<InventoryManager>.Instance.GetInventoryItem(id);
        int level = GetProgressLevel();
        if (shipInfo == null || level >= baseUpgrade.levels.Length)
        {
            return false;
        }
        // Every upgrade but the level track is a tech upgrade, as InventoryManager counts them.
        int techUpgrades = shipInfo.containsItems.Where(x => x.item is UpgradeItem && !(x.item is LevelUpgradeItem)).Sum(x => (int)x.count);
        return techUpgrades >= (int)baseUpgrade.levels[level].subsystemLevel + GetNeedSubsystemCountBeforeCurrentLevel(level);
    }
}
