using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an amount of a currency: its icon and the number. Fade dims it (unavailable, or a preview).
/// </summary>
public class CurrencyDrawable : MonoBehaviour
{
    public Image icon;
    public Text text;

    [Range(0f, 1f)]
    public float fadeAlpha = 0.5f;

    /// <summary>
    /// A null cost draws nothing.
    /// </summary>
    public virtual void Draw(CurrencyCost cost)
    {
        if (cost == null)
        {
            return;
        }
        Draw(cost.type, (int)cost.cost);
    }

    /// <summary>
    /// The amount of that currency; for Premium, the days.
    /// </summary>
    public virtual void Draw(CurrencyType type, int amount)
    {
        if (icon)
        {
            icon.gameObject.SwitchActive(true);
            icon.sprite = SingletonObject<CurrencyManager>.Instance.GetCurrency(type).icon;
        }
        text.UpdateText(amount.ToString());
    }

    /// <summary>
    /// The balance of a wallet.
    /// </summary>
    public virtual void Draw(Currency currency)
    {
        Draw(currency.type, (int)currency.value);
    }

    /// <summary>
    /// The store price of a purchase for real money, without a currency icon.
    /// </summary>
    public virtual void DrawIAP(IAPItem iap)
    {
        if (icon)
        {
            icon.gameObject.SwitchActive(false);
        }
        text.UpdateText(iap.ProductPrice);
    }

    public virtual void Fade()
    {
        FadeSwitch(true);
    }

    public virtual void FadeOut()
    {
        FadeSwitch(false);
    }

    public virtual void FadeSwitch(bool faded)
    {
        float alpha = faded ? fadeAlpha : 1f;
        if (icon)
        {
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, alpha);
        }
        if (text)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
        }
    }
}
