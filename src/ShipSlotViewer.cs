/*
 * Singleton view over ShipSlotManager's slots. Drawables are matched to Slots by index.
 * UpdateViewer redraws the slot name, each drawable and their slotIndex values, and it runs again
 * whenever ServerTiming's isInitilized flag flips, which Update polls each frame. SetCurrentShip
 * and BuyShip put a ship into a free slot that may be used, or switch to the slot already holding
 * it. The viewer's SwitchCurrentSlot changes the manager's slot, syncs the shop selection and the
 * inventory's current ship, and redraws.
 */
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShipSlotViewer : SingletonObject<ShipSlotViewer> {

    public ShipSlotDrawable[] drawables;

    [Header("Desc settings")]
    public Text slotNameText;
	public Text slotItemName;

    [Header("Sprite settings")]
    public Sprite selectedSprite;
    public Sprite notSelectedSprite;

    [Header("Premium settings")]
    public Sprite premiumSlotSprite;
    /// <summary>
    /// This is the alpha out of 255 used to draw locked premium slots.
    /// </summary>
    public byte premiumSlotAlpha = 186;

    public string CurrentSlotName
    {
        get
        {
            // Displays a one-based slot number, so index 0 fills the localized template as 1.
            return string.Format(ScriptLocalization.Get("common/SLOT_NAME"), SingletonObject<ShipSlotManager>.Instance.CurrentSlotIndex + 1).ToUpper();
        }
    }

    private bool lastTimeStatus;

    protected virtual void Start()
    {
        UpdateViewer();
        // The flag is recorded after the first draw so that Update redraws only when it later
        // changes.
        lastTimeStatus = SingletonDontDestroy<ServerTiming>.Instance.isInitilized;
    }

    public virtual void UpdateViewer()
    {

        // Until the manager and its slots exist, nothing is drawn and slotIndex values stay unset.
        if (SingletonObject<ShipSlotManager>.Instance == null || SingletonObject<ShipSlotManager>.Instance.Slots == null)
            return;

        UpdateSlotDesc();
        UpdateSlotsDrawables();

        for (int i = 0; i < drawables.Length; i++)
        {
            drawables[i].slotIndex = i;
        }
    }

    public void Update()
    {
        // The comparison makes each flip of the flag cause exactly one redraw.
        if (lastTimeStatus != SingletonDontDestroy<ServerTiming>.Instance.isInitilized)
        {
            lastTimeStatus = SingletonDontDestroy<ServerTiming>.Instance.isInitilized;
            UpdateViewer();
        }
    }

    public virtual void SetCurrentShip(InventoryItem item)
    {
        // A ship not yet in any slot goes into the first empty slot, skipping premium slots while
        // premium is inactive. If no slot is free, it replaces the ship in the current slot.
        if (!SingletonObject<ShipSlotManager>.Instance.Slots.Any(s => s.Item != null && s.Item.id == item.id))
        {
            for (int i = 0; i < SingletonObject<ShipSlotManager>.Instance.Slots.Length; i++)
            {
                if (SingletonObject<ShipSlotManager>.Instance.Slots[i].Item == null &&
                    (!drawables[i].isPremiumSlot || SingletonObject<CurrencyManager>.Instance.PremiumIsActive))
                {
                    // The viewer's own SwitchCurrentSlot runs before SetItem. It updates the shop
                    // and view for the slot while that slot is still empty.
                    SwitchCurrentSlot(i);
                    break;
                }
            }

            SingletonObject<ShipSlotManager>.Instance.CurrentSlot.SetItem(item);
            // The new assignment is saved and then redrawn.
            SingletonObject<ShipSlotManager>.Instance.SaveSlotsInfo();
            UpdateViewer();
        }
        else
        {
            
            for (int i = 0; i < SingletonObject<ShipSlotManager>.Instance.Slots.Length; i++)
            {
                if (SingletonObject<ShipSlotManager>.Instance.Slots[i].Item != null && SingletonObject<ShipSlotManager>.Instance.Slots[i].Item.id == item.id)
                {
                    // This calls the manager directly, so the shop selection and slot view are not
                    // refreshed on this path.
                    SingletonObject<ShipSlotManager>.Instance.SwitchCurrentSlot(i);
                    break;
                }
            }
        }
    }

    public virtual void BuyShip(InventoryItem item)
    {
        // An empty current slot takes the ship directly.
        if (SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item == null)
        {
            SetCurrentShip(item);
        }
        else
        {
            for (int i = 0; i < SingletonObject<ShipSlotManager>.Instance.Slots.Length; i++)
            {
                if (SingletonObject<ShipSlotManager>.Instance.Slots[i].Item == null)
                {
                    // A free premium slot is used only while premium is active. Otherwise the
                    // search moves on to the next slot.
                    if (drawables[i].isPremiumSlot)
                    {
                        //premium is active and free space for ship premiun
                        if (SingletonObject<CurrencyManager>.Instance.PremiumIsActive)
                        {
                            SwitchCurrentSlot(i);
                            SetCurrentShip(item);
                            return;
                        }
                    }
                    else
                    {
                        SwitchCurrentSlot(i);
                        SetCurrentShip(item);
                        return;
                    }
                }
            }
        }

        // This runs when no free slot was found, and also after the empty-current-slot branch. In
        // that case the ship is already slotted, so this call only switches the manager to its
        // slot.
        SetCurrentShip(item);
    }

    public virtual void SwitchCurrentSlot(int slotIndex)
    {
        SingletonObject<ShipSlotManager>.Instance.SwitchCurrentSlot(slotIndex);
        UpdateShop();
        UpdateViewer();
    }

    public virtual void UpdateShop()
    {
        var currentShip = SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item;
        if (currentShip != null)
        {
            // The shop entry whose item id matches the slotted ship is selected, and the
            // inventory's current ship follows the slot.
            ShopShipsViewer.Instance.Selected(SingletonObject<ShopManager>.Instance.ships.FirstOrDefault(s => s.item.id == currentShip.id), false);
            SingletonObject<InventoryManager>.Instance.SetCurrentShip(currentShip);
        }
    }

    protected virtual void UpdateSlotDesc()
    {
        slotNameText.UpdateText(CurrentSlotName);
		// An empty current slot shows the localized EMPTY text, in upper case.
		slotItemName.UpdateText(SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item == null ? ScriptLocalization.Get("common/EMPTY").ToUpper() : SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item.DisplayName.ToUpper());
    }

    protected virtual void UpdateSlotsDrawables()
    {
        for (int i = 0; i < SingletonObject<ShipSlotManager>.Instance.Slots.Length; i++)
        {
            // Only the current slot gets the selected sprite.
            drawables[i].panelImage.UpdateSprite(i == SingletonObject<ShipSlotManager>.Instance.CurrentSlotIndex ? selectedSprite : notSelectedSprite);

            // A premium slot without active premium is drawn as locked even if it holds a ship.
            if (drawables[i].isPremiumSlot && !SingletonObject<CurrencyManager>.Instance.PremiumIsActive)
            {
                drawables[i].DrawPremium(premiumSlotSprite, premiumSlotAlpha);
            }
            else if (SingletonObject<ShipSlotManager>.Instance.Slots[i] != null)
            {
                // The as-cast turns a non-ship item into null, which draws the slot as empty.
                drawables[i].DrawShip(SingletonObject<ShipSlotManager>.Instance.Slots[i].Item as ShipInventoryItem);
            }
            else
            {
                drawables[i].DrawShip(null);
            }
        }
    }
}
