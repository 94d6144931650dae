/*
 * Adds two fixed promo codes to the PromoCodesUIBase check and opens an input window that saves
 * any accepted code and grants defaultReward. Reward adds the currency first, then shows a dialog
 * whose callback only logs.
 */
using UnityEngine;

public class PromoCodesUIExample : PromoCodesUIBase
{
    protected override bool CheckGenerationCodes(string code, out string error)
    {
        // Set before validation, so tmpCode holds the last code entered even when that code is
        // rejected.
        tmpCode = code;

        switch (code)
        {
            case "ADSDISABLE":
                error = string.Empty;
                return true;
            case "WIPE":
                error = string.Empty;
                return true;
            default:
                return base.CheckGenerationCodes(code, out error);
        }
    }

    public override void Reward()
    {
        Debug.LogError("aaa");
        SingletonObject<CurrencyManager>.Instance.AddCurrency(defaultReward, 1f, true);
        SingletonObject<MessageBoxManager>.Instance.ShowCurrencyReward("Reward", new CurrencyCost[] { defaultReward },
            () =>
            {
                Debug.LogError("Add currences - soft");
            }, "common/OK");
    }

    public void OpenPromoCodes()
    {
        SingletonObject<MessageBoxManager>.Instance.ShowInputFieldWindow("PromoCode", "Enter promo code:", "You code..",
            (result) =>
            {
                // Every accepted code, ADSDISABLE and WIPE included, is saved and grants the same
                // defaultReward here.
                SaveCode(result);
                Reward();
            },
            null, CheckGenerationCodes, "OK", "NO", null);
    }
}
