/*
 * Fills one shop entry for a currency in-app purchase and shows the reward after a matching
 * purchase succeeds. SetItem renders amount, price and bonus and subscribes to
 * IAPManager.OnPurchase; every instance receives each purchase event and filters by product.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using I2.Loc;

public class IAPCurrencyDrawable : MonoBehaviour
{

    public Text hardValue;
    public Text iapCost;
    public Image icon;
    public Button buyButton;
    public Text bonusText;
    public Transform bonusPanel;
    

    protected CurrencyIAPItem item;

    public void SetItem(CurrencyIAPItem item)
    {
        this.item = item;
        // The amount includes the bonus: cost 100 with bonusMult 1.5 shows 150, the bonus text
        // reads +50%, and the panel hides when bonusMult is exactly 1.
        hardValue.text = ((int)((int)item.currency.cost*((float)(item.bonusMult)))).ToString();
        iapCost.text = item.ProductPrice;
        icon.sprite = item.icon;
        bonusText.text = "+" + ((float)item.bonusMult - 1)*100 + "%";
        bonusPanel.gameObject.SwitchActive(!((float)item.bonusMult == 1));
        gameObject.SwitchActive(true);
        buyButton.interactable = (item.ProductPrice != SingletonObject<IAPManager>.Instance.defaultPrice);
        // Removing before adding keeps one subscription when SetItem runs again, as
        // IAPCurrencyViewer calls it in Start and after the store initializes.
        SingletonObject<IAPManager>.Instance.OnPurchase -= OnPurchase;
        SingletonObject<IAPManager>.Instance.OnPurchase += OnPurchase;
    }

    void OnDestroy()
    {
        SingletonObject<IAPManager>.Instance.OnPurchase -= OnPurchase;
    }

    public void BuyAction()
    {
        SingletonObject<IAPManager>.Instance.BuyProductID(item.IAPKey);
    }



    public void OnPurchase(Product product, bool success, string info)
    {
        String productId = String.Empty;
        if (IAPManager.OnPurchaseTest(product, success, info,out productId))
        {
            IAPItem iapItem = SingletonObject<IAPManager>.Instance.IAPItems.FirstOrDefault(x => x.IAPKey == productId);

            // Only the entry whose item is the purchased one shows the reward dialog.
            if (iapItem!=null && iapItem == item)
            {
                SingletonObject<MessageBoxManager>.Instance.ShowCurrencyReward(ScriptLocalization.Get("common/Reward"), new CurrencyCost[] { new CurrencyCost(item.currency, (float)item.bonusMult) }, null, "common/OK");
            }
        }
    }
}
