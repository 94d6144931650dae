/*
 * Draws a weapon card with an optional localized description, and handles a click by assigning the
 * weapon to the viewer's current slot type on the current ship before notifying the owning viewer.
 */
using UnityEngine;
using I2.Loc;
using System.Linq;

public class WeaponItemDrawable : BaseItemDrawable
{
    public UnityEngine.UI.Text descriptionText;

    public void DrawWeapon(BaseShopItem item, BaseShopViewer ownerShop)
    {
        base.Draw(item, ownerShop);

        var currItem = item.item as Weapon;
        // An empty description term hides the text instead of looking up an empty key.
        if (currItem.descriptionTerm != string.Empty)
        {
            descriptionText.gameObject.SwitchActive(true);
            descriptionText.text = ScriptLocalization.Get(currItem.descriptionTerm);
        }
        else
        {
            descriptionText.gameObject.SwitchActive(false);
        }
    }

    public override void SelectButton()
    {
        var ship = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(SingletonObject<InventoryManager>.Instance.GetCurrentShip());
        bool isTheWeaponUsed = ship.containsItems.Any(i => i.item.id == ShopItem.item.id);
        // Only weapons already fitted to the current ship are reassigned. The clicked weapon is
        // marked used in the current slot type, and any other weapon used in that same slot is
        // released, so each slot type holds one used weapon.
        if (isTheWeaponUsed)
        {
            var weapons = ship.containsItems.Where(i => i.item.itemType == ItemTypeEnum.Weapon);
            foreach (var weapon in weapons)
            {
                if (weapon.ItemId == ShopItem.item.id)
                {
                    weapon.isUsed = true;
                    weapon.Slot = ShopWeaponsViewer.Instance.currentType;
                }
                else if (weapon.isUsed && weapon.Slot == ShopWeaponsViewer.Instance.currentType)
                {
                    weapon.isUsed = false;
                }
            }
        }
        owner.Selected(this.ShopItem);
    }
}
