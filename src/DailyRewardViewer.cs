/*
 * Daily reward window. OpenWindow fills each drawable from DailyManager's reward list by index,
 * and Claim grants the reward for the current day. Update polls the manager every frame while the
 * window is shown to toggle the claim button, the timer text and the ads button.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public class DailyRewardViewer : BaseViewer 
{
	public DailyRewardDrawable[] rewardDrawables;
	
	[Space(10)] 
	public Sprite defaultSprite;
	public Sprite selectSprite;
	
	[Space(10)] 
	public GameObject windowObject;
	public Button claimButton;
	public Text timeLeftText;

	public Button adsButton;
	public Text adsButtonText;

	void Start()
	{
		adsButtonText.text = "x " + Constants.Instance.rewardDailyMult.ToString();
	}

	public override void OpenWindow()
	{
		// Reward i feeds drawable i, so the manager's list needs at least as many entries as there
		// are drawables.
		for (var i = 0; i < rewardDrawables.Length; i++)
		{
			// Days before CurrentDay are dimmed and the current day is highlighted. With
			// CurrentDay 2, days 1 and 2 (i 0 and 1) are dimmed, and day 3 is enabled and gets
			// selectSprite.
			DailyRewardDrawable drawable = rewardDrawables[i];
			DailyRewardBase reward = DailyManager.Instance.rewards[i];
			
			// enable rew day
			drawable.SetDay(i + 1, DailyManager.Instance.CurrentDay <= i);	
			
			// set reward
			drawable.SetReward(reward);
			
			// set background sprite
			drawable.panel.sprite = i == DailyManager.Instance.CurrentDay ? selectSprite : defaultSprite;
		}
	}

	public void Claim()
	{
		// Both branches grant through Reward(1) and return to the main menu. Only a currency
		// reward also opens a message box listing its costs.
		DailyRewardBase reward = DailyManager.Instance.rewards[DailyManager.Instance.CurrentDay];
		
		if (reward is PremiumReward)
		{
			DailyManager.Instance.Reward(1);
			MainMenuWindowsBase.Instance.GoMain(false);
		}
		else if (reward is CurrencyReward)
		{
			DailyManager.Instance.Reward(1);
			MainMenuWindowsBase.Instance.GoMain(false);
			SingletonObject<MessageBoxManager>.Instance.ShowCurrencyReward(
				ScriptLocalization.Get("common/Reward"), (reward as CurrencyReward).currency.costList, null, "common/OK");
		}
	}

	public void ShowADS()
	{
		DailyManager.Instance.ShowADS();
		// The next Update sets this button's visibility again from CanMultReward.
		adsButton.gameObject.SetActive(false);
	}

	void Update()
	{
		if (windowObject.activeSelf)
		{
			claimButton.interactable = DailyManager.Instance.DailyRewardAvailable;
			if (!DailyManager.Instance.DailyRewardAvailable)
			{
				timeLeftText.UpdateText(string.Format(ScriptLocalization.Get("common/timer_info"), DailyManager.Instance.TimeLeft.GetStringLeft(false)));
				
			}
			else
			{
                timeLeftText.UpdateText(ScriptLocalization.Get("common/can_be_claimed"));
			}

			adsButton.gameObject.SetActive(DailyManager.Instance.CanMultReward());
		}
	}
}
