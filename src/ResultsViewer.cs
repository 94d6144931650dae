/*
 * Shows the post-battle results screen: the victory or defeat header, the rating change, each
 * ship's experience, and reward columns for normal, VIP and rewarded-ad offers, all computed from
 * RewardManager's last results. Update polls every frame, picks an offer once results exist and
 * the player preview is ready, and opens the window once. OpenWindow reads that offer to choose
 * which columns and buttons appear, and ShowADS switches it to ADSshown after a finished ad. Claim
 * passes the offer to ClaimReward, routes to the level-up or main screen, and resets state for the
 * next battle.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class ResultsViewer : BaseViewer
{
	public RewardShipUI[] slots;
	public Text header;
	public Text victoryHint;

	public RectTransform normalReward;
    public RectTransform premiumReward;
    public RectTransform adsReward;

    public CurrencyDrawable normalCurrency1;
	public CurrencyDrawable normalCurrency2;
	public CurrencyDrawable normalCurrency3;
	
	public CurrencyDrawable premiumCurrency1;
	public CurrencyDrawable premiumCurrency2;
	public CurrencyDrawable premiumCurrency3;

    public CurrencyDrawable adsCurrency1;
    public CurrencyDrawable adsCurrency2;
    public CurrencyDrawable adsCurrency3;

    public Button premiumVIPButton;
    public Button premiumClaimButton;
    public Button adsShowButton;
    public Button adsClaimButton;

    public RectTransform GGPanel;
	public Text GGCount;
    public Text GGMult;
	
	public CurrencyDrawable freeExp;

    public Text EloText;
    public Text EloDeltaText;

    /// <summary>
    /// Keeps Update from opening the window more than once for the same results; Claim clears it.
    /// </summary>
    private bool shown = false;

    /// <summary>
    /// none means no offer has been rolled yet. ADSshown is set after a rewarded ad completes, and
    /// it makes Claim pass true to ClaimReward.
    /// </summary>
    private enum OfferType{ none, VIP, ADS, ADSshown}
    private OfferType offer;

    private void Update()
    {
        // The panel-name test stops Update from acting while Results is already the current panel.
        if (PreviewPlayer.IsInited() && SingletonDontDestroy<RewardManager>.Instance.LastRewardResults != null && !SingletonObject<MainMenuWindowsBase>.Instance.GetCurrentPanel().Panel.name.Equals("Results"))
        {
            if (!shown)
            {
                if (offer == OfferType.none)
                {
                    if (!SingletonObject<CurrencyManager>.Instance.PremiumIsActive && SingletonObject<AdsVideo>.Instance.IsRewardedVideoReady() && AdsCooldown.IsCooldownPassed())
                    {
                        // Random.value lies in the range 0 to 1, so each offer comes up about half
                        // the time.
                        var offerVip = UnityEngine.Random.value > 0.5f;
                        offer = offerVip ? OfferType.VIP : OfferType.ADS;
                    }
                    else
                    {
                        // When the player is premium, no ad is ready or the cooldown is running,
                        // the offer is VIP. For premium players OpenWindow takes the premium
                        // branch regardless of the offer.
                        offer = OfferType.VIP;
                    }
                }
                
                SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Results");
                shown = true;
            }
        }
    }


    public override void OpenWindow()
    {
        // With no results there is nothing to sum, so the window is left untouched.
        if (SingletonDontDestroy<RewardManager>.Instance.LastRewardResults == null) return;

		if(SingletonDontDestroy<RewardManager>.Instance.isWin)
		{
			header.text = I2.Loc.ScriptLocalization.Get("common/VICTORY");
            victoryHint.enabled = true;
            // winMult becomes a percent bonus: a winMult of 1.25 gives (1.25 - 1) * 100 = 25 for
            // the format string.
            victoryHint.text = String.Format(I2.Loc.ScriptLocalization.Get("rewards/WIN_BONUS"), (SingletonDontDestroy<RewardManager>.Instance.winMult - 1f) * 100);
        }
        else
		{
			header.text = I2.Loc.ScriptLocalization.Get("common/DEFEAT");
            victoryHint.enabled = false;
        }

        // Subtracting DeltaElo from Elo_v2 gives the rating before the change. For example, 1020
        // with a delta of 20 shows 1000 next to a green +20.
        EloText.text = (SingletonObject<PlayerInfo>.Instance.Elo_v2 - SingletonObject<PlayerInfo>.Instance.DeltaElo).ToString();
        int deltaElo = SingletonObject<PlayerInfo>.Instance.DeltaElo;
        // A zero change counts as a gain and shows as a green +0.
        if (deltaElo >= 0)
        {
            EloDeltaText.color = Color.green;
            EloDeltaText.text = "+" + deltaElo.ToString();
        }
        else
        {
            EloDeltaText.color = Color.red;
            EloDeltaText.text = deltaElo.ToString();
        }

        // The loop assumes at least three entries in slots, in the slot viewer's drawables and in
        // ShipSlotManager.Slots.
        for (int i = 0; i < 3; ++i)
		{
            // A premium slot without active premium shows only its VIP panel and gets no
            // experience.
            bool emptySlot = (SingletonObject<ShipSlotViewer>.Instance.drawables[i].isPremiumSlot && !SingletonObject<CurrencyManager>.Instance.PremiumIsActive);
			
			slots[i].normalPanel.SwitchActive(!emptySlot);
            slots[i].VIPPanel.SwitchActive(emptySlot);


            if (emptySlot) continue;
			
			var slot = SingletonObject<ShipSlotManager>.Instance.Slots[i];
			
			if(slot.Item)
			{
				// Adds the experience of every result entry for this ship's id; a ship with no
				// entries gets 0.
				int exp = SingletonDontDestroy<RewardManager>.Instance.LastRewardResults.Where(x=>x.shipId == slot.Item.id).Sum(x=>(int)x.summExpReward); 
				if (SingletonObject<CurrencyManager>.Instance.PremiumIsActive)
				{
					// With base 100, VIPMult 2 and a bonus of 0.1, premium gives 100 * 2.1 = 210
					// and non-premium gives 100 * 1.1 = 110. Both results are truncated to int.
					exp = (int)(exp * (SingletonDontDestroy<RewardManager>.Instance.VIPMult + SingletonDontDestroy<RewardManager>.Instance.GetBonusMult));
				}
				else
				{
					exp = (int)(exp * (1f + SingletonDontDestroy<RewardManager>.Instance.GetBonusMult));
				}
				
				slots[i].Init(slot.Item, exp);
				slots[i].SpawnRibbons(SingletonDontDestroy<RewardManager>.Instance.GetBagesForShip(slot.Item));
			}
			else
				slots[i].InitEmpty();
		}

        // This soft-currency total, before any multiplier, is the base for all three columns.
        int baseSoft = SingletonDontDestroy<RewardManager>.Instance.LastRewardResults.Sum(x => (int)x.summSoftReward);

        CurrencyCost cost1 = null;
        CurrencyCost cost2 = null;

        // Takes up to two drop items. cost1 and cost2 stay null when there is no drop or it has
        // fewer items.
        if (SingletonDontDestroy<RewardManager>.Instance.lastDrop != null)
        {
            if (SingletonDontDestroy<RewardManager>.Instance.lastDrop.content.Count > 0)
                cost1 = SingletonDontDestroy<RewardManager>.Instance.lastDrop.content[0].currencyCost;
            if (SingletonDontDestroy<RewardManager>.Instance.lastDrop.content.Count > 1)
                cost2 = SingletonDontDestroy<RewardManager>.Instance.lastDrop.content[1].currencyCost;
        }

        

        // Premium shows only the premium column with its claim button. The VIP offer shows the
        // normal column beside the premium one, which has the buy-VIP button.
        if (SingletonObject<CurrencyManager>.Instance.PremiumIsActive)
        {
            normalReward.gameObject.SwitchActive(false);
            adsReward.gameObject.SwitchActive(false);
            premiumReward.gameObject.SwitchActive(true);
            premiumClaimButton.gameObject.SwitchActive(true);
            premiumVIPButton.gameObject.SwitchActive(false);
            premiumCurrency1.FadeOut();
            premiumCurrency2.FadeOut();
            premiumCurrency3.FadeOut();
        }
        else if (offer == OfferType.VIP)
        {
            normalReward.gameObject.SwitchActive(true);
            premiumReward.gameObject.SwitchActive(true);
            adsReward.gameObject.SwitchActive(false);
            premiumClaimButton.gameObject.SwitchActive(false);
            premiumVIPButton.gameObject.SwitchActive(true);
            premiumCurrency1.Fade();
            premiumCurrency2.Fade();
            premiumCurrency3.Fade();
        }
        else if (offer == OfferType.ADS)
        {
            normalReward.gameObject.SwitchActive(true);
            premiumReward.gameObject.SwitchActive(false);
            adsReward.gameObject.SwitchActive(true);
            adsClaimButton.gameObject.SwitchActive(false);
            adsShowButton.gameObject.SwitchActive(true);
        }
        else if (offer == OfferType.ADSshown)
        {
            normalReward.gameObject.SwitchActive(false);
            premiumReward.gameObject.SwitchActive(false);
            adsReward.gameObject.SwitchActive(true);
            adsClaimButton.gameObject.SwitchActive(true);
            adsShowButton.gameObject.SwitchActive(false);
        }
        else
        {
            adsReward.gameObject.SwitchActive(false);
            premiumReward.gameObject.SwitchActive(false);
        }


        // Normal soft reward is the base times one plus the bonus: base 200 with a bonus of 0.1
        // gives 220.
        normalCurrency1.Draw(CurrencyType.Soft, (int)(baseSoft * (1f + SingletonDontDestroy<RewardManager>.Instance.GetBonusMult)));
        normalCurrency2.gameObject.SwitchActive(cost1 != null);
        normalCurrency2.Draw(cost1);
        normalCurrency3.gameObject.SwitchActive(cost2 != null);
        if (cost2 != null)
        {
            normalCurrency3.Draw(cost2);
        }
        
        // The premium and ad columns use the same soft formula, VIPMult plus the bonus, and scale
        // drop items by VIPMult through MultCopy.
        premiumCurrency1.Draw(CurrencyType.Soft, (int)(baseSoft * (SingletonDontDestroy<RewardManager>.Instance.VIPMult + SingletonDontDestroy<RewardManager>.Instance.GetBonusMult)));
        premiumCurrency2.gameObject.SwitchActive(cost1 != null);
        if (cost1 != null)
        {
            premiumCurrency2.Draw(cost1.MultCopy(SingletonDontDestroy<RewardManager>.Instance.VIPMult));
        }
        premiumCurrency3.gameObject.SwitchActive(cost2 != null);
        if (cost2 != null)
        {
            premiumCurrency3.Draw(cost2.MultCopy(SingletonDontDestroy<RewardManager>.Instance.VIPMult));
        }

        adsCurrency1.Draw(CurrencyType.Soft, (int)(baseSoft * (SingletonDontDestroy<RewardManager>.Instance.VIPMult + SingletonDontDestroy<RewardManager>.Instance.GetBonusMult)));
        adsCurrency2.gameObject.SwitchActive(cost1 != null);
        if (cost1 != null)
        {
            adsCurrency2.Draw(cost1.MultCopy(SingletonDontDestroy<RewardManager>.Instance.VIPMult));
        }
        adsCurrency3.gameObject.SwitchActive(cost2 != null);
        if (cost2 != null)
        {
            adsCurrency3.Draw(cost2.MultCopy(SingletonDontDestroy<RewardManager>.Instance.VIPMult));
        }

        
        // The count shown is the sum of the local and other GG values.
        GGCount.text = ( SingletonDontDestroy<RewardManager>.Instance.GGLocal + SingletonDontDestroy<RewardManager>.Instance.GGOther ).ToString();
        if ( SingletonDontDestroy<RewardManager>.Instance.GetGGMult() > 1f )
        {
            // A GetGGMult of 1.5 shows +50%. At 1 or below, the label is cleared.
            GGMult.text = "+" + ( int ) ( SingletonDontDestroy<RewardManager>.Instance.GetGGMult()*100 - 100 ) + "%";
        } else
        {
            GGMult.text = String.Empty;
        }

        // Free experience is the share of the experience that RewardManager.ClaimReward grants:
        // no bonus, rounded up.
        freeExp.Draw(CurrencyType.FreeExp, Mathf.CeilToInt(SingletonDontDestroy<RewardManager>.Instance.LastRewardResults.Sum(x => (int)x.summExpReward) * SingletonDontDestroy<RewardManager>.Instance.ExpToFExpMult));
    }

    /// <summary>
    /// True while a rewarded ad is playing. It blocks Claim and a second ShowADS until either ad
    /// callback clears it.
    /// </summary>
    bool waitingADS = false;
    public void Claim()
    {
        // The level is read before ClaimReward so that a level gained from this claim can be
        // detected afterwards.
        int prevLvl = SingletonObject<CurrencyManager>.Instance.CurrentLevel;

        

        if (waitingADS) return;

        // The argument is true only when the rewarded ad finished for this results screen.
        SingletonDontDestroy<RewardManager>.Instance.ClaimReward(offer == OfferType.ADSshown);

        if (prevLvl < SingletonObject<CurrencyManager>.Instance.CurrentLevel)
        {
            // The main screen opens first, then the level-up window, which PlayerLevelUp.Instance
            // then fills and uses to credit the rank reward.
            SingletonObject<MainMenuWindowsBase>.Instance.GoMain();
            SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("WindowPlayerLevelUp");
            PlayerLevelUp.Instance.OpenPlayerLevelUpWindow();
        }
        else
        {
            if (!HangarTutorialViewer.Instance.ShowTutorial())
            {
                SingletonObject<MainMenuWindowsBase>.Instance.GoMain();
                SingletonDontDestroy<WindowRotator>.Instance.ShowRotate();
            }
        }
        // Reset so the next battle rolls a fresh offer and opens the window again.
        offer = OfferType.none;
        shown = false;
    }

    public void OpenPremium()
    {
        SingletonObject<MainMenuWindowsBase>.Instance.OpenBuyPremium();
    }

    public void ShowADS()
    {
        if (waitingADS) return;
        waitingADS = true;
        // On completion the offer becomes ADSshown and OpenWindow redraws with only the ad column
        // and its claim button. The second callback only clears the flag and leaves the offer at
        // ADS.
        SingletonObject<AdsVideo>.Instance.ShowRewardedAd(()=>
        {
            waitingADS = false;
            offer = OfferType.ADSshown;
            OpenWindow();
        },()=> {waitingADS = false; }, "Result");
    }
}
