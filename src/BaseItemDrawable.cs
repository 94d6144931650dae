/*
 * Draws one shop entry and its lock state, and lets subclasses decide what a click does. Draw is
 * the entry point: it stores the owning viewer and the item, finds the Button and Image on the
 * same object the first time, fills in the icon and upper-cased name, and then calls UpdateLock.
 * UpdateLock decides which lock markers and required-level text to show, using the inventory and
 * the player's current ship. Selected swaps the highlight sprite, marker and name color. It relies
 * on the panel Image that Draw finds, so Draw must run first.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseItemDrawable : MonoBehaviour
{
    public Image itemIcon;
    public Text itemNameTet;
    public Text requiredLevelText;

    public Image selectImage;
    public Color defaultColor;
    public Color selectedColor;

    public Image lockedImage;
    public Image unlockedImage;
    public BaseShopItem ShopItem { get; private set; }

    protected Button button;

    public Sprite selectedSprite;
    public Sprite nonSelectedSprite;
    protected Image panel;

    protected BaseShopViewer owner;

    public abstract void SelectButton();

    protected bool selected;

    public virtual void Selected(bool selected)
    {
        if (selectedSprite)
        {
            // panel is only looked up in Draw, so this line needs Draw to have run on this object
            // whenever selectedSprite is assigned.
            panel.sprite = selected ? selectedSprite : nonSelectedSprite;
        }
        selectImage.gameObject.SwitchActive(selected);
        itemNameTet.color = selected ? selectedColor : defaultColor;
        this.selected = selected;
    }

    public virtual void Draw(BaseShopItem item, BaseShopViewer ownerShop)
    {
        owner = ownerShop;

        if (button == null)
            button = GetComponent<Button>();

        if (panel == null)
            panel = GetComponent<Image>();

        ShopItem = item;

        if(itemIcon)
            itemIcon.sprite = item.item.Icon;

        itemNameTet.text = item.item.DisplayName.ToUpper();

        if(unlockedImage != null)	unlockedImage.gameObject.SwitchActive(false);
        if(lockedImage != null)		lockedImage.gameObject.SwitchActive(false);

        UpdateLock();
    }

    public virtual void UpdateLock()
    {
        var item = ShopItem;

        if (unlockedImage != null) unlockedImage.gameObject.SwitchActive(false);
        if (lockedImage != null) lockedImage.gameObject.SwitchActive(false);

        // A ship item the inventory already owns needs no level hint, so the text is hidden and
        // neither lock marker is shown.
        if (ShopItem is ShipShopItem && SingletonObject<InventoryManager>.Instance.HasItem(item.item))
        {
            if(requiredLevelText)	requiredLevelText.gameObject.SwitchActive(false);
        }
        else
        {
            // A non-ship item counts as available when it is a default item or is already fitted
            // inside the player's current ship.
            if (!(ShopItem is ShipShopItem) && (item.isDefault || SingletonObject<InventoryManager>.Instance.GetPlayerCurrentShipInfoItem().GetInsideItem(item.item) != null))
            {
                if(requiredLevelText)	requiredLevelText.gameObject.SwitchActive(false);
            }
            else
            {
                // The level text is shown only while IsLocalLocked is true, and the same check
                // then chooses between the locked and unlocked marker.
                if(requiredLevelText)	requiredLevelText.gameObject.SwitchActive(item.IsLocalLocked());

                if (item.IsLocalLocked())
                {
                    lockedImage.gameObject.SwitchActive(true);

                    // While locked, the level text turns red (255, 58, 58).
                    if(requiredLevelText)	requiredLevelText.color = new Color32(255, 58, 58, 255);
                }
                else if (unlockedImage != null)
                    unlockedImage.gameObject.SwitchActive(true);

            }
        }
    }
}
