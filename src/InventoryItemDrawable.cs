/*
 * Shows one fitted item in the elite view: its icon, a check marker and, for weapons, upgrade
 * progress. Draw fills these from an InventoryInfoItem, or uses the viewer's empty icon when the
 * item is null. SelectButton opens the shop window for this slot's configured item type and
 * preselects the matching tab.
 */
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryItemDrawable : MonoBehaviour {
    public Image			    itemIcon;
    public Text				    itemText;
    public GameObject		    completed;
    public SlotTypes   		    slot;
    public ItemTypeEnum 	    itemType;
    private InventoryInfoItem    item;
    protected Button			button;

    public void Draw(InventoryInfoItem item, EliteViewer eViewer)
    {
        if (button == null)
            button = GetComponent<Button>();

        this.item                = item;
        // The text is cleared first so that only weapons end up showing progress text.
        itemText.text           = string.Empty;
        
        if (item != null)
        {
            itemIcon.sprite		= item.item.GetIcon();

            if (item.item.itemType == ItemTypeEnum.Weapon)
            {
                // This adds up the counts of every upgrade item fitted to this weapon. For
                // example, upgrades with counts 2 and 1 give 3. With a max level of 5 the text
                // reads "3/5".
                var currentCount = item.containsItems.Where(x => x.item.itemType == ItemTypeEnum.Upgrade).Sum(x => (int) x.count);
                var maxUpgradeCount = SingletonObject<InventoryManager>.Instance.GetCurrentShip().subsystemMaxLevel;

                itemText.text = currentCount + "/" + maxUpgradeCount;

                // The marker turns on only when the total exactly equals the current ship's
                // subsystemMaxLevel.
                completed.SwitchActive(maxUpgradeCount == currentCount);
            }
            else
            {
                // Any non-weapon item that is present counts as complete.
                completed.SwitchActive(true);
            }
        }
        else
        {
            itemIcon.sprite = eViewer.emptyIcon;
            completed.SwitchActive(false);
        }
    }

    public void SelectButton()
    {
        // The branch uses the itemType field set on this widget, not the type of the drawn item.
        // Weapons pass the slot as the tab index, and customize items pass their own item type.
        if (itemType == ItemTypeEnum.Weapon)
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Artillery");
            ShopWeaponsViewer.Instance.SelectCurrentType((int) slot);
        }
        else if (itemType == ItemTypeEnum.Camo)
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Customize");
            ShopCustomizeViewer.Instance.SelectCurrentType((int)ItemTypeEnum.Camo);
        }
        else if (itemType == ItemTypeEnum.Horn)
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Customize");
            ShopCustomizeViewer.Instance.SelectCurrentType((int)ItemTypeEnum.Horn);
        }
        else if (itemType == ItemTypeEnum.Flag)
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Customize");
            ShopCustomizeViewer.Instance.SelectCurrentType((int)ItemTypeEnum.Flag);
        }
    }

}
