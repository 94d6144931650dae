/*
 * Keeps the player's owned items as a list of InventoryInfoItem entries, and each entry can hold
 * nested entries: ships carry fitted upgrades, weapons and flags, and weapons carry their own
 * upgrades. On Awake the list is rebuilt from JSON stored in ObscuredPrefs under "inventory", then
 * any missing start items are added along with their default fittings. The change paths end in
 * SavePlayerItems, which writes the JSON back and starts a cloud save. Queries and sums all read
 * the same playerItems list, mostly matching by item id, while the ship-fitting methods match the
 * ship by reference. The current ship is the ship entry whose isUsed flag is set, and the getters
 * repair that flag when none or several are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJson;
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

using BralaVik.SaveCloud;


/// <summary>
/// A singleton component that also implements the JSON interface used to persist playerItems; it
/// reads ShopManager's singleton for default fittings and branch sums.
/// </summary>
public class InventoryManager : SingletonObject<InventoryManager>, ISerializableObjectJson
{

    /// <summary>
    /// Maps one ship class to its three icon variants, which GetClassIcon chooses between.
    /// </summary>
    [Serializable]
    public class TypeIconsInfo
    {
        public ShipClassEnum shipClass;
        public Sprite icon;
        public Sprite iconElite;
        public Sprite iconContur;
    }

    [Serializable]
    public class WeaponIconsInfo
    {
        public EquipmentTypes equipmentTypes;
        public Sprite icon;
    }

    /// <summary>
    /// Display data for a ship branch. Localisation keys are built from name, so a name of "x"
    /// reads "items/x", "items/x_sub" and "items/x_desc", and GetGroupName puts the localised name
    /// into the "BranchGroup" format string.
    /// </summary>
    [Serializable]
    public class BranchInfo
    {
        public int index;
        public string name;
        public Sprite icon;
        public Color32 colorBack;
        public Color32 colorText;
        public ShipClassEnum mainType;

        public string GetName()
        {
            return I2.Loc.ScriptLocalization.Get("items/" + name);
        }

        public string GetGroupName()
        {
            return string.Format(I2.Loc.ScriptLocalization.Get("BranchGroup"), I2.Loc.ScriptLocalization.Get("items/" + name));
        }

        public string GetSubtitle()
        {
            return I2.Loc.ScriptLocalization.Get("items/" + name + "_sub");
        }

        public string GetDescription()
        {
            return I2.Loc.ScriptLocalization.Get("items/" + name + "_desc");
        }
    }
    	
	/// <summary>
	/// The prefs key under which the whole inventory JSON is stored and read back.
	/// </summary>
	public const string InventoryPrefsKey = "inventory";

    /// <summary>
    /// A scratch dictionary rebuilt by each save and replaced by each load; it is keyed by ItemId,
    /// so two entries with the same ItemId leave only the later one in the saved JSON.
    /// </summary>
    protected Dictionary<string, object> jsonDataDict;

    /// <summary>
    /// The catalogue of every known item, searched by GetItem and scanned for upgrades when stat
    /// totals are summed.
    /// </summary>
    public InventoryItem[] allItems;
    /// <summary>
    /// The cap passed as maxCount by AddUpgradeToShip, so a ship upgrade's count stops at this
    /// value.
    /// </summary>
    public int upgradeMaxCount = 10;

    /// <summary>
    /// Items granted after loading when the player owns no entry with the same ItemId.
    /// </summary>
    public InventoryInfoItem[] startItems;

    public NationInfo[] nations;
    public TypeIconsInfo[] classes;
    public WeaponIconsInfo[] weaponTypes;
    public BranchInfo[] branches;

    public Ability[] battleBuffs;

    /// <summary>
    /// Despite the header, this is the live inventory: every query and change in this class reads
    /// or edits this list, and it is what gets saved.
    /// </summary>
    [Header("Only for Debug")]
    public List<InventoryInfoItem> playerItems;

    /// <summary>
    /// Order matters here: saved items must be loaded first, so that AddDefaultItems fills in only
    /// the start items that are missing instead of duplicating owned ones.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        LoadPlayerItems();
        AddDefaultItems();
    }

    /// <summary>
    /// Saves on quit so that in-memory changes not yet written, such as isUsed flags set by the
    /// current-ship getters, reach storage.
    /// </summary>
    protected virtual void OnApplicationQuit()
    {
        SavePlayerItems();
    }

    /// <summary>
    /// Returns the icon of the first matching nation row, or null when the nation is not listed.
    /// </summary>
    public virtual Sprite GetNationIcon(NationEnum nation)
    {
        for (int i = 0; i < nations.Length; i++) 
        {
            if (nations[i].nation == nation)
            {
                return nations[i].icon;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the contour sprite when contur is set, even if elite is also set, then the elite
    /// sprite, then the plain one; null when the class has no row in classes.
    /// </summary>
    public virtual Sprite GetClassIcon(ShipClassEnum shipClass, bool elite = false, bool contur = false)
    {
        for (int i = 0; i < classes.Length; i++) 
        {
            if (classes[i].shipClass == shipClass)
            {
                if (contur)
                {
                    return classes[i].iconContur;
                }

                if (elite)
                {
                    return classes[i].iconElite;
                }
                return classes[i].icon;
            }
        }
        return null;
    }

	public virtual string GetClassLocalName(ShipClassEnum shipClass)
	{
		// The enum's name forms the key, so ShipClassEnum.Type2 looks up "VEHICLE_Type2".
		return I2.Loc.ScriptLocalization.Get(string.Format("VEHICLE_{0}", shipClass));
	}


    #region ISerializable

	/// <summary>
	/// Serialises each entry's own GetData result under its ItemId into one JSON object.
	/// </summary>
	public virtual string GetDataInJson()
	{
		jsonDataDict = new Dictionary<string, object>();
		for (int i = 0; i < playerItems.Count; i++) 
		{
			jsonDataDict[playerItems[i].ItemId] = playerItems[i].GetData();
		}
		return Json.Serialize(jsonDataDict);
	}

	public virtual void LoadDataFromJson(string jsonData)
	{
		// A null or empty string, as on a first run, leaves playerItems as it is, so entries set
		// in the inspector survive.
		if (!string.IsNullOrEmpty(jsonData))
		{
			playerItems.Clear();
			jsonDataDict = Json.Deserialize(jsonData) as Dictionary<string, object>;
			foreach (var kv in jsonDataDict)
			{
				// Keys are ignored on load; each value rebuilds a top-level entry with no parent.
				playerItems.Add(new InventoryInfoItem(kv.Value, null));
			}
		}
	}

    public virtual object GetData()
    {
        return null;
    }

    public virtual void LoadData(object list)
    {
    }

    #endregion
    #region Player Inventory

	#region Items

	public virtual void AddDefaultItems()
	{
		for (int i = 0; i < startItems.Length; i++) 
		{
			var currentItemInfo = startItems[i];
			// Presence is checked by ItemId only, so a start item that is already owned is skipped
			// together with its default fittings.
			if (!playerItems.Any(item => item.ItemId == currentItemInfo.ItemId))
			{
				// Adds the item with count 1 and the default cap of 1; this call also saves on its
				// own.
				AddPlayerItem(currentItemInfo, 1);
                Debug.Log("Add default ship '" + currentItemInfo + "'");
                if (currentItemInfo.item.itemType == ItemTypeEnum.Ship)
                {
                    // The shop entry is found by reference to the same item object, and a ship
                    // with no shop entry gets no fittings.
                    var ship = SingletonObject<ShopManager>.Instance.ships.FirstOrDefault(x => x != null && x.item == currentItemInfo.item);
                    if (ship != null)
                    {
                        foreach (var itemInShip in ship.GetDefaultItems())
                        {
                            Debug.Log("Add default item '" + itemInShip.item + "'");
                            // AddItemToShip finds the ship just added because it matches by
                            // reference and this is the same object. Each fitting is flagged used
                            // so GetUseEquipmentFromItem treats it as equipped, and only weapons
                            // get a slot.
                            var fittedItem = AddItemToShip(ship.item, itemInShip.item, 1);
                            fittedItem.isUsed = true;
                            if (itemInShip.item is Weapon)
                            {
                                fittedItem.Slot = itemInShip.slot;
                            }
                        }
                    }
                }
            }
        }
        // One final save covers the fittings, although each add above has already saved.
        SingletonObject<InventoryManager>.Instance.SavePlayerItems();
    }

	public virtual void LoadPlayerItems()
	{
		// A missing key yields an empty string, which LoadDataFromJson treats as nothing to load.
		string jsonData = ObscuredPrefs.GetString(InventoryPrefsKey, string.Empty);
		LoadDataFromJson(jsonData);
	}

	public virtual void SavePlayerItems()
	{
        // While this flag is set nothing is written, neither to prefs nor to the cloud.
        if (SantaClaus.HidePresents)
        {
            return;
        }
		string jsonData = GetDataInJson();
        ObscuredPrefs.SetString(InventoryPrefsKey, jsonData);
        // Each local save is followed by a new cloud save.
        CloudSaveManager.CreateNewSave();
    }

    /// <summary>
    /// Returns the stored entry after the change, or the new entry. It returns null for a null
    /// item, before any save. It also returns null when an unowned item is given a count of zero or
    /// less; nothing is added, but the save still runs when save is true.
    /// </summary>
    public virtual InventoryInfoItem AddPlayerItem(InventoryItem item, int count, int maxCount = 1, bool overrideMaxCount = false, bool save = true)
    {
        InventoryInfoItem result = null;
        if (item == null)
        {
            Debug.LogError("Error: Item == null. Return");
            return null;
        }
        var playerInfoItem = playerItems.FirstOrDefault(i => i.ItemId == item.id);
        if (playerInfoItem != null)
        {
            result = playerInfoItem;
            // The cap is the stored entry's own maxCount unless overrideMaxCount is set. Removing
            // more than is owned stops at 0, for example 3 + (-5) gives 0, and the entry stays in
            // the list.
            playerInfoItem.count = Mathf.Clamp(playerInfoItem.count + count, 0, overrideMaxCount ? maxCount : playerInfoItem.maxCount);
        }
        else if (count > 0)
        {
            result = new InventoryInfoItem(item, count, maxCount, null);
            playerItems.Add(result);
        }

        if (save)
        {
            SavePlayerItems();
        }

        return result;
    }

    public virtual InventoryInfoItem AddPlayerItem(InventoryInfoItem itemInfo, int count, int maxCount = 1, bool save = true)
    {
        if (itemInfo == null)
        {
            Debug.LogError("Error: ItemInfo == null. Return");
            return null;
        }
        // overrideMaxCount is always false here, so maxCount only applies when a new entry is
        // created.
        return AddPlayerItem(itemInfo.item, count, maxCount, false, save);
    }

    /// <summary>
    /// Returns the first entry with the same id, or null when the item is not owned.
    /// </summary>
    public virtual InventoryInfoItem GetPlayerInfoItem(InventoryItem item)
    {
        return playerItems.FirstOrDefault(i => i.item.id == item.id);
    }

    public virtual bool HasItem(InventoryItem item)
    {
        return playerItems.Any(i => i.item.id == item.id);
    }

    #endregion
    #region Player Inventory Ships and Contains Items

    /// <summary>
    /// Resolves the ship's entry by id; an unowned ship gives null and therefore no upgrade.
    /// </summary>
    public virtual InventoryInfoItem GetUpgradeInShip(InventoryItem ship, UpgradeItem upgrade)
    {
        var shipInfo = playerItems.FirstOrDefault(i => i.item.id == ship.id);
		return GetUpgradeInInventoryItem(shipInfo, upgrade);
	}

	/// <summary>
	/// Looks two levels down: the upgrade must sit inside the item fitted in the ship, such as a
	/// weapon's upgrade.
	/// </summary>
	public virtual InventoryInfoItem GetUpgradeInInventoryItem(InventoryItem ship, InventoryItem item, UpgradeItem upgrade)
    {
        var shipInfo = playerItems.FirstOrDefault(i => i.item.id == ship.id);
		return GetUpgradeInInventoryItem(shipInfo.GetInsideItem(item), upgrade);
	}

	/// <summary>
	/// Does the same for the current ship, which GetCurrentShip may choose and flag as a side
	/// effect.
	/// </summary>
	public virtual InventoryInfoItem GetUpgradeInCurrentShipInventoryItem(InventoryItem item, UpgradeItem upgrade)
	{
        var playerInfoShip = playerItems.FirstOrDefault(i => i.item.id == GetCurrentShip().id);
        return GetUpgradeInInventoryItem(playerInfoShip.GetInsideItem(item), upgrade);
	}

	/// <summary>
	/// Returns the first upgrade entry directly inside item whose id matches. It returns null when
	/// item or its contents are missing, or when nothing matches.
	/// </summary>
	public virtual InventoryInfoItem GetUpgradeInInventoryItem(InventoryInfoItem item, UpgradeItem upgrade)
    {
        if (item != null && item.containsItems != null)
        {
            var upgrades = item.containsItems.Where(i => i.item.itemType == ItemTypeEnum.Upgrade);

            if (upgrades == null)
            {
                return null;
            }

            return upgrades.FirstOrDefault(u => u.item.id == upgrade.id);
        }
        return null;
    }

	public virtual float GetUpgradeValueFromShip(InventoryItem ship, CharacteristicsEnum type, UpgradeItem upgradeItem = null, int delta = 0)
    {
        var shipInfo = playerItems.FirstOrDefault(i => i.item.id == ship.id);
		return GetUpgradeValueFromInventoryItem(shipInfo, type, upgradeItem, delta);
	}

	/// <summary>
	/// Computes a stat value. With no upgradeItem, it sums every catalogue upgrade that affects
	/// type, each read at the level item owns plus delta, and then adds the flags in use. With an
	/// upgradeItem, it returns that one upgrade's value alone. Ships use the class-specific
	/// GetValue overload; other items use the plain one.
	/// </summary>
	public virtual float GetUpgradeValueFromInventoryItem(InventoryInfoItem item, CharacteristicsEnum type, UpgradeItem upgradeItem = null, int delta = 0)
	{
	   if (item != null && upgradeItem == null)
		{
			var upgradesFromAll = allItems
				.Where(i => i.itemType == ItemTypeEnum.Upgrade)
				.Select(i => i as UpgradeItem)
				.Where(i => i.values.Any(v => v.type == type));

			float result = 0f;
			foreach (var upg in upgradesFromAll)
			{
				var itemUpgr = GetUpgradeInInventoryItem(item, upg);
				if (item.item is ShipInventoryItem)
				{
                    var shipClass = (item.item as ShipInventoryItem).classType;
					if (itemUpgr != null)
					{
						// The level is the owned count plus delta, so with 3 owned and a delta of
						// 1 the value is read at level 4. An unowned upgrade is read at level
						// delta, which is 0 when no delta is given.
						result += upg.GetValue(shipClass, type, (int)itemUpgr.count + delta);
					}
					else
					{
						result += upg.GetValue(shipClass, type, delta);
					} 
				}
				else
				{
					if (itemUpgr != null)
					{
						result += upg.GetValue(type, (int)itemUpgr.count + delta);
					}
					else
					{
						result += upg.GetValue(type, delta);
					} 
				}

			}
            // Each fitted flag that is in use adds its value at level 1. Flags count only toward
            // the total, not when a single upgradeItem is asked for.
            if (item.containsItems != null)
            {
                foreach (var flag in item.containsItems)
                {
                    if (flag.isUsed && flag.item is FlagInventoryItem)
                    {
                        result += (flag.item as FlagInventoryItem).GetValue(type, 1);
                    }
                }
            }

			return result;
		}
		else if (upgradeItem != null && item != null && item.item is ShipInventoryItem)
		{
		   var itemUpgr = GetUpgradeInInventoryItem(item, upgradeItem);
			if (itemUpgr != null)
			{
				return upgradeItem.GetValue((item.item as ShipInventoryItem).classType, type, (int)itemUpgr.count + delta);
			}
			else
			{
				return upgradeItem.GetValue((item.item as ShipInventoryItem).classType, type, delta);
			} 
		}
		else if (upgradeItem != null)
		{
			var itemUpgr = GetUpgradeInInventoryItem(item, upgradeItem);
			if (itemUpgr != null)
			{
				return upgradeItem.GetValue(type, (int)itemUpgr.count + delta);
			}
			else
			{
            	return upgradeItem.GetValue(type, delta);
			} 
		}

		// Reached only when both item and upgradeItem are null.
		return 0f;
	}

    /// <summary>
    /// Ignores ships the player does not own. Otherwise only the ship entries whose ItemId equals
    /// the id end up flagged used, and every other ship is cleared. Nothing is saved here.
    /// </summary>
    public virtual void SetCurrentShip(InventoryItem ship)
    {
        if (!playerItems.Any(x => x.item.itemType == ItemTypeEnum.Ship && x.item.id == ship.id))
        {
            return;
        }
        var ships = playerItems.Where(i => i.item.itemType == ItemTypeEnum.Ship);
        foreach (var item in ships)
        {
            item.isUsed = item.ItemId == ship.id;
        }
    }

    public virtual List<ShipInventoryItem> GetAllPlayerShips()
    {
        // Ship entries are cast with as, so a ship-typed entry whose item is another class appears
        // as null in the result.
        var ships = playerItems.Where(i => i.item.itemType == ItemTypeEnum.Ship);

        List<ShipInventoryItem> result = new List<ShipInventoryItem>();
        foreach (var item in ships)
        {
            result.Add(item.item as ShipInventoryItem);
        }
        return result;
    }

    public virtual List<InventoryInfoItem> GetAllPlayerPorts()
    {
        return playerItems.Where(i => i.item.itemType == ItemTypeEnum.Port).ToList();
    }

    public virtual List<InventoryInfoItem> GetAllPlayerShipsItems()
    {
        return playerItems.Where(i => i.item.itemType == ItemTypeEnum.Ship).ToList();
    }

    /// <summary>
    /// Picks the first ship flagged used. If none is flagged, it flags and returns the last owned
    /// ship; otherwise it clears the flag on ships with a different id, so a single ship stays
    /// current. These flag changes are not saved here.
    /// </summary>
    public virtual ShipInventoryItem GetCurrentShip()
    {
        var currentShipInfo = playerItems.FirstOrDefault(i => i.item.itemType == ItemTypeEnum.Ship && i.isUsed);
        if (currentShipInfo == null)
        {
            var lastShipInfo = playerItems.LastOrDefault(i => i.item.itemType == ItemTypeEnum.Ship);
            lastShipInfo.isUsed = true;
            return lastShipInfo.item as ShipInventoryItem;
        }
        else
        {
            var otherShips = playerItems.Where(i => i.item.itemType == ItemTypeEnum.Ship && i.item.id != currentShipInfo.item.id);
            foreach (var item in otherShips)
            {
                item.isUsed = false;
            }
        }

        return currentShipInfo.item as ShipInventoryItem;
    }

    /// <summary>
    /// Uses the same selection and flag repair as GetCurrentShip, but returns the entry instead of
    /// the item.
    /// </summary>
    public virtual InventoryInfoItem GetCurrentShipItem()
    {
        var currentShipInfo = playerItems.FirstOrDefault(i => i.item.itemType == ItemTypeEnum.Ship && i.isUsed);
        if (currentShipInfo == null)
        {
            var lastShipInfo = playerItems.LastOrDefault(i => i.item.itemType == ItemTypeEnum.Ship);
            lastShipInfo.isUsed = true;
            return lastShipInfo;
        }
        else
        {
            var otherShips = playerItems.Where(i => i.item.itemType == ItemTypeEnum.Ship && i.item.id != currentShipInfo.item.id);
            foreach (var item in otherShips)
            {
                item.isUsed = false;
            }
        }

        return currentShipInfo;
    }

    public virtual InventoryInfoItem GetPlayerCurrentShipInfoItem()
    {
        return GetPlayerInfoItem(GetCurrentShip());
    }

	/// <summary>
	/// Applies upgradeMaxCount as the cap, so with 9 owned and a cap of 10, adding 3 stores 10.
	/// </summary>
	public virtual InventoryInfoItem AddUpgradeToShip(InventoryItem ship, UpgradeItem upgrade, int count = 1)
    {
        var inventoryInfoItem = AddItemToShip(ship, upgrade, count, upgradeMaxCount);

        SavePlayerItems();
        return inventoryInfoItem;
    }

    /// <summary>
    /// Finds the ship entry by reference, not by id, so ship must be the same object the player
    /// entry holds. An existing fitting is clamped to 0..maxCount; otherwise a new entry parented
    /// to the ship is added. For an unknown ship it returns null but still saves.
    /// </summary>
    public virtual InventoryInfoItem AddItemToShip(InventoryItem ship, InventoryItem item, int count = 1, int maxCount = 1)
    {
        InventoryInfoItem result = null;
        var playerInfoShip = playerItems.FirstOrDefault(i => i.item == ship);
        if (playerInfoShip != null)
        {
            var playerInfoItem = playerInfoShip.containsItems.FirstOrDefault(i => i.item.id == item.id);
            if (playerInfoItem != null)
            {
                playerInfoItem.count = Mathf.Clamp(playerInfoItem.count + count, 0, maxCount);
                result = playerInfoItem;
            }
            else
            {
                var upgrade = new InventoryInfoItem(item, count, maxCount, playerInfoShip);
                playerInfoShip.containsItems.Add(upgrade);
                result = upgrade;
            }
        }

        SavePlayerItems();

        return result;
    }

    /// <summary>
    /// The two-level version: find the ship, then the fitted subItem inside it, then item inside
    /// that, such as an upgrade on a weapon. It returns null if either level is missing; clamping
    /// and saving work as in AddItemToShip.
    /// </summary>
    public virtual InventoryInfoItem AddItemToItem(InventoryItem ship, InventoryItem subItem, InventoryItem item, int count = 1, int maxCount = 1)
    {
        Debug.Log("AddItemToItem");
        InventoryInfoItem result = null;
        var playerInfoShip = playerItems.FirstOrDefault(i => i.item == ship);
        if (playerInfoShip != null)
        {
            var playerSubItem = playerInfoShip.containsItems.FirstOrDefault(i => i.item.id == subItem.id);
            if (playerSubItem != null)
            {
                var playerInfoItem = playerSubItem.containsItems.FirstOrDefault(i => i.item.id == item.id);
                if (playerInfoItem != null)
                {
                    playerInfoItem.count = Mathf.Clamp(playerInfoItem.count + count, 0, maxCount);
                    result = playerInfoItem;
                }
                else
                {
                    var upgrade = new InventoryInfoItem(item, count, maxCount, playerSubItem);
                    playerSubItem.containsItems.Add(upgrade);
                    result = upgrade;
                }
            }
        }

        SavePlayerItems();

        return result;
    }

    /// <summary>
    /// Returns a lazy query over the ship's direct contents that are UpgradeItem, level upgrades
    /// included; null when the ship, matched by reference, is not owned.
    /// </summary>
    public virtual IEnumerable<InventoryInfoItem> GetAllUpgradesFromShip(InventoryItem ship)
    {
        var playerInfoShip = playerItems.FirstOrDefault(i => i.item == ship);
        if (playerInfoShip != null)
        {
            return playerInfoShip.containsItems.Where(i => i.item is UpgradeItem);
        }
        return null;
    }

    #endregion
    #region Player Inventory Get Items

    public virtual InventoryItem GetUseEquipmentFromShip(InventoryItem ship, EquipmentTypes type)
    {
        var playerInfoShip = playerItems.FirstOrDefault(i => i.item == ship);
        return GetUseEquipmentFromItem(playerInfoShip, type);
    }

    /// <summary>
    /// Prefers a fitting of that type already flagged used. Otherwise it flags the last one as used
    /// and returns it, so this read can change state. It returns null when nothing of that type is
    /// fitted.
    /// </summary>
    public virtual InventoryItem GetUseEquipmentFromItem(InventoryInfoItem itemInfo, EquipmentTypes type)
    {
        if (itemInfo != null)
        {
            var equipments = itemInfo.containsItems.Where(i => i.item is Equipment && (i.item as Equipment).equipmentType == type);

            var inUse = equipments.FirstOrDefault(i => i.isUsed);
            if (inUse != null)
            {
                return inUse.item;
            }

            var equiped = equipments.LastOrDefault();
            if (equiped != null)
            {
                equiped.isUsed = true;
                return equiped.item;
            }

        }
        return null;
    }

    public virtual IEnumerable<InventoryInfoItem> GetItemsFromType(ItemTypeEnum type)
    {
        return playerItems.Where(i => i != null && i.item != null && i.item.itemType == type);
    }

    /// <summary>
    /// Searches the catalogue, not the player's items; GetInventoryItem below searches owned
    /// entries.
    /// </summary>
    public virtual InventoryItem GetItem(string id)
    {
        return allItems.FirstOrDefault(i => i != null && i.id != null && i.id.Equals(id));
    }

    public virtual InventoryInfoItem GetInventoryItem(string id)
    {
        return playerItems.FirstOrDefault(i => i != null && i.item != null && i.item.id.Equals(id));
    }

    public virtual int GetSpecUpgradesInClass(InventoryItem ship)
    {
        return GetSpecUpgradesInClass((ship as ShipInventoryItem).classType);
    }

    /// <summary>
    /// Sums, over owned non-premium ships of the class, the count of the first LevelUpgradeItem in
    /// each; a ship with none adds 0. Two Type2 ships at levels 3 and 5 give 8.
    /// </summary>
    public virtual int GetSpecUpgradesInClass(ShipClassEnum type)
    {
        return playerItems.Where(i => i != null && i.item != null && i.item.itemType == ItemTypeEnum.Ship &&
        (i.item as ShipInventoryItem).classType == type && !(i.item as ShipInventoryItem).premium).Sum(j => {
            return j.containsItems.Count(x => x.item is LevelUpgradeItem) > 0 ? 
            (int)j.containsItems.FirstOrDefault(x => x.item is LevelUpgradeItem).count : 0;
        });
    }

    /// <summary>
    /// Maps the three spec currencies to ship classes Type1 to Type3; any other currency logs an
    /// error and gives 0.
    /// </summary>
    public virtual int GetSpecUpgradesInClass(CurrencyType type)
    {
        switch(type)
        {
            case CurrencyType.SpecDestroyer:
                return GetSpecUpgradesInClass(ShipClassEnum.Type1);
            case CurrencyType.SpecCruiser:
                return GetSpecUpgradesInClass(ShipClassEnum.Type2);
            case CurrencyType.SpecBattleship:
                return GetSpecUpgradesInClass(ShipClassEnum.Type3);
            default:
			    Debug.LogError("GetSpecUpgrades for " + type);
                return 0;
        }
    }

    /// <summary>
    /// Sums the first level upgrade's count over the branch's shop ships whose isFromChest is false
    /// and iap is null, counting only ships the player owns.
    /// </summary>
    public int GetSpecForBranch(int id)
    {
        int result = 0;
        foreach (var ship in SingletonObject<ShopManager>.Instance.ships.Where(x => x.branchId == id && !x.isFromChest && x.iap == null))
        {
            var playerShip = GetInventoryItem(ship.item.id);
            if (playerShip != null)
            {
                if (playerShip.containsItems.Any(x => x.item is LevelUpgradeItem))
                {
                    result += (int)playerShip.containsItems.FirstOrDefault(x => x.item is LevelUpgradeItem).count;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Finds the shop entry by id and uses its branch index.
    /// </summary>
    public int GetSpecForBranch(InventoryItem shipItem)
    {
        var shopShip = SingletonObject<ShopManager>.Instance.ships.FirstOrDefault(x => x.item.id.Equals(shipItem.id));
        return GetSpecForBranch(shopShip.GetMyBranchInfo().index);
    }

    /// <summary>
    /// The inverse of the currency mapping above; an unmapped class logs an error and falls back to
    /// Soft.
    /// </summary>
    public virtual CurrencyType GetCurrencyTypeByShipClass(ShipClassEnum shipClass)
    {
        switch(shipClass)
        {
            case ShipClassEnum.Type1:
                return CurrencyType.SpecDestroyer;

            case ShipClassEnum.Type2:
                return CurrencyType.SpecCruiser;

            case ShipClassEnum.Type3:
                return CurrencyType.SpecBattleship;

            default:
			    Debug.LogError("CurrencyType for " + shipClass);
                return CurrencyType.Soft;
        }
    }

    /// <summary>
    /// Sums every LevelUpgradeItem among the ship's upgrades, whereas GetSpecUpgradesInClass takes
    /// only the first.
    /// </summary>
    public virtual int GetLevelUpgradesInShip(InventoryItem ship)
    {
        return GetAllUpgradesFromShip(ship).Sum(x => x.item is LevelUpgradeItem ? (int)x.count : 0);
    }

    public virtual int GetLevelUpgradesInCurrentShip()
    {
        return GetAllUpgradesFromShip(GetCurrentShip()).Sum(x => x.item is LevelUpgradeItem ? (int)x.count : 0);
    }

    /// <summary>
    /// Tech upgrades are all the other upgrades: the summed counts of every non-level UpgradeItem
    /// fitted in the current ship.
    /// </summary>
    public virtual int GetTechUpgradesInCurrentShip()
    {
        return GetAllUpgradesFromShip(GetCurrentShip()).Sum(x => x.item is LevelUpgradeItem ? 0 : (int)x.count);
    }

    public virtual int GetTechUpgradesInShip(ShipInventoryItem Ship)
    {
        return GetAllUpgradesFromShip(Ship).Sum(x => x.item is LevelUpgradeItem ? 0 : (int)x.count);
    }

    /// <summary>
    /// Sums upgrade counts on weapons fitted to any owned item; a ship whose two weapons hold 2 and
    /// 3 upgrade levels adds 5.
    /// </summary>
    public virtual int GetWeaponUpgradesCount()
    {
        return playerItems.Sum(x => x.containsItems.Where(y => y.item is Weapon).Sum(y => y.containsItems.Where(z => z.item is UpgradeItem).Sum(z => (int)z.count)));
    }

    /// <summary>
    /// Counts by the item's class instead of by itemType, unlike the other ship queries.
    /// </summary>
    public virtual int GetShipsCount()
    {
        return playerItems.Count(y => y.item is ShipInventoryItem);
    }
      
    #endregion
    #region Player Inventory Delete

    /// <summary>
    /// Passes a negative count through AddPlayerItem. The maxCount of 1 has no effect there because
    /// overrideMaxCount is false, and deleting an unowned item adds nothing.
    /// </summary>
    public virtual void DeletePlayerItem(InventoryItem item, int count, bool save = true)
    {
        AddPlayerItem(item, -count, 1, false, save);
    }

    #endregion
    #endregion
}
