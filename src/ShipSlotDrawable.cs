/*
 * Draws one ship slot button and handles clicks on it. DrawShip shows a filled or empty slot:
 * visibility first follows whether a ship is given, then name, nation flag, icon, class icon,
 * elite progress and level-up marker are filled. DrawPremium reuses the flag image to show a
 * locked premium slot at a given alpha. Select either opens the premium purchase, makes this slot
 * current, or opens the Fleet window. slotIndex comes from ShipSlotViewer and indexes
 * ShipSlotManager.Slots.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ShipSlotDrawable : MonoBehaviour
{
    public Image			panelImage;
    public Image			flagImage;
    public Image			iconImage;
    public Image			shipClassIcon;
    public Image 			shipClassEliteIcon;
    public Text				itemNameText;
    public bool				isPremiumSlot				= false;
    public Image			levelUp;
    public GameObject		empty;
    public GameObject		elitePanel;
    public Text				elitePercent;

    /// <summary>
    /// ShipSlotViewer sets this to the drawable's position in its array. Select uses it to index
    /// ShipSlotManager.Slots.
    /// </summary>
    public int				slotIndex					{get; set;}

    public virtual void		DrawShip(ShipInventoryItem ship)
    {
        // Every element is first shown or hidden by whether a ship is given. The ship branch below
        // then refines the class icons.
        flagImage.gameObject.SwitchActive(ship != null);
        iconImage.gameObject.SwitchActive(ship != null);

        if (itemNameText)		itemNameText.gameObject.SwitchActive(ship != null);

        if (shipClassIcon)		shipClassIcon.gameObject.SwitchActive(ship != null);
        if (shipClassEliteIcon)	shipClassEliteIcon.gameObject.SwitchActive(ship != null);

        // The elite panel is hidden by default. It shows only for non-elite ships, and only after
        // the tutorials are finished.
        if (elitePanel)			elitePanel.SwitchActive(false);

        if (ship != null)
        {
            if (itemNameText)	itemNameText.text = ship.DisplayName.ToUpper();

            flagImage.UpdateSprite(SingletonObject<InventoryManager>.Instance.GetNationIcon(ship.nation));
            iconImage.UpdateSprite(ship.Icon);
            
            var		invItem		= SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(ship);

            // With both class icons present, the elite and normal icons swap places. With only the
            // normal icon, that one image gets the elite or normal sprite.
            if (shipClassEliteIcon)
            {
                if (invItem.IsEliteShip())
                {
                    shipClassEliteIcon.gameObject.SwitchActive(true);
                    shipClassEliteIcon.sprite = SingletonObject<InventoryManager>.Instance.GetClassIcon(ship.classType, true);
                    shipClassIcon.gameObject.SwitchActive(false);
                }
                else
                {
                    shipClassEliteIcon.gameObject.SwitchActive(false);
                    shipClassIcon.sprite = SingletonObject<InventoryManager>.Instance.GetClassIcon(ship.classType, false);
                    shipClassIcon.gameObject.SwitchActive(true);

                    if (elitePanel && SingletonObject<PlayerInfo>.Instance && SingletonObject<PlayerInfo>.Instance.TutorialsFinished)
                    {
                        elitePanel.SwitchActive(true);
                        // The percent text is the number from GetElitePercent with a "%" sign
                        // added, for example 40 becomes "40%".
                        elitePercent.text = invItem.GetElitePercent() + "%";
                    }
                }
            }
            else
                shipClassIcon.sprite = SingletonObject<InventoryManager>.Instance.GetClassIcon(ship.classType, invItem.IsEliteShip());
        }

        // The flag is reset to opaque white because DrawPremium may have dimmed it earlier.
        flagImage.color = Color.white;

        if (levelUp)		levelUp.gameObject.SwitchActive(ship != null && ship.IsLevelUp());
        if (empty)			empty.SwitchActive(ship == null);
    }

    public virtual void		DrawPremium(Sprite icon, byte alpha)
    {
        iconImage.gameObject.SwitchActive(false);
        flagImage.gameObject.SwitchActive(true);
        flagImage.UpdateSprite(icon);
        // DrawPremium shows the premium sprite with the given alpha. The viewer's default alpha is
        // 186 out of 255.
        flagImage.color = new Color32(255, 255, 255, alpha);
       
        if (levelUp)		levelUp.gameObject.SwitchActive(false);
        if (shipClassIcon)	shipClassIcon.gameObject.SwitchActive(false);
        if (shipClassEliteIcon)	shipClassEliteIcon.gameObject.SwitchActive(false);
        if (elitePanel)		elitePanel.SwitchActive(false);
        if (empty)			empty.SwitchActive(false);
    }

    public virtual void		Select()
    {
        // A premium slot without active premium opens the purchase window and nothing else
        // happens.
        if (isPremiumSlot && !SingletonObject<CurrencyManager>.Instance.PremiumIsActive)
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenBuyPremium();
            return;
        }
        
        // A slot holding a ship becomes the current slot. An empty slot sends the player to the
        // Fleet window to choose one.
        if(SingletonObject<ShipSlotManager>.Instance.Slots[slotIndex].Item != null)
            SingletonObject<ShipSlotViewer>.Instance.SwitchCurrentSlot(slotIndex);
        else if (SingletonObject<MainMenuWindowsBase>.Instance)
            SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Fleet");
    }

    public virtual void		SelectElite()
    {
        // The Elite window opens even when Select took the premium-purchase path.
        Select();
        SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Elite");
    }
}
