/*
 * Shows league and season-end rewards one at a time in a reward window, paying out currency as
 * each window opens. On start it queues a reward for each non-seasonal league above the best
 * common league already rewarded, up to the current one. It then asks the season manager whether
 * the season changed; if so, it queues seasonal rewards up to the best seasonal league reached and
 * caps Elo. One coroutine drains the shared queue, waiting for the main panel and for the hangar
 * tutorial to release its lock.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LeagueRewardsLogic : SingletonObject<LeagueRewardsLogic>
{
	/// <summary>
	/// Queue entry pairing a league with the markers its reward updates; seasonal entries keep the
	/// marker at 0, which the Max in OpenRewardWindow never lets lower the common marker.
	/// </summary>
	private class LeagueSettingsWithMarker
	{
		public int moveBestCommonLeagueMarkerTo;

		public bool changeSeasonAfterClaim;

		public LeagueSettings leagueSettings;
	}

	private Queue<LeagueSettingsWithMarker> RewardForLeagueQueue;

	/// <summary>
	/// Set at the end of Start, before queued rewards are shown, since those wait inside a
	/// coroutine.
	/// </summary>
	private bool finishedWorking;

	private bool receivingRewards;

	public Image LeagueIcon;

	public Text LeagueName;

	public Text RewardInfoText;

	public Text SoftAmount;

	public Text HardAmount;

	public bool IsFinishedWorking()
	{
		return finishedWorking;
	}

	public void Start()
	{
		// Both checks below enqueue into this queue, so it must exist first.
		RewardForLeagueQueue = new Queue<LeagueSettingsWithMarker>();
		CheckIfReachedNewLeague();
		SingletonPersistent<SeasonsManager>.Instance.CheckIfSeasonChanged(delegate
		{
			SeasonCompleteImplementation();
		});
		finishedWorking = true;
	}

	public void CheckIfReachedNewLeague()
	{
		SingletonPersistent<LeaguesManager>.Instance.ForCurrentLeague(delegate(LeagueSettings currentLeagueSettings, int currentLeagueIndex)
		{
			if (currentLeagueIndex > LeaguesManager.BestReachedCommonLeague)
			{
				// Example: best common 1, current 3 visits indices 2 then 3; each pass scans all
				// leagues and queues that index only if it is not seasonal.
				int tempLeagueIndex = LeaguesManager.BestReachedCommonLeague;
				while (tempLeagueIndex < currentLeagueIndex)
				{
					tempLeagueIndex++;
					SingletonPersistent<LeaguesManager>.Instance.ForEachLeague(delegate(LeagueSettings leagueSettings, int leagueIndex)
					{
						if (leagueIndex == tempLeagueIndex && !leagueSettings.seasonal)
						{
							RewardForLeagueQueue.Enqueue(new LeagueSettingsWithMarker
							{
								moveBestCommonLeagueMarkerTo = leagueIndex,
								changeSeasonAfterClaim = false,
								leagueSettings = leagueSettings
							});
						}
					});
				}
			}
			// Stored now so a season change in Start can pay rewards for it.
			if (currentLeagueSettings.seasonal)
			{
				LeaguesManager.BestReachedSeasonalLeague = Mathf.Max(currentLeagueIndex, LeaguesManager.BestReachedSeasonalLeague);
			}
		});
		if (RewardForLeagueQueue.Count > 0)
		{
			StartCoroutine(ReceiveRewards(RewardForLeagueQueue));
		}
		else
		{
			Debug.Log("Reward is Empty!");
		}
	}

	public void SeasonCompleteImplementation()
	{
		Debug.Log("<color=green>Season changed, getting rewards and wiping elo if we need</color>");
		// Counted so that only seasonal entries added here decide whether a season reward is owed,
		// not league rewards already queued.
		int queuedBefore = RewardForLeagueQueue.Count;
		SingletonPersistent<LeaguesManager>.Instance.ForEachLeague(delegate(LeagueSettings leagueSettings, int leagueIndex)
		{
			// Example: best seasonal 5 with seasonal leagues 4 and 5 queues both, in ForEachLeague
			// order.
			if (leagueIndex <= LeaguesManager.BestReachedSeasonalLeague && leagueSettings.seasonal)
			{
				RewardForLeagueQueue.Enqueue(new LeagueSettingsWithMarker
				{
					leagueSettings = leagueSettings,
					changeSeasonAfterClaim = true
				});
			}
		});
		// Example: non-seasonal Elo thresholds 0, 500 and 1200 give 1200; Elo 1800 drops to 1200,
		// and Elo 900 is kept.
		int highestNonSeasonalEloRequired = 0;
		SingletonPersistent<LeaguesManager>.Instance.ForEachLeague(delegate(LeagueSettings leagueSettings, int leagueIndex)
		{
			if (!leagueSettings.seasonal)
			{
				highestNonSeasonalEloRequired = Mathf.Max(highestNonSeasonalEloRequired, leagueSettings.elo);
			}
		});
		if (highestNonSeasonalEloRequired > 0)
		{
			SingletonObject<PlayerInfo>.Instance.Elo_v2 = Mathf.Min(SingletonObject<PlayerInfo>.Instance.Elo_v2, highestNonSeasonalEloRequired);
		}
		if (RewardForLeagueQueue.Count > queuedBefore)
		{
			StartCoroutine(ReceiveRewards(RewardForLeagueQueue));
		}
		else
		{
			// When no seasonal reward is owed, the season is marked as changed right away.
			// Otherwise this happens when a reward that changes the season is opened.
			LeaguesManager.BestReachedSeasonalLeague = 0;
			SingletonPersistent<SeasonsManager>.Instance.MarkSeasonAsChanged();
			Debug.Log("Reward is Empty!");
		}
	}

	private IEnumerator ReceiveRewards(Queue<LeagueSettingsWithMarker> rewardsOfLeagueToReceive)
	{
		Debug.Log("ReceiveRewards");
		// The league check and the season check each start this; the one already running takes
		// the rewards queued after it, so a second one stops here.
		if (receivingRewards) yield break;
		receivingRewards = true;
		while (rewardsOfLeagueToReceive.Count > 0)
		{
			// A dequeued reward waits in one-second steps until the main panel shows and no
			// tutorial lock holds.
			yield return new WaitForSeconds(2f);
			LeagueSettingsWithMarker rewardOfLeagueToShow = rewardsOfLeagueToReceive.Dequeue();
			while (!SingletonObject<MainMenuWindowsBase>.Instance.GetCurrentPanel().IsMainPanel() || HangarTutorialViewer.Instance.TutorialLock)
			{
				yield return new WaitForSeconds(1f);
			}
			OpenRewardWindow(rewardOfLeagueToShow);
		}
		// Entries queued while this loop runs are taken by it, as it reads the same queue.
		receivingRewards = false;
	}

	private void OpenRewardWindow(LeagueSettingsWithMarker currentLeagueSettingsWithMarker)
	{
		Debug.Log("OpenRewardWindow");
		SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("EndSeasonRewardWindow");
		LeagueSettings leagueSettings = currentLeagueSettingsWithMarker.leagueSettings;
		LeagueIcon.sprite = leagueSettings.icon;
		LeagueName.text = ScriptLocalization.Get(leagueSettings.name).ToUpper();
		RewardInfoText.text = ScriptLocalization.Get(leagueSettings.seasonal ? "END_SEASON_TEXT" : "GET_LEAGUE_TEXT").ToUpper();
		// Reset so a missing currency shows zero; a repeated type shows its last amount, though
		// every amount is added.
		SoftAmount.text = "0";
		HardAmount.text = "0";
		foreach (CurrencyCost reward in leagueSettings.rewards)
		{
			if (reward.type == CurrencyType.Soft)
			{
				SoftAmount.text = reward.cost.ToString();
			}
			if (reward.type == CurrencyType.Hard)
			{
				HardAmount.text = reward.cost.ToString();
			}
			// Currency is granted when the window opens, not when the claim button is pressed.
			SingletonObject<CurrencyManager>.Instance.AddCurrencyValue(reward.type, (int)reward.cost, true);
		}
		if (currentLeagueSettingsWithMarker.changeSeasonAfterClaim)
		{
			LeaguesManager.BestReachedSeasonalLeague = 0;
			SingletonPersistent<SeasonsManager>.Instance.MarkSeasonAsChanged();
		}
		// Only rises, so replaying lower league rewards cannot move the marker back.
		LeaguesManager.BestReachedCommonLeague = Mathf.Max(LeaguesManager.BestReachedCommonLeague, currentLeagueSettingsWithMarker.moveBestCommonLeagueMarkerTo);
	}

	public void ClaimRewardButton()
	{
		// Returning to the main panel is what lets ReceiveRewards open the next queued reward.
		SingletonObject<MainMenuWindowsBase>.Instance.GoMain(false);
	}
}
