/*
 * Renders one day's cell in the daily reward strip. SetDay writes the localized day label and dims
 * days that should not be active. SetReward picks one of two layouts: a soft/hard currency pair,
 * or a premium icon with a day count. The CanvasGroup fetched in Awake must be on the same object
 * before SetDay runs.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class DailyRewardDrawable : MonoBehaviour 
{
	public Image panel;
	public Text dayText;

	[Header("Currency reward")]
	public CurrencyDrawable softReward;
	public CurrencyDrawable hardReward;

	[Header("Premium reward")]
	public Image premiumIcon;
	public Text premiumText;

	protected CanvasGroup canvasGroup;

	protected virtual void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	public virtual void SetDay(int day, bool enabled)
	{
        dayText.UpdateText(string.Format(ScriptLocalization.Get("common/day_number"), day));
		// Disabled days stay visible at half opacity and stop taking input, while enabled days are
		// fully opaque.
		canvasGroup.alpha = enabled ? 1f : 0.5f;
		canvasGroup.interactable = enabled;
	}

	public virtual void SetReward(DailyRewardBase reward)
	{
		if (reward is CurrencyReward)
		{
			SetCurrencyReward((reward as CurrencyReward).currency);
		}
		else if (reward is PremiumReward)
		{
			SetPremiumReward(reward as PremiumReward);
		}
	}

	protected virtual void SetCurrencyReward(CurrencyOffer reward)
	{
		// The soft reward's parent holds the currency layout and the premium icon's parent holds
		// the premium layout, so exactly one of them is shown.
		ExtensionMethods.SwitchActive(softReward.transform.parent.gameObject, true);
		ExtensionMethods.SwitchActive(premiumIcon.transform.parent.gameObject, false);

		CurrencyCost softCost = reward.GetCost(CurrencyType.Soft, 0);
		CurrencyCost hardCost = reward.GetCost(CurrencyType.Hard, 0);
		
		// A currency that is absent from the offer has its drawable hidden instead of drawn.
		if (softCost != null)
			softReward.Draw(softCost);
		else ExtensionMethods.SwitchActive(softReward.gameObject, false);
		
		if (hardCost != null)
			hardReward.Draw(hardCost);
		else ExtensionMethods.SwitchActive(hardReward.gameObject, false);
	}

	protected virtual void SetPremiumReward(PremiumReward reward)
	{
		ExtensionMethods.SwitchActive(softReward.transform.parent.gameObject, false);
		ExtensionMethods.SwitchActive(premiumIcon.transform.parent.gameObject, true);
		
		premiumIcon.sprite = reward.icon;
        premiumText.text = string.Format(ScriptLocalization.Get("common/days_left"), reward.dayCount);
	}
}
