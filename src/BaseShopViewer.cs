/*
 * Drives a shop panel around one selected item. Selected stores that item, redraws its
 * characteristics and buy buttons through UpdatePrice, then raises switchItemEvent. The soft and
 * hard buy buttons check the player's funds for the stored item's cost and, after a confirmation
 * box, CompleteBuy spends the currency and logs an analytics event. IAP purchases go to
 * IAPManager, and their results come back through OnIAPPurchase, which is subscribed in Start and
 * removed in OnDestroy. Selected must run before any buy button, because every buy path reads
 * currentItem.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class BaseShopViewer : BaseViewer 
{
    public delegate void SwitchItemDelegate(BaseShopItem item);

    /// <summary>
    /// Raised by SwitchItem after each selection that is not skipped, with the newly stored item,
    /// so listeners always see the state that UpdatePrice has just drawn.
    /// </summary>
    public event SwitchItemDelegate switchItemEvent;

    public AudioClip itemRecived;
    public CharacteristicViewer characteristicViewer;
    public GameObject buyButtonsPanel;
    public CurrencyDrawable softPrice;
    public CurrencyDrawable hardPrice;
    public CurrencyDrawable iapPrice;
    public CurrencyDrawable[] iapBonuses;
    public Image rankIcon;
    public Text rankValue;
    public Text unlockHint;
    public CurrencyDrawable requirement;
    public GameObject ChestButtonPanel;

    /// <summary>
    /// These buttons are not assigned in the inspector; UpdatePrice fetches them from the price
    /// drawables on its first run and caches them.
    /// </summary>
    protected Button softButton;
    protected Button hardButton;
    protected Button iapButton;

    [Header("Slider")]
    public RectTransform content;
    public GameObject drawablePrefab;

    public PanelManager panelManager;

    /// <summary>
    /// Null until the first Selected call; read by all three buy buttons and by CompleteBuy's
    /// analytics.
    /// </summary>
    protected BaseShopItem currentItem;

    protected virtual void Start()
    {
        SingletonObject<IAPManager>.Instance.OnPurchase += OnIAPPurchase;
        // The prefab sits inside the scroll content as a hidden template, which is why
        // UpdateContent leaves it in place.
        drawablePrefab.SwitchActive(false);
    }

    protected virtual void OnDestroy()
    {
        // Matches the subscription in Start, so a destroyed viewer no longer receives purchase
        // callbacks.
        SingletonObject<IAPManager>.Instance.OnPurchase -= OnIAPPurchase;
    }

    /// <summary>
    /// Hides the rank widgets and removes every child of the scroll content except the template
    /// prefab, leaving an empty list for subclasses to refill.
    /// </summary>
    public virtual void UpdateContent()
    {
        if (rankIcon)
        {
            rankIcon.gameObject.SwitchActive(false);
        }

        if (rankValue)
        {
            rankValue.gameObject.SwitchActive(false);
        }

        //delete all other slots in scrollview
        if (content.transform.childCount > 0)
        {
            foreach (Transform child in content.transform)
            {
                if (child.gameObject != drawablePrefab)
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Reselecting the same item does nothing unless force is set, for example to refresh after a
    /// purchase.
    /// </summary>
    public virtual void Selected(BaseShopItem item, bool force = false)
    {
        if (currentItem == item && !force)
        {
            return;
        }

        // The item is stored before UpdatePrice and SwitchItem run, so both work from the new
        // selection.
        currentItem = item;
        UpdatePrice(item);

        // Only items that implement the characteristics interface are drawn here. The name is
        // upper-cased, the flag tells the viewer whether the item is a ship, and one entry is
        // drawn for each base characteristic.
        if (characteristicViewer && item.item is IСharacteristicsItem)
        {
            characteristicViewer.SetName(item.item.DisplayName.ToUpper(), item.item.itemType == ItemTypeEnum.Ship);

            foreach (var baseChar in (item.item as IСharacteristicsItem).BaseСharacteristics)
            {
                characteristicViewer.DrawCharacteristic(baseChar.type, item.item as IСharacteristicsItem);
            }
        }

        SwitchItem();
    }

    protected virtual void SwitchItem()
    {
        if (switchItemEvent != null)
        {
            switchItemEvent(currentItem);
        }
    }

    /// <summary>
    /// Decides what the buy area shows. It resets the chest panel, hint and bonus slots first, then
    /// handles default items, then chest items, then unlock requirements, and only then draws the
    /// prices.
    /// </summary>
    protected virtual void UpdatePrice(BaseShopItem item)
    {
        if (softButton == null)
        {
            softButton = softPrice.gameObject.GetComponent<Button>();
        }

        if (hardButton == null)
        {
            hardButton = hardPrice.gameObject.GetComponent<Button>();
        }

        if (iapButton == null && iapPrice)
        {
            iapButton = iapPrice.gameObject.GetComponent<Button>();
        }

        // These resets run before any early return, so widgets left over from the previous item
        // never stay visible.
        if (ChestButtonPanel)
        {
            ChestButtonPanel.SwitchActive(false);
        }

		if (unlockHint) 
		{
			unlockHint.gameObject.SwitchActive(false);
		}

        foreach (var bonus in iapBonuses)
        {
            bonus.gameObject.SwitchActive(false);
        }

        // Default items cannot be bought, so the whole buy panel and the rank widgets are hidden.
        if (item.isDefault)
        {
            buyButtonsPanel.SwitchActive(false);
            if (rankIcon)
            {
                rankIcon.gameObject.SwitchActive(false);
            }

            if (rankValue)
            {
                rankValue.gameObject.SwitchActive(false);
            }
            return;
        }

        bool hasItem = HasItem(item);
        // Chest items show the chest panel instead of buy buttons, but only while the player does
        // not own them. With devDisablePriceCheck set, the method does not return here and falls
        // through to normal pricing.
        if (item.isFromChest)
        {
            if (!SingletonObject<CurrencyManager>.Instance.devDisablePriceCheck)
            {
                buyButtonsPanel.SwitchActive(false);
            }
            if (rankIcon)
            {
                rankIcon.gameObject.SwitchActive(false);
            }

            if (rankValue)
            {
                rankValue.gameObject.SwitchActive(false);
            }

            if (ChestButtonPanel && !HasItem(item))
            {
                ChestButtonPanel.SwitchActive(true);
            }

            if (!SingletonObject<CurrencyManager>.Instance.devDisablePriceCheck)
            {
                return;
            }
        }

        var hidePrice = false;

        // Only the first requirement type found is checked, in the order Level, ShipLevel,
        // Specialization, SpecDestroyer, SpecCruiser, SpecBattleship. Specialization is skipped
        // for owned items. For example, a required rank of 5 against a current rank of 3 sets
        // hidePrice, disables both buttons and shows the rank icon.
        if (item.cost.HaveRequirements())
        {
            if (item.cost.GetCost(CurrencyType.Level, 0) != null)
            {
                CurrencyCost cost = item.cost.GetCost(CurrencyType.Level, 0);
                int rank = (int)cost.cost;
                int currentRank = SingletonObject<CurrencyManager>.Instance.CurrentLevel;

                hidePrice = rank > currentRank;

                // The rank art is updated here; the icon is toggled later in this method.
                if (rankIcon)
                {
                    rankIcon.UpdateSprite(SingletonObject<CurrencyManager>.Instance.GetRankInfo(rank).icon);
                    rankValue.UpdateText(rank.ToString());
                }
            }

            else
            if (item.cost.GetCost(CurrencyType.ShipLevel, 0) != null)
            {
                CurrencyCost cost = item.cost.GetCost(CurrencyType.ShipLevel, 0);
                int shipLevel = (int)cost.cost;
                int currentlShipLevel = SingletonObject<InventoryManager>.Instance.GetLevelUpgradesInCurrentShip();

                hidePrice = shipLevel > currentlShipLevel;

                if (requirement != null)
                {
                    requirement.Draw(cost);
                }
            }
            else
            if (item.cost.GetCost(CurrencyType.Specialization, 0) != null && !hasItem)
            {
                var shipItem = (ShipShopItem)item;
                CurrencyCost cost = item.cost.GetCost(CurrencyType.Specialization, 0);
                int spec = (int)cost.cost;
                // Both arms of this condition yield the value of branchStartId.
                int currentSpec = SingletonObject<InventoryManager>.Instance.GetSpecForBranch(shipItem.branchId == shipItem.branchStartId ? shipItem.branchId : shipItem.branchStartId);

                hidePrice = spec > currentSpec;

                if (requirement != null)
                {
                    requirement.Draw(cost);
                }

                // The hint is shown only for items sold for in-game currency; the branch name is
                // wrapped in a rich-text colour tag and inserted into the localized format string.
                if (hidePrice && unlockHint && !item.iap && !item.isFromChest)
                {
					unlockHint.gameObject.SwitchActive (true);

                    string branchName = shipItem.GetRequestedBranchInfo().GetName();
                    branchName = "<color=#9DFFFEFF>" + branchName + "</color>";

                    unlockHint.text = string.Format(I2.Loc.ScriptLocalization.GetFirstCapital("unlockHint"), branchName);
                }
            }
            else 
            if (item.cost.GetCost(CurrencyType.SpecDestroyer, 0) != null)
            {
                CurrencyCost cost = item.cost.GetCost(CurrencyType.SpecDestroyer, 0);
                int spec = (int)cost.cost;
                int currentSpec = SingletonObject<InventoryManager>.Instance.GetSpecUpgradesInClass(CurrencyType.SpecDestroyer);

                hidePrice = spec > currentSpec;

                if (requirement != null)
                {
                    requirement.Draw(cost);
                }
            }
            else 
            if (item.cost.GetCost(CurrencyType.SpecCruiser, 0) != null)
            {
                CurrencyCost cost = item.cost.GetCost(CurrencyType.SpecCruiser, 0);
                int spec = (int)cost.cost;
                int currentSpec = SingletonObject<InventoryManager>.Instance.GetSpecUpgradesInClass(CurrencyType.SpecCruiser);

                hidePrice = spec > currentSpec;

                if (requirement != null)
                {
                    requirement.Draw(cost);
                }
            }
            else
            if (item.cost.GetCost(CurrencyType.SpecBattleship, 0) != null)
            {
                CurrencyCost cost = item.cost.GetCost(CurrencyType.SpecBattleship, 0);
                int spec = (int)cost.cost;
                int currentSpec = SingletonObject<InventoryManager>.Instance.GetSpecUpgradesInClass(CurrencyType.SpecBattleship);

                hidePrice = spec > currentSpec;

                if (requirement != null)
                {
                    requirement.Draw(cost);
                }
            }

            softButton.interactable = !hidePrice;
            hardButton.interactable = !hidePrice;

            if (rankIcon)
            {
                rankIcon.gameObject.SwitchActive(hidePrice);
            }

            if (rankValue)
            {
                rankValue.gameObject.SwitchActive(hidePrice);
            }
        }
        else
        {
            softButton.interactable = true;
            hardButton.interactable = true;

            if (rankIcon)
            {
                rankIcon.gameObject.SwitchActive(false);
            }

            if (rankValue)
            {
                rankValue.gameObject.SwitchActive(false);
            }
        }

        // The buy panel appears only when every requirement is met and the item is not yet owned.
        buyButtonsPanel.SwitchActive(!hidePrice && !hasItem);

        // A locked item returns with its prices undrawn, so only the requirement widgets remain.
        if (hidePrice)
        {
            return;
        }

        CurrencyCost soft = item.cost.GetCost(CurrencyType.Soft, 0);
        CurrencyCost hard = item.cost.GetCost(CurrencyType.Hard, 0);
        // When there is no hard cost, the resource cost takes the hard slot. BuyHardButton uses
        // the same fallback.
        if(hard==null){
            hard=item.cost.GetResourceCost();
        }
        softPrice.gameObject.SwitchActive(soft != null);
        // The cost is truncated to an int, so a cost of 0.5 counts as 0 and hides the hard price.
        hardPrice.gameObject.SwitchActive((hard != null) && (int)hard.cost > 0);

        if (iapButton)
        {
            iapButton.gameObject.SwitchActive(item.iap != null);
        }

        if (soft != null)
        {
            softPrice.Draw(soft);
        }

        if (hard != null)
        {
            hardPrice.Draw(hard);
        }

        if (iapPrice && item.iap)
        {
            iapPrice.DrawIAP(item.iap);
        }
		
		// Pack currencies fill the bonus slots in order, and premium days take the next free slot.
		// For example, two currencies plus premium days use slots 0, 1 and 2.
		if (item.iap)
		{
			var packIAP = item.iap as PackIAPItem;

            if (packIAP != null)
			{
				int i = 0;
                foreach (var currency in packIAP.currencies)
				{
                    iapBonuses[i].gameObject.SwitchActive(true);
                    iapBonuses[i].Draw(currency);
	                i++;
                }

                if (packIAP.premiumDayCount > 0)
                {
                    iapBonuses[i].gameObject.SwitchActive(true);
                    iapBonuses[i].Draw(CurrencyType.Premium, packIAP.premiumDayCount);
                }
			}
		}

        // With the dev flag set, chest items always show the soft price, even if they have no soft
        // cost.
        if (SingletonObject<CurrencyManager>.Instance.devDisablePriceCheck && item.isFromChest)
        {
            softPrice.gameObject.SwitchActive(true);
        }
    }

    /// <summary>
    /// Ships are checked against the inventory; every other item counts as owned when an item with
    /// the same id is fitted to the current ship.
    /// </summary>
    protected virtual bool HasItem(BaseShopItem item)
    {
        if (item is ShipShopItem)
        {
            return SingletonObject<InventoryManager>.Instance.HasItem(item.item);
        }
        var ship = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(SingletonObject<InventoryManager>.Instance.GetCurrentShip());
        bool hasItem = ship.containsItems.Any(i => i.item.id == item.item.id );
        return hasItem;
    }

    public virtual void BuySoftButton()
    {
        CurrencyCost cost = currentItem.cost.GetCost(CurrencyType.Soft, 0);

        // Insufficient funds open the soft-currency store instead of a confirmation box.
        if (SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(cost))
        {
            BuyAction(cost);
        }
        else
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenBuySoft();
        }
    }

    public virtual void BuyHardButton()
    {
        CurrencyCost cost = currentItem.cost.GetCost(CurrencyType.Hard, 0);
        // The hard slot shows the resource cost when there is no hard cost, as UpdatePrice draws it.
        if (cost == null)
            cost = currentItem.cost.GetResourceCost();

        if (SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(cost))
        {
            BuyAction(cost);
        }
        else
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenBuyHard();
        }
    }

    public virtual void BuyIapButton()
    {
        // Nothing is granted here; the store's result arrives later through OnIAPPurchase.
        if (currentItem.iap)
        {
            SingletonObject<IAPManager>.Instance.BuyProductID(currentItem.iap.IAPKey);
        }
    }

    protected virtual void BuyAction(CurrencyCost cost)
    {
        // The purchase completes only through the OK callback; the cancel callback does nothing.
        SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(I2.Loc.ScriptLocalization.Get("common/WARNING"), 
                                                                       I2.Loc.ScriptLocalization.Get("common/BUY_ITEM_REQUEST"), 
                                                                       () =>
        {
            CompleteBuy(cost);
        }, () => { }, 
                                                                       "common/OK", 
                                                                       "common/CANCEL",
                                                                        cost);
    }

    protected virtual void CompleteBuy(CurrencyCost cost)
    {
        // The sound plays and the currency is spent, with saving, before the analytics event is
        // built. The event is skipped when no item is selected.
        SingletonObject<SoundManager>.Instance.PlayOneSound(itemRecived);
        SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(cost, withSaving: true);

        // Analytics
        if (currentItem != null && currentItem.item != null)
        {
            Dictionary<string, object> buyParams = new Dictionary<string, object>();
            buyParams.Add("type", currentItem.item.itemType.ToString());
            buyParams.Add("id", currentItem.item.id);
            AnalyticsHelper.AddEvent("Buy", buyParams);
        }
    }

    /// <summary>
    /// The base handler is empty; subclasses override it to react to purchase results.
    /// </summary>
    public virtual void OnIAPPurchase(UnityEngine.Purchasing.Product product, bool success, string info)
    {

    }
}
