/*
 * Specializes the shop entry for camo and flag items. After the base drawing, it replaces the icon
 * with the one the camo or flag inventory item provides, hides the description, and masks wide
 * camo sprites. Its lock display shows only the unlocked marker, for items that are neither
 * default nor fitted to the current ship. A click hands the item to the owning viewer.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class CamoItemDrawable : BaseItemDrawable {
    public Text descriptionText;
    public Image	iconMask;

    public override void Draw(BaseShopItem item, BaseShopViewer ownerShop)
    {
        base.Draw(item, ownerShop);

        var camo = item as CamoShopItem;

        if (camo != null)
        {
            itemIcon.sprite = ((CamoInventoryItem)camo.item).GetIcon();
        }
        else if (item.item is FlagInventoryItem)
        {
            itemIcon.sprite = ((FlagInventoryItem) item.item).GetIcon();
        }
        
        descriptionText.gameObject.SwitchActive(false);

        if (iconMask)
        {
            // The mask is used only for camo sprites wider than 128 pixels. For example, a
            // 256-wide sprite enables it and a 128-wide one disables it. Flags always disable it.
            if (camo != null && itemIcon.sprite.rect.width > 128)
            {
                iconMask.enabled = true;
            }
            else
            {
                iconMask.enabled = false;
            }
        }
    }

    /// <summary>
    /// This replaces the base logic entirely, so the locked marker and required-level text are left
    /// as Draw set them (both markers hidden first).
    /// </summary>
    public override void UpdateLock()
    {
        var item = ShopItem;

        if (unlockedImage != null && item != null)
            unlockedImage.gameObject.SwitchActive(!item.isDefault && SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem().GetInsideItem(item.item) == null);
    }

    public override void SelectButton()
    {
        owner.Selected(ShopItem);
    }
}
