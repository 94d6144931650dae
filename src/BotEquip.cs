using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ClassWeaponItem
{
    /// <summary>
    /// Устанавливаемый предмет
    /// </summary>
    public InventoryItem Item;
    /// <summary>
    /// Устанавливаемый на записимый
    /// </summary>
    public UpgradeItem ItemUpgrade;
    /// <summary>
    /// Ударения прокачки в процента
    /// </summary>
    public float ItemUpgradePercent;
}

[System.Serializable]
public class BotShipSlot
{
    /// <summary>
    /// Хранениие данных о какомпрефабе - родительский класс для утсановки подорвптсмтемы
    /// </summary>
    public InventoryItem ShipInventoryItemPrefab;

    /// <summary>
    /// Класс - храни список айтемов для бота
    /// </summary>
    public ClassWeaponItem[] ClassWeaponItemList;

    public float SubSystemUpgradePersent;
}

/// <summary>
/// Bot setup: name, Elo and a set of preset ship loadouts to build from.
/// </summary>
public class BotEquip : MonoBehaviour
{
    public string BotName; // ник бота  
    
    

    public int BotPrefElo; //  Лютость сложности   конфигурации бота по умолчанию

    /// <summary>
    /// Список ShipSlot
    /// </summary>
    public List<BotShipSlot> ShipSlots = new List<BotShipSlot>();

    public int LifeCount = 2;

    /// <summary>
    /// Создает Шип с настра
    /// </summary>
    /// <param name="slotNumber"></param>
    /// <returns></returns>
    public InventoryInfoItem createBotShip(int slotNumber)
    {
        // Создаем Шип
        InventoryInfoItem item = new InventoryInfoItem(ShipSlots[slotNumber].ShipInventoryItemPrefab, 1, 1, null);
        int MaxShipLevel = (item.item as ShipInventoryItem).subsystemMaxLevel;

       
        int i = 0;
        foreach (ClassWeaponItem weaponItem in ShipSlots[slotNumber].ClassWeaponItemList)
        {
            // создаем Слот
            InventoryInfoItem slotItem = new InventoryInfoItem(weaponItem.Item, 1, 1, null);
            slotItem.isUsed = true;
            // The slot index is the position in ClassWeaponItemList, so list order decides which
            // slot each weapon takes.
            slotItem.slot = i;
            // создаем обвес
            UpgradeItem up = weaponItem.ItemUpgrade;
            if (up != null)
            {
                // Rounded up: max 10 at 0.25 gives level 3. Any fraction above 0 gives at least
                // level 1.
                int upgradeLevel = Mathf.CeilToInt(MaxShipLevel * weaponItem.ItemUpgradePercent); // округляем в большую сторону
                InventoryInfoItem upgradeItem = new InventoryInfoItem(up, upgradeLevel, MaxShipLevel, null);

                slotItem.containsItems.Add(upgradeItem); // добавляем в слот
            }

            // добавляем слот в шип
            i++;

            item.containsItems.Add(slotItem);            
        }

        // All four subsystem upgrades share one level, from SubSystemUpgradePersent.
        int CurLevel = Mathf.CeilToInt(MaxShipLevel * ShipSlots[slotNumber].SubSystemUpgradePersent);
        item.containsItems.Add(new InventoryInfoItem(SingletonObject<RespawnManager>.Instance.up_Engine.GetComponent<UpgradeItem>(), CurLevel, MaxShipLevel, null));
        item.containsItems.Add(new InventoryInfoItem(SingletonObject<RespawnManager>.Instance.up_Armor.GetComponent<UpgradeItem>(), CurLevel, MaxShipLevel, null));
        item.containsItems.Add(new InventoryInfoItem(SingletonObject<RespawnManager>.Instance.up_Control.GetComponent<UpgradeItem>(), CurLevel, MaxShipLevel, null));
        item.containsItems.Add(new InventoryInfoItem(SingletonObject<RespawnManager>.Instance.up_Radar.GetComponent<UpgradeItem>(), CurLevel, MaxShipLevel, null));

        int baseUpgradeLevels = (item.item as ShipInventoryItem).baseUpgrade.levels.Length;
        // Base upgrade levels come from the ship's own level table. For example, 5 levels at 0.5
        // gives 3.
        int baseUpgradeLevel = Mathf.CeilToInt(baseUpgradeLevels * ShipSlots[slotNumber].SubSystemUpgradePersent);
        item.containsItems.Add(new InventoryInfoItem(SingletonObject<RespawnManager>.Instance.BaseUpgrade.GetComponent<UpgradeItem>(), baseUpgradeLevel, baseUpgradeLevels, null));

        

        return item;
    }
}
