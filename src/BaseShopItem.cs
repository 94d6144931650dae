using System;
using System.Linq;

/// <summary>
/// One offer of the shop: the item, its price and unlock requirements, and how it can be had.
/// </summary>
[Serializable]
public class BaseShopItem
{
    public InventoryItem item;
    public CurrencyOffer cost;
    /// <summary>When set, the item is also sold for real money.</summary>
    public IAPItem iap;
    /// <summary>Free stock item: never bought, listed first.</summary>
    public bool isDefault;
    /// <summary>Only dropped by chests; not for sale.</summary>
    public bool isFromChest;
    /// <summary>Released; disabled offers are hidden unless owned.</summary>
    public bool isEnabled = true;

    /// <summary>
    /// True while the player does not meet the first requirement of the price, checked in the
    /// order the shop shows them: rank, current ship level, branch specialisation, class
    /// specialisation.
    /// </summary>
    public virtual bool IsLocalLocked()
    {
        if (cost == null || !cost.HaveRequirements())
        {
            return false;
        }

        var inventory = SingletonObject<InventoryManager>.Instance;
        CurrencyCost requirement;
        if ((requirement = cost.GetCost(CurrencyType.Level, 0)) != null)
        {
            return (int)requirement.cost > SingletonObject<CurrencyManager>.Instance.CurrentLevel;
        }
        if ((requirement = cost.GetCost(CurrencyType.ShipLevel, 0)) != null)
        {
            return (int)requirement.cost > inventory.GetLevelUpgradesInCurrentShip();
        }
        if ((requirement = cost.GetCost(CurrencyType.Specialization, 0)) != null)
        {
            var ship = this as ShipShopItem;
            if (ship == null || inventory.HasItem(item))
            {
                return false;
            }
            return (int)requirement.cost > inventory.GetSpecForBranch(ship.branchStartId);
        }
        foreach (var spec in new[] { CurrencyType.SpecDestroyer, CurrencyType.SpecCruiser, CurrencyType.SpecBattleship })
        {
            if ((requirement = cost.GetCost(spec, 0)) != null)
            {
                return (int)requirement.cost > inventory.GetSpecUpgradesInClass(spec);
            }
        }
        return false;
    }
}

/// <summary>
/// A ship offer, placed in the research tree by its branch, with its stock fit-out and the
/// weapons its artillery window sells.
/// </summary>
[Serializable]
public class ShipShopItem : BaseShopItem
{
    /// <summary>The branch (InventoryManager.branches index) the ship belongs to.</summary>
    public int branchId;
    /// <summary>The branch whose specialisation unlocks the ship; differs from branchId when
    /// another line opens it.</summary>
    public int branchStartId;
    /// <summary>Place in its branch; 0 is the line's start.</summary>
    public int branchPosition;
    /// <summary>Weapons fitted when the ship is granted or bought, and its stock camouflage.</summary>
    public DefaultWeaponShopItem[] defaultItems = new DefaultWeaponShopItem[0];
    /// <summary>Weapons and abilities sold for this ship; each slot needs at least one.</summary>
    public WeaponShopItem[] weapons = new WeaponShopItem[0];

    public DefaultWeaponShopItem[] GetDefaultItems()
    {
        return defaultItems;
    }

    public InventoryManager.BranchInfo GetMyBranchInfo()
    {
        return SingletonObject<InventoryManager>.Instance.branches.FirstOrDefault(x => x.index == branchId);
    }

    public InventoryManager.BranchInfo GetRequestedBranchInfo()
    {
        return SingletonObject<InventoryManager>.Instance.branches.FirstOrDefault(x => x.index == branchStartId);
    }

    /// <summary>
    /// True when levelledShip's last level has just met this ship's specialisation requirement:
    /// the requirement is on levelledShip's branch and equals that branch's specialisation now.
    /// </summary>
    public bool IsNew(ShipShopItem levelledShip)
    {
        if (levelledShip == null || levelledShip == this || cost == null)
        {
            return false;
        }
        var requirement = cost.GetCost(CurrencyType.Specialization, 0);
        if (requirement == null || branchStartId != levelledShip.branchId)
        {
            return false;
        }
        var inventory = SingletonObject<InventoryManager>.Instance;
        return !inventory.HasItem(item) && (int)requirement.cost == inventory.GetSpecForBranch(branchStartId);
    }
}

/// <summary>
/// A weapon or ability offer and the ship slots it may take.
/// </summary>
[Serializable]
public class WeaponShopItem : BaseShopItem
{
    public SlotTypes[] slots = new SlotTypes[0];
}

/// <summary>
/// A camouflage offer.
/// </summary>
[Serializable]
public class CamoShopItem : BaseShopItem
{
}

/// <summary>
/// A ship subsystem upgrade offer, or the price table of a weapon upgrade.
/// </summary>
[Serializable]
public class UpgradeShopItem : BaseShopItem
{
}

/// <summary>
/// An item a ship comes with, and the slot it is fitted to.
/// </summary>
[Serializable]
public class DefaultWeaponShopItem
{
    public InventoryItem item;
    public SlotTypes slot;
    public bool isUsed = true;
}
