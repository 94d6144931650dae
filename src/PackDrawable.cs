/*
 * Fills a pack card with a store price, a crossed-out higher price, a percentage and up to three
 * currency slots, and opens the fleet screen on click. Draw stores the IAP item that OnClick later
 * uses to select the pack's ship in ShopShipsViewer, so Draw must run first. When no IAP item is
 * passed in, it is looked up from the drawable's ship.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using I2.Loc;

public class PackDrawable : MonoBehaviour {

    public Text priceText;
    public Text crossedPriceText;
    public Text fakePercentText;
    public CurrencyDrawable[] currencies;
	
    ShipItemDrawable myItem;
    InventoryIAPItem myIAP;

    public Action OnClickAction
    {
        get;
        set;
    }

    public bool withBack {get; set;}

    public void Draw (ShipItemDrawable item, InventoryIAPItem iap = null)
    {
        ShipInventoryItem ship = item.ShopItem.item as ShipInventoryItem;

        if (iap == null)
        {
            iap = SingletonObject<IAPManager>.Instance.GetIAPItem(ship);
        }

        myIAP = iap;

        priceText.text = iap.ProductPrice;
        // The crossed-out price and the percentage come from the IAP item's fakePercent.
        crossedPriceText.text = iap.ProductPriceIncreasedByFakePercent;
        fakePercentText.text = iap.fakePercent + "%";

        if (item != null && iap != null && iap.icon != null)
        {
            item.itemIcon.sprite = iap.icon;
        }
        
		// The slots are fixed: 0 for soft, 1 for hard, 2 for premium. Premium days take precedence
		// over a premium currency entry; for example, a pack with 7 premium days and a premium
		// currency draws only the days.
		if (iap is PackIAPItem) {

            PackIAPItem packIAP = (PackIAPItem)iap;

            CurrencyCost softCurrency = packIAP.currencies.FirstOrDefault(x => x.type == CurrencyType.Soft);
            currencies[0].gameObject.SwitchActive(softCurrency != null);

            if (softCurrency != null)
            {
                currencies[0].Draw(softCurrency);
            }         

            CurrencyCost hardCurrency = packIAP.currencies.FirstOrDefault(x => x.type == CurrencyType.Hard);
            currencies[1].gameObject.SwitchActive(hardCurrency != null);

            if (hardCurrency != null)
            {
                currencies[1].Draw(hardCurrency);
            }

            CurrencyCost premiumCurrency = packIAP.currencies.FirstOrDefault(x => x.type == CurrencyType.Premium);

            currencies[2].gameObject.SwitchActive(packIAP.premiumDayCount > 0 || premiumCurrency != null);

            if (packIAP.premiumDayCount > 0)
            {
                currencies[2].Draw(CurrencyType.Premium, packIAP.premiumDayCount);
            }
            else if (premiumCurrency != null)
            {
                currencies[2].Draw(premiumCurrency);
            }
        }
		else 
		{
			// An IAP item that is not a pack has no bonus currencies, so every slot is hidden.
			foreach (var c in currencies)
			{
				c.gameObject.SwitchActive(false);
			}
		}
    }

    public void OnClick()
    {
        // Without withBack, the menu first returns to the main screen before opening Fleet.
        if (!withBack)
        {
            SingletonObject<MainMenuWindowsBase>.Instance.GoMain(false);	
        }
		
        SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Fleet");

        ShopShipsViewer.Instance.Select(myIAP.item);

        // An optional hook that runs after the ship has been selected.
        if (OnClickAction != null)
        {
            OnClickAction();
        }   
    }
}
