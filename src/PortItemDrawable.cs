/*
 * Draws a port shop entry, marks it with a premium image when IAPManager reports it as an IAP
 * item, shows a lock overlay for items the player lacks, and forwards clicks to the owning shop
 * viewer.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class PortItemDrawable : BaseItemDrawable
{
    [Space(10f)]
    public Image premiumImage;

    public override void Draw(BaseShopItem item, BaseShopViewer ownerShop)
    {
        base.Draw(item, ownerShop);

        if (premiumImage)
        {
            premiumImage.gameObject.SwitchActive(SingletonObject<IAPManager>.Instance.IsIAP(item.item));
        }
    }

    public override void Selected(bool selected)
    {
        base.Selected(selected);
    }

    public override void SelectButton()
    {
        owner.Selected(this.ShopItem);
    }

    public override void UpdateLock()
    {
        var s = ShopItem;

        if (unlockedImage != null && s != null)
        {
            // Default items never show the lock image; any other item shows it until the inventory
            // holds it.
            unlockedImage.gameObject.SwitchActive(!s.isDefault && !SingletonObject<InventoryManager>.Instance.HasItem(s.item));
        }
    }
}
