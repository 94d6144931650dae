/*
 * Fills a VIP purchase panel with the premium products the IAP manager offers and keeps the
 * panel's premium status line current. IAPVipViewer picks the premium items in Start and hands
 * each one to an IAPVipDrawable slot. It hands them over again once the manager reports it is
 * initialized, and on every frame the panel is hidden, so the shown prices follow the store. Each
 * drawable shows the item's days, price and icon, and its buy action passes the item's key to the
 * manager.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class IAPVipDrawable : MonoBehaviour
{
    public Text daysCount;
    public Text iapCost;
    public Image icon;
    public Button buyButton;
    protected PremuimIAPItem item;

    public void SetItem(PremuimIAPItem item)
    {
        this.item = item;
        daysCount.text = string.Format(ScriptLocalization.Get("common/days_left"), item.dayCount).ToUpper();
        iapCost.text = item.ProductPrice;
        icon.sprite = item.icon;
        gameObject.SwitchActive(true);
        // The buy button stays disabled while the item's price still equals the manager's default
        // price.
        buyButton.interactable = item.ProductPrice != SingletonObject<IAPManager>.Instance.defaultPrice;
    }

    public void BuyAction()
    {
        SingletonObject<IAPManager>.Instance.BuyProductID(item.IAPKey);
    }
}


public class IAPVipViewer : MonoBehaviour {
    protected IAPItem[] iapItems;
    public GameObject panel;
    public Text premiumStatus;
    public Text premiumHint;
    public IAPVipDrawable[] drawables;
    public GameObject debugPanel;
    private bool init = false;
    private bool wasEnabled;

    protected virtual void Start()
    {
        // Only PremuimIAPItem entries are kept, so the `as` casts below never yield null for a
        // kept item.
        iapItems = SingletonObject<IAPManager>.Instance.IAPItems.Where(i => i is PremuimIAPItem).ToArray();
        var hint = ScriptLocalization.Get("common/VIP_HINT");
        // VIPMult is shown as a coloured percentage, so a multiplier of 0.5 gives "50%".
        hint = string.Format(hint, "<color=#17ffcbff>" + SingletonDontDestroy<RewardManager>.Instance.VIPMult * 100f + "%</color>");
        premiumHint.text = hint;
        // Slots are filled up to the smaller of the item count and the drawable count. Extra items
        // get no slot, and extra drawables keep whatever state they had.
        for (int i = 0; i < Mathf.Clamp(iapItems.Length, 0, drawables.Length); i++)
        {
            drawables[i].SetItem(iapItems[i] as PremuimIAPItem);
        }
        if (debugPanel)
        {
            debugPanel.SetActive(Debug.isDebugBuild);
        }
    }

    protected virtual void Update()
    {
        // Start may run before the store is ready. This refills the slots once after
        // initialization, and the init flag keeps it from running again.
        if (!init && SingletonObject<IAPManager>.Instance.IsInitialized())
        {
            for (int i = 0; i < Mathf.Clamp(iapItems.Length, 0, drawables.Length); i++)
            {
                drawables[i].SetItem(iapItems[i] as PremuimIAPItem);
            }
            init = true;
        }

        if (panel.activeSelf)
        {
            if (SingletonObject<CurrencyManager>.Instance.PremiumIsActive)
            {
                premiumStatus.UpdateText(string.Format(ScriptLocalization.Get("common/VIP_ACTIVE"), SingletonObject<CurrencyManager>.Instance.PremiumLeft.GetStringLeft()));
            }

            premiumStatus.gameObject.SwitchActive(SingletonObject<CurrencyManager>.Instance.PremiumIsActive);
        }

        if (!wasEnabled && panel.activeSelf)
        {
            wasEnabled = true;
        }
        else if (!panel.activeSelf)
        {
            wasEnabled = false;
            // While the panel is hidden the slots are refilled every frame, so they show current
            // prices when it opens again.
            for (int i = 0; i < Mathf.Clamp(iapItems.Length, 0, drawables.Length); i++)
            {
                drawables[i].SetItem(iapItems[i] as PremuimIAPItem);
            }
        }
    }

    public void ResetVIP()
    {
        if (Debug.isDebugBuild)
        {
            SingletonObject<CurrencyManager>.Instance.StopPremium();
        }
    }
}
