using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store: registers every IAPItem's product with Unity IAP, starts purchases, grants a paid
/// purchase through IAPItem.Consume and then tells the viewers through OnPurchase. Ship and pack
/// purchases stay pending until the fleet shop has shown the ship and confirms them.
/// </summary>
public class IAPManager : SingletonObject<IAPManager>, IStoreListener
{
    public IAPItem[] IAPItems;

    /// <summary>
    /// Shown instead of a store price until the store is initialised.
    /// </summary>
    public string defaultPrice = "...";

    /// <summary>
    /// Blocking overlay shown while the store works on a purchase.
    /// </summary>
    public GameObject purchaseEffect;

    public event Action<Product, bool, string> OnPurchase;

    IStoreController storeController;
    IExtensionProvider storeExtensions;

    protected virtual void Start()
    {
        if (!IsInitialized())
        {
            InitializePurchasing();
        }
    }

    void InitializePurchasing()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (IAPItem item in IAPItems)
        {
            builder.AddProduct(item.IAPKey, item.productType);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return storeController != null && storeExtensions != null;
    }

    public void BuyProductID(string productId)
    {
        if (!IsInitialized())
        {
            Debug.Log("BuyProductID: the store is not initialised");
            return;
        }

        Product product = storeController.products.WithID(productId);

        if (product != null && product.availableToPurchase)
        {
            Debug.Log("Purchase asked: " + product.definition.id);
            StartPurchaseEffect();
            storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("BuyProductID: no product " + productId + " for sale");
        }
    }

    /// <summary>
    /// True only for a successful purchase that carries a store receipt; productId is the store id,
    /// which matches IAPItem.IAPKey.
    /// </summary>
    public static bool OnPurchaseTest(Product product, bool success, string info, out string productId)
    {
        productId = product != null ? product.definition.id : string.Empty;
        return success && product != null && product.hasReceipt;
    }

    public void ConfirmPendingPurchase(Product product)
    {
        storeController.ConfirmPendingPurchase(product);
    }

    /// <summary>
    /// The pack that sells this item.
    /// </summary>
    public InventoryIAPItem GetIAPItem(InventoryItem item)
    {
        return IAPItems.OfType<InventoryIAPItem>().FirstOrDefault(x => x.item != null && x.item.id == item.id);
    }

    public bool IsIAP(InventoryItem item)
    {
        return GetIAPItem(item) != null;
    }

    public string GetProductPrice(string id)
    {
        Product product = IsInitialized() ? storeController.products.WithID(id) : null;
        return product != null ? product.metadata.localizedPriceString : defaultPrice;
    }

    /// <summary>
    /// The store price raised by percent, shown crossed out as the price "before the discount".
    /// </summary>
    public string GetProductPriceIncreasedBy(string id, int percent)
    {
        Product product = IsInitialized() ? storeController.products.WithID(id) : null;
        if (product == null)
            return defaultPrice;

        decimal price = product.metadata.localizedPrice * (100 + percent) / 100m;
        return price.ToString("0.00", CultureInfo.InvariantCulture) + " " + product.metadata.isoCurrencyCode;
    }

    public void StartPurchaseEffect()
    {
        purchaseEffect.SetActive(true);
    }

    void StopPurchaseEffect()
    {
        purchaseEffect.SetActive(false);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Store initialisation failed: " + error);
    }

    /// <summary>
    /// Grants before telling the viewers; an item that grants nothing (a gift) is reported as a
    /// failed purchase. Inventory items stay pending until ConfirmPendingPurchase.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Product product = args.purchasedProduct;
        StopPurchaseEffect();

        string productId;
        IAPItem item = null;
        bool granted = false;

        if (OnPurchaseTest(product, true, null, out productId))
        {
            item = IAPItems.FirstOrDefault(x => x.IAPKey == productId);
            granted = item != null && item.Consume();
        }

        Debug.Log("Purchase " + productId + (granted ? " granted" : " not granted"));

        if (granted)
        {
            SingletonObject<PlayerInfo>.Instance.IsPaidUser = true;
            SingletonObject<PlayerInfo>.Instance.SavePlayerInfo();
        }

        if (OnPurchase != null)
        {
            OnPurchase(product, granted, granted ? string.Empty : "not granted");
        }

        return granted && item is InventoryIAPItem ? PurchaseProcessingResult.Pending : PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        StopPurchaseEffect();
        Debug.Log("Purchase failed: " + (product != null ? product.definition.id : string.Empty) + ", " + failureReason);

        if (OnPurchase != null)
        {
            OnPurchase(product, false, failureReason.ToString());
        }
    }
}
