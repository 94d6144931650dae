/*
 * Consuming a purchase adds the configured currency, scaled by bonusMult, through CurrencyManager
 * and always reports success.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CurrencyIAPItem : IAPItem
{
    [Space(10)]
    public CurrencyCost currency;

    public ObscuredFloat bonusMult = 1.0f;

    public override bool Consume()
    {
        SingletonObject<CurrencyManager>.Instance.AddCurrency(currency, bonusMult, true);
        return true;
    }

}
