using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MiniJson;
using CodeStage.AntiCheat.ObscuredTypes;
using BralaVik.SaveCloud;

/// <summary>
/// The player's fleet: a fixed row of slots, each holding one owned ship or none, and the slot
/// taken into battle. Saved as the ids of the slot ships and the current index.
/// </summary>
public class ShipSlotManager : SingletonObject<ShipSlotManager>
{
    public const string SlotsPrefsKey = "ship.slots";

    public int slotsCount = 3;

    private ShipSlot[] slots;
    private int currentSlotIndex;

    /// <summary>
    /// Read from the save on first use. With no save, the owned ships (the starter fleet) fill the
    /// slots in order.
    /// </summary>
    public ShipSlot[] Slots
    {
        get
        {
            if (slots == null)
            {
                LoadSlotsInfo();
            }
            return slots;
        }
    }

    public int CurrentSlotIndex
    {
        get
        {
            if (slots == null)
            {
                LoadSlotsInfo();
            }
            return currentSlotIndex;
        }
    }

    public ShipSlot CurrentSlot
    {
        get { return Slots[CurrentSlotIndex]; }
    }

    public void SwitchCurrentSlot(int index)
    {
        if (index < 0 || index >= Slots.Length)
        {
            return;
        }
        currentSlotIndex = index;
        SaveSlotsInfo();
    }

    /// <summary>
    /// Makes the first empty slot current, the premium (last) slot only while premium is active;
    /// with none, the current slot stays.
    /// </summary>
    public void TrySelectFreeSlot()
    {
        var free = Slots.FirstOrDefault(s => s.Item == null && (s.index < slotsCount - 1 || SingletonObject<CurrencyManager>.Instance.PremiumIsActive));
        if (free != null)
        {
            SwitchCurrentSlot(free.index);
        }
    }

    /// <summary>
    /// Ships in the fleet, which are the lives of a battle.
    /// </summary>
    public int GetShipCount()
    {
        return Slots.Count(s => s.Item != null);
    }

    public void SaveSlotsInfo()
    {
        if (SantaClaus.HidePresents || slots == null)
        {
            return;
        }
        var data = new Dictionary<string, object>();
        data["slots"] = slots.Select(s => (object)(s.Item != null ? s.Item.id : string.Empty)).ToList();
        data["current"] = currentSlotIndex;
        ObscuredPrefs.SetString(SlotsPrefsKey, Json.Serialize(data));
        CloudSaveManager.CreateNewSave();
    }

    protected virtual void LoadSlotsInfo()
    {
        slots = new ShipSlot[slotsCount];
        for (int i = 0; i < slotsCount; i++)
        {
            slots[i] = new ShipSlot(i);
        }
        currentSlotIndex = 0;

        var inventory = SingletonObject<InventoryManager>.Instance;
        var data = Json.Deserialize(ObscuredPrefs.GetString(SlotsPrefsKey, string.Empty)) as Dictionary<string, object>;
        if (data != null)
        {
            var ids = data["slots"] as List<object>;
            for (int i = 0; i < slotsCount && i < ids.Count; i++)
            {
                // A ship no longer owned leaves its slot empty.
                var shipInfo = inventory.GetInventoryItem(ids[i] as string);
                if (shipInfo != null && shipInfo.count > 0)
                {
                    slots[i].SetItem(shipInfo.item);
                }
            }
            currentSlotIndex = Mathf.Clamp(System.Convert.ToInt32(data["current"]), 0, slotsCount - 1);
        }
        else
        {
            var ships = inventory.GetAllPlayerShipsItems();
            for (int i = 0; i < slotsCount && i < ships.Count; i++)
            {
                slots[i].SetItem(ships[i].item);
            }
        }
    }
}

/// <summary>
/// One fleet slot.
/// </summary>
public class ShipSlot
{
    /// <summary>Zero-based place in the row.</summary>
    public int index;

    public InventoryItem Item { get; private set; }

    public ShipSlot(int index)
    {
        this.index = index;
    }

    public void SetItem(InventoryItem item)
    {
        Item = item;
    }
}
