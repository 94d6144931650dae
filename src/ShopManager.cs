using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The shop's offers and price tables: ships with their weapons, subsystem upgrades, weapon
/// upgrade prices, camouflages, horns, flags and signal flags, and the one-off prices.
/// </summary>
public class ShopManager : SingletonObject<ShopManager>
{
    public List<ShipShopItem> ships = new List<ShipShopItem>();

    /// <summary>Ship subsystem upgrades, enabled ones first; the price table is per level.</summary>
    public List<UpgradeShopItem> upgrades = new List<UpgradeShopItem>();

    /// <summary>Price tables of the weapon upgrades, one Soft entry per level.</summary>
    public List<UpgradeShopItem> weaponUpgrades = new List<UpgradeShopItem>();

    public List<CamoShopItem> camos = new List<CamoShopItem>();
    public List<BaseShopItem> horns = new List<BaseShopItem>();
    public List<BaseShopItem> flags = new List<BaseShopItem>();
    public List<BaseShopItem> signals = new List<BaseShopItem>();

    /// <summary>Ship experience for the next subsystem upgrade, by the tech upgrades the ship
    /// has; the last entry holds beyond the table. Multiplied by the ship's tier.</summary>
    public int[] subsystemExpCosts = new int[] { 100 };

    [Header("Prices")]
    public int priceGGHard = 1;
    public CurrencyCost priceRename;

    [Header("Draft highlight")]
    public float draftBlinkSpeed = 1f;
    public Color draftColor = Color.white;

    /// <summary>
    /// Ships of one class (0..2 as ShipClassEnum), or all of them for any negative value.
    /// </summary>
    public IEnumerable<ShipShopItem> GetAvailableShips(int shipClass = -1)
    {
        if (shipClass < 0)
        {
            return ships.Where(x => x != null && x.item != null);
        }
        return ships.Where(x => x != null && x.item != null && (int)((ShipInventoryItem)x.item).classType == shipClass);
    }

    public ShipShopItem GetShip(InventoryInfoItem ship)
    {
        return ships.FirstOrDefault(x => x.item.id == ship.item.id);
    }

    /// <summary>
    /// The weapons and abilities sold for that ship.
    /// </summary>
    public IEnumerable<WeaponShopItem> GetAvailableWeapons(InventoryItem ship)
    {
        var shopShip = ship == null ? null : ships.FirstOrDefault(x => x.item.id == ship.id);
        if (shopShip == null)
        {
            return Enumerable.Empty<WeaponShopItem>();
        }
        return shopShip.weapons.Where(x => x != null && x.item != null && x.isEnabled);
    }

    /// <summary>
    /// The weapons for that ship that fit the slot.
    /// </summary>
    public IEnumerable<WeaponShopItem> GetAvailableWeapons(InventoryItem ship, SlotTypes slot)
    {
        return GetAvailableWeapons(ship).Where(x => x.slots != null && x.slots.Contains(slot));
    }

    public IEnumerable<BaseShopItem> GetAvailableCamos(ShipInventoryItem ship)
    {
        return camos.Where(x => x != null && x.isEnabled).Cast<BaseShopItem>();
    }

    public IEnumerable<BaseShopItem> GetAvailableHorns(ShipInventoryItem ship)
    {
        return horns.Where(x => x != null && x.isEnabled);
    }

    public IEnumerable<BaseShopItem> GetAvailableFlags(ShipInventoryItem ship)
    {
        return flags.Where(x => x != null && x.isEnabled);
    }

    public IEnumerable<BaseShopItem> GetAvailableSignalFlags(ShipInventoryItem ship)
    {
        return signals.Where(x => x != null && x.isEnabled);
    }

    /// <summary>
    /// The per-level price table of a weapon (or subsystem) upgrade, or null.
    /// </summary>
    public CurrencyOffer GetCostItem(UpgradeItem upgrade)
    {
        var shopItem = weaponUpgrades.Concat(upgrades).FirstOrDefault(x => x.item != null && x.item.id == upgrade.id);
        return shopItem != null ? shopItem.cost : null;
    }

    /// <summary>
    /// Price in type of the subsystem upgrade's next level (currentCount to currentCount + 1) on
    /// that ship: the table's entry for the level (the last one past its end) times the ship's
    /// tier. Null when the upgrade has no price in that currency.
    /// </summary>
    public CurrencyCost GetSubsystemCurrencyCost(string upgradeId, CurrencyType type, int currentCount, ShipInventoryItem ship)
    {
        var shopItem = upgrades.FirstOrDefault(x => x.item != null && x.item.id == upgradeId);
        if (shopItem == null || shopItem.cost == null)
        {
            return null;
        }
        var price = shopItem.cost.GetCost(type, currentCount) ?? shopItem.cost.costList.LastOrDefault(x => x.type == type);
        if (price == null)
        {
            return null;
        }
        return new CurrencyCost(type, (int)price.cost * Mathf.Max(1, ship.tier));
    }

    /// <summary>
    /// Ship experience the next subsystem upgrade costs, given all the tech upgrades the ship has.
    /// </summary>
    public int GetSubsystemExpCost(int techUpgradesInShip, ShipInventoryItem ship)
    {
        int index = Mathf.Clamp(techUpgradesInShip, 0, subsystemExpCosts.Length - 1);
        return subsystemExpCosts[index] * Mathf.Max(1, ship.tier);
    }
}
