/*
 * Shows a chest's price in the shop and runs its purchase or free claim. Start builds a soft cost
 * for Simple chests or a hard cost for Epic and Legendary ones, and draws it only when a
 * currencyDrawable is assigned; the two buy actions read those cached costs. A paid purchase goes
 * fund check, then confirmation dialog, then CompleteBuy, which spends the currency and opens the
 * chest's loot table. A free claim skips payment and restarts the FreeChestTimer.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class ChestDrawable : MonoBehaviour
{
    public Chest chest;
    public CurrencyDrawable currencyDrawable;

    /// <summary>
    /// Built once in Start from the chest's cost, truncated to int, so a SoftCost of 99.9 becomes
    /// 99.
    /// </summary>
    CurrencyCost SoftChestCost;
    CurrencyCost HardChestCost;

    public FreeChestTimer freeChestTimer;

    void Start()
    {
        if ((chest.chestType == ChestType.Simple)&&(currencyDrawable!=null))
        {
            SoftChestCost = new CurrencyCost(CurrencyType.Soft, (int)chest.SoftCost);
            currencyDrawable.Draw(SoftChestCost);
        }

        if (chest.chestType==ChestType.Epic || chest.chestType == ChestType.Legendary)
        {
            if (currencyDrawable != null)
            {
                HardChestCost = new CurrencyCost(CurrencyType.Hard, (int)chest.HardCost);
                currencyDrawable.Draw(HardChestCost);
            }
        }

    }

    public void GetFreeContainer()
    {
        Debug.Log("GetFreeContainer!");
        SingletonObject<SoundManager>.Instance.PlayOneSound(ShopChestViewer.Instance.itemRecived);
        // Stamps the claim time on FreeChestTimer, which counts its four-hour wait from this
        // moment.
        freeChestTimer.SetGetChestTime();
        ShopChestViewer.Instance.OpenChest(chest.LootTable);
        AnalyticsHelper.AddEvent("Chest"+chest.name);
    }


    public void HardChestAction()
    {
        // When funds fall short, the player is sent to the hard currency purchase window instead
        // of the confirmation dialog.
        if (SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(CurrencyType.Hard, (int)HardChestCost.cost))
        {
            BuyAction(HardChestCost);
        }
        else
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenBuyHard();
        }
    }

    public void BuySoftChestAction()
    {
        if (SingletonObject<CurrencyManager>.Instance.HaveMoneyForCost(CurrencyType.Soft, (int)SoftChestCost.cost))
        {
            BuyAction(SoftChestCost);
        }
        else
        {
            SingletonObject<MainMenuWindowsBase>.Instance.OpenBuySoft();
        }
    }

    protected virtual void BuyAction(CurrencyCost cost)
    {
        // Cancel is an empty action, so declining leaves currency and chest untouched; only OK
        // reaches CompleteBuy, with the same cost object.
        SingletonObject<MessageBoxManager>.Instance.ShowRequestMessage(ScriptLocalization.Get("common/WARNING"), ScriptLocalization.Get("common/BUY_ITEM_REQUEST"),
                            ()=> {CompleteBuy(cost); },
                            () => { },
                            "common/OK",
                            "common/CANCEL",cost);
    }

    protected virtual void CompleteBuy(CurrencyCost cost )
    {
        Debug.Log("CompleteBuy");
        SingletonObject<SoundManager>.Instance.PlayOneSound(ShopChestViewer.Instance.itemRecived);
        SingletonObject<CurrencyManager>.Instance.SpendCurrencyCost(cost,true);
        ShopChestViewer.Instance.OpenChest(chest.LootTable);
        AnalyticsHelper.AddEvent("Chest" + chest.name);
    }
        

    public void OpenInfo()
    {
        ShopChestViewer.Instance.ShowDropInfo(chest);
    }

}
