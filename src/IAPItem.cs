/*
 * Defines purchasable store products as components. A shared base holds store SKUs, display and
 * shop-table settings, and asks IAPManager for localized prices, while each subclass decides in
 * Consume what the player receives. InventoryIAPItem adds an inventory item, PackIAPItem extends
 * it with currencies, premium days and items fitted to owned ships before running the inventory
 * grant, and PremuimIAPItem only activates premium. The only false result from Consume comes from
 * InventoryIAPItem meeting a gift-type item, which PackIAPItem can also reach through its base
 * call.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;

public abstract class IAPItem : MonoBehaviour
{
    public string googlePlaySKU;
    public string appStoreSKU;

    public int fakePercent;

    public float weightedPriceForStatistics;

    public ObscuredString promoCode;

    [Space(10)]
    public ProductType productType;
    public Sprite icon;

    /// <summary>
    /// Picks the SKU by runtime platform: Android and the Windows editor use googlePlaySKU, iPhone
    /// and macOS players use appStoreSKU, and any other platform gets an empty key, which the price
    /// properties below then pass on to IAPManager.
    /// </summary>
    public string IAPKey {
        get
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
                return googlePlaySKU;

            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
                return appStoreSKU;

            return string.Empty;
        }
    }

    public string nameTerm;

    public string DisplayName
    {
        get { return ScriptLocalization.Get(nameTerm); }
    }

    public string ProductPrice
    {
        get { return SingletonObject<IAPManager>.Instance.GetProductPrice(IAPKey); }
    }

    /// <summary>
    /// Passes fakePercent to IAPManager together with the platform key; the value is not changed
    /// here before the lookup.
    /// </summary>
    public string ProductPriceIncreasedByFakePercent
    {
        get { return SingletonObject<IAPManager>.Instance.GetProductPriceIncreasedBy(IAPKey, fakePercent); }
    }

    [Space(10)]
    public int timedHours;

    public int showFromScene;

    public IAPItem excludePack;
    public bool ifNotPaid;

    [Space(10)]
    public bool showInTable = true;

    public abstract bool Consume();
}

public class InventoryIAPItem : IAPItem
{
    [Space(10)]
    public InventoryItem item;
    public int count = 1;
    public int maxCount = 1;

    /// <summary>
    /// A null item counts as consumed with nothing granted, gift-type items are refused with false,
    /// and any other item is added with count and maxCount.
    /// </summary>
    public override bool Consume()
    {
        if (item == null)
            return true;

        if (item.itemType == InventoryItemType.Gift)
        {
            return false;
        }

        else
        {
            SingletonObject<InventoryManager>.Instance.AddPlayerItem(item, count, maxCount, false, true);
            return true;
        }
    }
}

public class PackIAPItem : InventoryIAPItem
{
    [Space(10)]
    public CurrencyCost[] currencies;
    public int premiumDayCount;

    [Serializable]
    public class ItemsPack
    {
        public InventoryInfoItem item;
        public int count = 1;
        public int maxCount = 1;
    }

    public SubItems[] subitems;


    [Serializable]
    public class SubItems
    {
        public ShipInventoryItem ship;
        public InventoryItem item;
    }

    /// <summary>
    /// If the pack's main item is already owned, the whole grant is skipped, so currencies, premium
    /// days and sub-items are not handed out a second time. Otherwise each currency is added at
    /// multiplier 1, premium days are added when positive, each sub-item is fitted onto its ship,
    /// and the inventory grant runs last.
    /// </summary>
    public override bool Consume()
    {
        if (item != null && SingletonObject<InventoryManager>.Instance.HasItem(item))
        {
            Debug.LogWarning("IAP ship already added. Skiping transaction.");
            return true;
        }

        foreach (CurrencyCost cost in currencies)
        {
            SingletonObject<CurrencyManager>.Instance.AddCurrency(cost, 1f, true);
        }

        if (premiumDayCount > 0)
        {
            SingletonObject<CurrencyManager>.Instance.ActivatePremium(premiumDayCount);
        }

        if (subitems != null)
        {
            foreach (SubItems subitem in subitems)
            {
                if (subitem != null)
                {
                    var shipInfoItem = SingletonObject<InventoryManager>.Instance.GetPlayerInfoItem(subitem.ship);

                    // A sub-item is fitted only when the player owns its ship, and the fitted copy
                    // is marked as used. A missing ship is logged, and the remaining sub-items are
                    // still processed.
                    if (shipInfoItem != null)
                    {
                        var thisitem = SingletonObject<InventoryManager>.Instance.AddItemToShip(subitem.ship, subitem.item, 1, 1);
                        thisitem.isUsed = true;
                    }
                    else
                    {
                        Debug.LogError("No ship " + subitem.ship.name + " in player's inventory");
                    }
                }
            }
        }

        if (item == null)
            return true;

        return base.Consume();
    }
}

public class PremuimIAPItem : IAPItem
{
    [Space(10)]
    public int dayCount;

    public override bool Consume()
    {
        SingletonObject<CurrencyManager>.Instance.ActivatePremium(dayCount);
        return true;
    }
}
