/*
 * Draws a ship card in the fleet list: nation, tech level, class name and icon, elite marker, slot
 * number, level-up marker, tier stars and a premium or chest tint. Most lookups go through
 * InventoryManager for the ship, while slot data comes from ShipSlotManager and refreshes again on
 * each Selected call. Clicking the card makes the ship current in the inventory and then tells the
 * owning viewer, when one is set.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class ShipItemDrawable : BaseItemDrawable
{
    [Space(10f)]
    public Image nationImage;
    public Text techLevelText;
    public GameObject techLevelPanel;
    public Text shipClassText;
    public Image shipClassIcon;
    public Image shipClassIconElite;
    public Image iconElite;
    public GameObject slotPanel;
    public Text slotNumber;
    public GameObject levelup;
    public GameObject[] stars;
    public Image premiumImage;
    public Color32 premiumColor = new Color32(0, 255, 216, 255);
    public Color32 chestColor = new Color32(251, 255, 0, 255);

    public void DrawShip(BaseShopItem item, BaseShopViewer ownerShop)
    {
        base.Draw(item, ownerShop);
        var currItem = item.item as ShipInventoryItem;

        if (nationImage)
        {
            nationImage.sprite = SingletonObject<InventoryManager>.Instance.GetNationIcon(currItem.nation);
        }  
        
        var upgrades = SingletonObject<InventoryManager>.Instance.GetAllUpgradesFromShip(currItem);

        // Ships with no upgrade data show a dash and hide the tech panel; otherwise the ship's
        // upgrade level is shown.
        if (upgrades == null)
        {
            if (techLevelPanel)
            {
                techLevelPanel.SwitchActive(false);
            }
            techLevelText.text = "-";
        }
        else
        { 
            if (techLevelPanel)
            {
                techLevelPanel.SwitchActive(true);
            }
            techLevelText.text = "" + (SingletonObject<InventoryManager>.Instance.GetLevelUpgradesInShip(currItem)).ToString();
        }

        if (shipClassText && shipClassText.enabled)
        {
            shipClassText.text = SingletonObject<InventoryManager>.Instance.GetClassLocalName(currItem.classType);
        }

        var baseShip = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(currItem);

        // When both class icons are present, the elite one replaces the normal one for elite
        // ships; otherwise a separate elite marker is toggled instead.
        if (shipClassIcon && shipClassIconElite && baseShip != null)
        {
            if (baseShip.IsEliteShip())
            {
                shipClassIconElite.gameObject.SwitchActive(true);
                shipClassIconElite.sprite = SingletonObject<InventoryManager>.Instance.GetClassIcon(currItem.classType, true);
                shipClassIcon.gameObject.SwitchActive(false);
            }
            else
            {
                shipClassIconElite.gameObject.SwitchActive(false);
                shipClassIcon.gameObject.SwitchActive(true);
            }
        } else if(iconElite&&baseShip!=null){
            iconElite.gameObject.SwitchActive(baseShip.IsEliteShip());
        }

        if (shipClassIcon && shipClassIcon.enabled)
        {
            shipClassIcon.sprite = SingletonObject<InventoryManager>.Instance.GetClassIcon(currItem.classType);
        }

        if (slotPanel)
        {
            UpdateSlot(item);
        }

        if (levelup)
        {
            levelup.gameObject.SwitchActive(currItem.IsLevelUp());
        }
		
		// At most five stars are used; star s shows when the tier exceeds s, so tier 3 lights
		// stars 0 to 2.
		for (int s = 0; s < 5 && s < stars.Length; s++)
		{
	        stars[s].SwitchActive(currItem.tier > s);
		}

        if (premiumImage)
        {
            // The chest tint takes precedence over the premium tint when an item qualifies for
            // both.
            if (item.isFromChest)
            {
                premiumImage.gameObject.SwitchActive(true);
                premiumImage.color = chestColor;
            }
            else if (SingletonObject<IAPManager>.Instance.IsIAP(item.item))
            {
                premiumImage.gameObject.SwitchActive(true);
                premiumImage.color = premiumColor;
            }
            else
            {
                premiumImage.gameObject.SwitchActive(false);
            }
        }
    }
	/// <summary>
	/// Wraps a bare inventory item in a shop item with no owner viewer, which is why SelectButton
	/// checks owner before using it.
	/// </summary>
	public void DrawShip(ShipInventoryItem item)
	{
		BaseShopItem baseItem = new BaseShopItem() { item = item };
		DrawShip (baseItem, null);
	}

    void UpdateSlot(BaseShopItem item)
    {
        // Without a slot manager or slot list, the slot badge is hidden.
        if (SingletonObject<ShipSlotManager>.Instance == null || SingletonObject<ShipSlotManager>.Instance.Slots == null)
        {
            slotPanel.SwitchActive(false);
            return;
        }

        if (slotPanel)
        {
            var currentSlot = SingletonObject<ShipSlotManager>.Instance.Slots.FirstOrDefault(x => x.Item == item.item);
            slotPanel.SwitchActive(currentSlot != null);

            if (currentSlot != null)
            {
                // Slot indices are zero-based, so the first slot is shown as 1.
                slotNumber.text = (currentSlot.index + 1).ToString();
            }
        }
    }

    public override void Selected(bool selected)
    {
        // The slot badge is refreshed on every selection change, since slot assignments can change
        // while the list is open.
        UpdateSlot(ShopItem);

        base.Selected(selected);
        if (shipClassIcon)
        {
            shipClassIcon.color = selected ? selectedColor : defaultColor;
        }
    }

    public override void SelectButton()
    {
        SingletonObject<InventoryManager>.Instance.SetCurrentShip(ShopItem.item);
		if (owner) 
		{
			owner.Selected (this.ShopItem);
		}
    }
}
