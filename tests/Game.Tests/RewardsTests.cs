// Rewards, quests, achievements, leagues, leaderboard and the tutorials, through the hangar the start builds.
using System.Collections.Generic;
using System.Linq;
using Achievements;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using WebDatabaseStandIn;
using Xunit;

namespace Game.Tests
{
    public class RewardsTests : GameTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor clears the leaderboard
        /// rows before every test. Rows set by the leaderboard drawing test therefore never reach
        /// the restriction test, which expects the error panel.
        /// </summary>
        public RewardsTests() => LeaderboardServer.Reset();

        /// <summary>
        /// Loading the scene again reruns the hangar's start-up code on the current saves. The five
        /// frames give its components time to start before anything is asserted.
        /// </summary>
        static void ReloadHangar()
        {
            SceneManager.LoadScene("Hangar");
            Run("frames 5");
        }

        /// <summary>
        /// Soft, Hard and FreeExp read the current balance truncated to int. Tests record them
        /// before an action and compare them afterwards.
        /// </summary>
        static int Soft => (int)CurrencyManager.Instance.GetCurrency(CurrencyType.Soft).value;
        static int Hard => (int)CurrencyManager.Instance.GetCurrency(CurrencyType.Hard).value;
        static int FreeExp => (int)CurrencyManager.Instance.GetCurrency(CurrencyType.FreeExp).value;
        /// <summary>
        /// The event manager receives the signal under the location that the signal itself reports,
        /// as it would from a battle.
        /// </summary>
        static void Raise(SignalParams signal) => GameEventManager.Instance.RaiseEvent(signal.GetSignalLoc(), signal);

        /// <summary>Adds experience up to the rank of that index (0 is the first rank).</summary>
        static void ReachRank(int level)
        {
            // need is the gap between that rank's needExpirience threshold and the experience
            // already held. For example, a threshold of 300 with 120 held gives 180, which lands
            // exactly on the rank. An index past the end of ranks fails here.
            int need = CurrencyManager.Instance.ranks[level].needExpirience - (int)CurrencyManager.Instance.GetCurrency(CurrencyType.Expirience).value;
            Run("call CurrencyManager.AddCurrencyValue Expirience " + need + " true");
        }

        [Fact]
        public void AnUpgradeUnlocksTheAchievementWhichIsClaimedOnce()
        {
            ToHangar();
            // The pulse component is taken before the signal so its enabled flag can be compared
            // before and after the claim.
            var pulse = Play.Commands.Find("Canvas/Windows/Main/AchievementsButton").GetComponent<UIAnimationScale>();
            // A subsystem upgrade to level 1 is the signal that unlocks the Engineer row. One
            // frame lets the button's counter read 1 and its pulse start.
            Raise(new SignalUpgradeCompleteParams { upgradeType = SignalUpgradeCompleteParams.UpgradeType.subsystem, level = 1 });
            Run("frames 1");
            Assert.True(pulse.enabled);
            Assert.Equal("1", Text("Canvas/Windows/Main/AchievementsButton/Counter/Text"));
            Run("call AchievementUI.Open");
            const string row = "Canvas/Windows/WindowAchievements/List/Template(Clone)";
            Assert.Equal("Engineer", Text(row + "/Name"));
            int soft = Soft;

            // The first claim pays 500 soft and moves the row on to 0/5, its next step. The second
            // tap pays nothing more, so a step is rewarded only once.
            Run("tap " + row + "/Claim");
            Assert.Equal(soft + 500, Soft);
            Assert.Equal("0/5", Text(row + "/Count"));
            Run("tap " + row + "/Claim");
            Assert.Equal(soft + 500, Soft);
            // After the frame, nothing is left to claim, so the button stops pulsing.
            Run("frames 1");
            Assert.False(pulse.enabled);
            // The claim is written to the saved achievements string, which must contain this
            // fragment after one claim.
            Assert.Contains("\"taked\":false,\"cTime\":1", ObscuredPrefs.GetString("achievements"));
        }

        [Fact]
        public void SignalConditionsCompareTheStoredValuesAndAnUnsetTextMatchesNothing()
        {
            // The upgrade condition compares upgradeName without regard to case: the stored
            // "Gun_DD_1" matches "gun_dd_1" but not "torp_dd_1".
            var upgrade = new List<AchievementSingalParameters> { new AchievementSingalParameters { name = "upgradeName", valueString = "Gun_DD_1" } };
            Assert.True(new AchevementSignalUpgrade("gun_dd_1").CheckConditions(upgrade));
            Assert.False(new AchevementSignalUpgrade("torp_dd_1").CheckConditions(upgrade));

            // A bare template with only its type set is enough. The completed-achievement
            // condition matches the template's type against the type parameter's valueInt, so it
            // passes for challenge and fails once the type becomes achievement.
            var template = new GameObject("Template").AddComponent<AchievementTemplate>();
            template.type = AchievementTemplate.AchType.challenge;
            var type = new List<AchievementSingalParameters> { new AchievementSingalParameters { name = "type", valueInt = (int)AchievementTemplate.AchType.challenge } };
            Assert.True(new AchevementSignalCompleted(new AchievementBase(template)).CheckConditions(type));
            template.type = AchievementTemplate.AchType.achievement;
            Assert.False(new AchevementSignalCompleted(new AchievementBase(template)).CheckConditions(type));

            var killer = new List<AchievementSingalParameters> { new AchievementSingalParameters { name = "killerName", valueString = "Bot" } };
            // A die signal whose killerName is never set matches no killer, while "bot" matches
            // "Bot" ignoring case.
            Assert.False(new SignalDieParams().CheckConditions(killer));
            Assert.True(new SignalDieParams { killerName = "bot" }.CheckConditions(killer));
        }

        [Fact]
        public void QuestsComeAtTheUnlockRankProgressAndAreClaimed()
        {
            ToHangar();
            // Before rank index 1 the quest panel stays locked, even after 100 frames of running.
            Run("frames 100");
            Assert.True(Shown("Canvas/Rewards/Quests/Locked"));
            // Rank index 1 is where daily tasks open. The level-up window announces it, and the
            // quest manager then holds three slots.
            ReachRank(1);
            Run("call PlayerLevelUp.OpenPlayerLevelUpWindow");
            Assert.Equal("Daily tasks are now open!", Text("Canvas/Windows/WindowPlayerLevelUp/Additional"));

            var slots = QuestManager.Instance.questSlots;
            Assert.Equal(3, slots.Count);
            var quest = slots[0].achievement;
            // Raising the quest's own signal type as many times as its max counter completes
            // whichever quest was drawn into the first slot. SignalFor supplies a signal that
            // counts for that type.
            for (int i = 0; i < quest.GetMaxCounter(); i++) Raise(SignalFor(quest.template.signalType));
            Assert.True(quest.CanTakeReward());
            Assert.Equal("1", Text("Canvas/Windows/Main/QuestsCounter/Text"));
            int soft = Soft;
            Run("tap Canvas/Rewards/Quests/List/Template(Clone)/Claim");
            // The payment expected is the cost of the first reward in the first progression
            // config. The check compares it against the soft balance.
            Assert.Equal(soft + (int)quest.template.progressionConfigs[0].rewards[0].cost, Soft);
            // The claimed slot is emptied, leaving two. Its empty template shows a countdown under
            // eight hours, for example 07:59:58, which the pattern accepts with a leading 07 or
            // 08.
            Assert.Equal(2, QuestManager.Instance.questSlots.Count);
            Assert.Matches(@"^0[78]:[0-5][0-9]:[0-5][0-9]$", Text("Canvas/Rewards/Quests/List/EmptyTemplate(Clone)/Timer"));

            // Eight hours pass on the server's clock, and the freed slot takes a new quest.
            Time.fixedDeltaTime = 8 * 3600;
            // One fixed step of eight hours moves the clock past the countdown. Restoring 0.02
            // keeps later frames normal, and the next frame lets the freed slot refill to three.
            Run("frames 1");
            Time.fixedDeltaTime = 0.02f;
            Run("frames 1");
            Assert.Equal(3, QuestManager.Instance.questSlots.Count);
        }

        [Fact]
        public void AQuestReplacementIsRefusedWithoutTheHardPriceAndDoublesAfterwards()
        {
            ToHangar();
            ReachRank(1);
            // OnLevelup is called directly, filling the quest slots without opening the level-up
            // window.
            Run("call QuestManager.OnLevelup");
            var first = QuestManager.Instance.questSlots[0].achId;
            // Spending the whole hard balance leaves nothing to pay for a replacement. The confirm
            // box then shows its OK button as not interactable.
            Run("call CurrencyManager.SpendCurrencyValue Hard " + Hard + " true");
            Run("tap Canvas/Rewards/Quests/List/Template(Clone)/Buttons/Replace");
            Assert.Contains("OkButton (not interactable)", Play.Commands.Show("Canvas/MessageBox"));

            // Adding 20 minus the balance sets hard to exactly 20; from 0 it adds 20.
            Run("call CurrencyManager.AddCurrencyValue Hard " + (20 - Hard) + " true");
            Run("tap Canvas/Rewards/Quests/List/Template(Clone)/Buttons/Replace");
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            // The replacement cost 5, taking 20 down to 15. The next replacement price for the new
            // quest's template is then 10, double the first.
            Assert.Equal(15, Hard);
            Assert.NotEqual(first, QuestManager.Instance.questSlots[0].achId);
            Assert.Equal(10, (int)QuestManager.Instance.GetResetPriceForTemplate(QuestManager.Instance.questSlots[0].achievement.template).cost);
        }

        /// <summary>
        /// SignalFor maps an event type to a signal that counts for it. Kill and hit signals are
        /// marked as against an enemy, and any type not listed gets an upgrade-complete signal.
        /// </summary>
        static SignalParams SignalFor(GameEventTypeEnum type)
        {
            switch (type)
            {
                case GameEventTypeEnum.LocalPlayerKill: return new SignalKillParams { isEnemy = true };
                case GameEventTypeEnum.LocalPlayerHit: return new SignalHitParams { isEnemy = true };
                case GameEventTypeEnum.LocalPlayerCapture: return new SignalCaptureParams();
                case GameEventTypeEnum.LocalPlayerWin: return new SignalWinParams();
                case GameEventTypeEnum.BuffUsed: return new SignalBuffUsedParams();
                default: return new SignalUpgradeCompleteParams();
            }
        }

        /// <summary>
        /// The theory runs twice. With true, every Death entry is removed from the reward table, so
        /// the results must still be drawn and paid when a die signal has no reward row.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheMatchRewardsShowInTheResultsAndAreClaimed(bool deathMissingFromTable)
        {
            ToHangar();
            // The battle signals carry the first slot's ship id, so they are credited to that
            // ship.
            string ship = ShipSlotManager.Instance.Slots[0].Item.id;
            if (deathMissingFromTable) RewardManager.Instance.rewards = RewardManager.Instance.rewards.Where(r => r.type != RewardManager.RewardTypeEnum.Death).ToArray();
            // In the battle scene the ship dies, kills an enemy of level 1, captures and wins.
            // Reloading the hangar then opens the results window with a Victory header.
            SceneManager.LoadScene("Antilles");
            Run("frames 5");
            Raise(new SignalDieParams { shipId = ship });
            Raise(new SignalKillParams { isEnemy = true, targetLvl = 1, shipId = ship });
            Raise(new SignalCaptureParams { shipId = ship });
            Raise(new SignalWinParams());
            ReloadHangar();

            Assert.True(Shown("Canvas/Windows/Results"));
            Assert.Equal("Victory", Text("Canvas/Windows/Results/Header"));
            int shown = int.Parse(Text("Canvas/Windows/Results/NormalReward/Soft/Text"));
            Assert.True(shown > 0);
            // The VIP offer's shop and back draw the results again, with the ship's two ribbons.
            Run("tap Canvas/Windows/Results/PremiumReward/GetVIP");
            Run("tap Canvas/Windows/Shop/BackButton");
            Assert.True(Shown("Canvas/Windows/Results"));
            Assert.Equal(2, Find("Canvas/Windows/Results/Ships").GetComponentsInChildren<RibbonDecal>().Length);
            // The expected FreeExp is the current balance plus the amount the results show,
            // because claiming pays both at once.
            int soft = Soft, freeExp = FreeExp + int.Parse(Text("Canvas/Windows/Results/FreeExp/Text"));
            Run("tap Canvas/Windows/Results/NormalReward/Claim");
            Assert.Equal(soft + shown, Soft);
            Assert.Equal(freeExp, FreeExp);
            // A second claim on the same results pays nothing.
            Run("tap Canvas/Windows/Results/NormalReward/Claim");
            Assert.Equal(soft + shown, Soft);
        }

        [Fact]
        public void ARankLevelUpGrantsTheRankReward()
        {
            ToHangar();
            // Rank index 2 is the third rank, so the window shows "3". The reward checked is the
            // first entry of GetRankInfo(-1)'s levelupReward.
            ReachRank(2);
            int soft = Soft, hard = Hard;
            Run("call PlayerLevelUp.OpenPlayerLevelUpWindow");
            var reward = CurrencyManager.Instance.GetRankInfo(-1).levelupReward[0];
            Assert.Equal("3", Text("Canvas/Windows/WindowPlayerLevelUp/Level"));
            Assert.Equal(reward.cost.ToString(), Text("Canvas/Windows/WindowPlayerLevelUp/Reward"));
            // The balance compared is chosen by the reward's type. Any type other than Soft is
            // checked against Hard.
            Assert.Equal((reward.type == CurrencyType.Soft ? soft : hard) + (int)reward.cost, reward.type == CurrencyType.Soft ? Soft : Hard);
        }

        [Fact]
        public void AReachedLeagueIsRewardedOnce()
        {
            ToHangar();
            // An Elo of 1650 with a saved season id one below the current one makes the reloaded
            // hangar settle the previous season. It then stores the current id.
            PlayerInfo.Instance.Elo_v2 = 1650;
            ObscuredPrefs.SetInt("season.id", SeasonsManager.Instance.GetCurrentSeasonId() - 1);
            ReloadHangar();
            ToMainWindow();
            Assert.Equal(SeasonsManager.Instance.GetCurrentSeasonId(), ObscuredPrefs.GetInt("season.id", 0));
            Run("call HangarTutorialViewer.ShowTutorial");
            int soft = Soft;
            // The 150 frames let the tutorial viewer give way to the reward window. The 5000 soft
            // is already paid while the window is shown, before Claim is tapped.
            Run("frames 150");
            Assert.True(Shown("Canvas/Windows/EndSeasonRewardWindow"));
            Assert.Equal("SILVER LEAGUE", Text("Canvas/Windows/EndSeasonRewardWindow/LeagueName"));
            Assert.Equal(soft + 5000, Soft);
            Run("tap Canvas/Windows/EndSeasonRewardWindow/Claim");

            // On the second reload the saved id already matches the current season, so no window
            // opens and the balance stays where it was.
            ReloadHangar();
            ToMainWindow();
            Run("call HangarTutorialViewer.ShowTutorial");
            Run("frames 150");
            Assert.False(Shown("Canvas/Windows/EndSeasonRewardWindow"));
            Assert.Equal(soft + 5000, Soft);
        }

        [Fact]
        public void ASeasonEndPaysTheSeasonalLeagueAndCapsTheRating()
        {
            ToHangar();
            // An Elo of 2400 with a best common league of 3, at a season change, pays 60 hard. It
            // also brings the rating down to 2000.
            PlayerInfo.Instance.Elo_v2 = 2400;
            LeaguesManager.BestReachedCommonLeague = 3;
            ObscuredPrefs.SetInt("season.id", SeasonsManager.Instance.GetCurrentSeasonId() - 1);
            ReloadHangar();
            Run("call HangarTutorialViewer.ShowTutorial");
            MainMenuWindowsBase.Instance.GoMain();
            int hard = Hard;
            Run("frames 150");
            Assert.Equal("REWARD AT THE END OF THE SEASON", Text("Canvas/Windows/EndSeasonRewardWindow/Info"));
            Assert.Equal(hard + 60, Hard);
            Assert.Equal(2000, PlayerInfo.Instance.Elo_v2);
            Assert.Equal(SeasonsManager.Instance.GetCurrentSeasonId(), ObscuredPrefs.GetInt("season.id", 0));
        }

        [Fact]
        public void ALeagueAndASeasonRewardDueTogetherArePaidOnceWithoutAnError()
        {
            ToHangar();
            PlayerInfo.Instance.Elo_v2 = 1650;
            // An Elo of 1650 together with a best seasonal league of 4 makes a league reward and a
            // season reward due in the same start.
            LeaguesManager.BestReachedSeasonalLeague = 4;
            ObscuredPrefs.SetInt("season.id", SeasonsManager.Instance.GetCurrentSeasonId() - 1);
            int exceptions = 0;
            // The handler counts exception log entries while the windows run. It is removed before
            // the asserts so later logging is not counted.
            Application.LogCallback log = (text, stack, type) => exceptions += type == LogType.Exception ? 1 : 0;
            Application.logMessageReceived += log;
            ReloadHangar();
            Run("call HangarTutorialViewer.ShowTutorial");
            MainMenuWindowsBase.Instance.GoMain();
            int hard = Hard;
            // Over 300 single frames, every reward window that appears is claimed. Hard must rise
            // by exactly 10 plus 60, so a window paid twice would show up here.
            for (int i = 0; i < 300; i++)
            {
                Run("frames 1");
                if (Shown("Canvas/Windows/EndSeasonRewardWindow")) Run("tap Canvas/Windows/EndSeasonRewardWindow/Claim");
            }
            Application.logMessageReceived -= log;
            Assert.Equal(hard + 10 + 60, Hard);
            Assert.Equal(0, exceptions);
        }

        [Fact]
        public void TheLeaderboardDrawsTheServersRowsAndThePlayersPlace()
        {
            ToHangar();
            ReachRank(3);
            int season = SeasonsManager.Instance.GetCurrentSeasonId();
            // The 25 server rows have Elo values from 2990 down to 2750. The player's row at 1200
            // comes last, so the player's place is 26.
            LeaderboardServer.Rows = Enumerable.Range(1, 25)
                .Select(i => new LeaderboardRow { id = "p" + i, nickname = "Captain" + i, rank = 2, elo = 3000 - i * 10, season = season })
                .Append(new LeaderboardRow { id = WebDatabase.PlayerGUID, nickname = "Me", rank = 3, elo = 1200, season = season }).ToList();
            Run("tap Canvas/Windows/Main/LeaderboardButton");
            Run("frames 2");
            var rows = Play.Commands.Find("Canvas/Windows/Leaderboard/Rows").transform;
            // Only 20 rows are drawn, the first being Captain1 with the highest Elo. The player's
            // own place is still reported as 26.
            Assert.Equal(20, rows.childCount);
            Assert.Equal("Captain1", rows.GetChild(0).Find("Nickname").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("YOUR PLACE THIS SEASON: 26", Text("Canvas/Windows/Leaderboard/MyPlace"));
        }

        [Fact]
        public void TheLeaderboardIsRestrictedBelowTheFourthRankAndShowsAnErrorWithoutServer()
        {
            ToHangar();
            // Below rank index 3 the window shows its restriction. After ReachRank(3) and a
            // reload, the restriction goes but the error panel shows, because the server holds no
            // rows after the constructor's reset.
            Run("tap Canvas/Windows/Main/LeaderboardButton");
            Assert.True(Shown("Canvas/Windows/Leaderboard/Restriction"));
            ReachRank(3);
            ReloadHangar();
            ToMainWindow();
            Run("tap Canvas/Windows/Main/LeaderboardButton");
            Assert.False(Shown("Canvas/Windows/Leaderboard/Restriction"));
            Assert.True(Shown("Canvas/Windows/Leaderboard/Error"));
        }

        [Fact]
        public void AFirstRunOpensTheWelcomeAndEntersTheTutorialBattle()
        {
            // Starting at tutorialStarted sets the benchmarkInit key. Within 100 frames the player
            // is in a room whose "C0" property is "Tutorial", and the stage has moved to
            // tutorialBattleFinished. The stages are compared as ints.
            ToHangar(PlayerInfo.TutorialStage.tutorialStarted);
            Assert.True(PlayerPrefs.HasKey("benchmarkInit"));
            Run("frames 100");
            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal("Tutorial", PhotonNetwork.room.CustomProperties["C0"]);
            Assert.Equal((int)PlayerInfo.TutorialStage.tutorialBattleFinished, (int)PlayerInfo.Instance.CurrentTutorialStage);
        }

        [Fact]
        public void SkippingTheTutorialBattleShowsTheFirstShipAndTheHangarTutorialStarts()
        {
            ToHangar();
            // Skipping the tutorial battle opens the first ship in photo mode and leaves the stage
            // at waitingHangarTutorial.
            Run("call WelcomeScreenViewer.SkipTutorial");
            Run("frames 5");
            Assert.True(Shown("Canvas/Windows/PhotoMode/FirstShip"));
            Assert.Equal(PlayerInfo.TutorialStage.waitingHangarTutorial, PlayerInfo.Instance.CurrentTutorialStage);

            // One recorded battle lets the hangar tutorial move to NeedUpgrade, with its briefing
            // and arrow shown. That stage survives a reload.
            Run("call PlayerInfo.AddPlayerStat TotalBattles 1 true");
            Run("call HangarTutorialViewer.ShowTutorial");
            Run("frames 150");
            Assert.Equal(PlayerInfo.TutorialStage.NeedUpgrade, PlayerInfo.Instance.CurrentTutorialStage);
            Assert.Equal("Your ship has gained experience. Open the ship profile.", Text("Canvas/Rewards/HangarTutorial/Briefing/Text"));
            Assert.True(Shown("Canvas/Rewards/TutorialArrow"));
            ReloadHangar();
            Assert.Equal(PlayerInfo.TutorialStage.NeedUpgrade, PlayerInfo.Instance.CurrentTutorialStage);
        }

        static UnityEngine.UI.Button Button(string path) => Find(path).GetComponent<UnityEngine.UI.Button>();

        [Fact]
        public void TheProfileStepTopsTheShipUpBeforeItsProfileDraws()
        {
            // At the profile step, opening the ship profile shows the ship's experience full at
            // 100 / 100. The Buy button is interactable, so the upgrade can be bought right away.
            ToHangar(PlayerInfo.TutorialStage.waitingHangarTutorial);
            Run("call PlayerInfo.AddPlayerStat TotalBattles 1 true");
            Run("call HangarTutorialViewer.ShowTutorial");
            Run("tap Canvas/Windows/Main/ShipProfileButton");
            Assert.Equal("100 / 100", Text("Canvas/Windows/ShipProfile/Upgrades/Actions/ExpCost"));
            Assert.True(Button("Canvas/Windows/ShipProfile/Upgrades/Actions/Buy").interactable);
        }

        [Fact]
        public void TheArtilleryStepHoldsItsWindowUntilAnUpgradeIsConfirmed()
        {
            // At UpgradeComplite with two battles, the artillery window opens without a
            // BackButton. Declining the upgrade keeps the stage at WaitingToWeaponUpgrad with
            // Close disabled, and only confirming unlocks Close.
            ToHangar(PlayerInfo.TutorialStage.UpgradeComplite);
            Run("call PlayerInfo.AddPlayerStat TotalBattles 2 true");
            Run("call HangarTutorialViewer.ShowTutorial");
            Run("tap Canvas/Windows/Main/ArtilleryButton");
            Assert.Null(Find("Canvas/Windows/Artillery").transform.Find("BackButton"));
            Run("tap Canvas/Windows/Artillery/UpgradePanel/UpgradeButton");
            Run("tap Canvas/MessageBox/Window/Buttons/NoButton");
            Assert.Equal(PlayerInfo.TutorialStage.WaitingToWeaponUpgrad, PlayerInfo.Instance.CurrentTutorialStage);
            Assert.False(Button("Canvas/Windows/Artillery/Close").interactable);

            Run("tap Canvas/Windows/Artillery/UpgradePanel/UpgradeButton");
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            Assert.Equal(PlayerInfo.TutorialStage.WeaponUpgraded, PlayerInfo.Instance.CurrentTutorialStage);
            Assert.True(Button("Canvas/Windows/Artillery/Close").interactable);
        }

        [Fact]
        public void ANewShipAtALevelUpLeadsToTheLockedFleet()
        {
            ToHangar(PlayerInfo.TutorialStage.WeaponUpgraded);
            // At WeaponUpgraded, the fleet button and the second ship slot stay locked.
            Assert.False(Button("Canvas/Windows/Main/FleetButton").interactable);
            Assert.False(Button("Canvas/Windows/Main/ShipSlots/Slot2").interactable);
            var ship = InventoryManager.Instance.GetCurrentShip();
            // Three of the base upgrade, with firstOpen set, make the level-up window show a new
            // ship. That moves the stage to OpenNewShip.
            InventoryManager.Instance.AddUpgradeToShip(ship, ship.baseUpgrade, 3);
            ShipLevelUp.Instance.firstOpen = true;
            Run("call MainMenuWindowsExample.OpenWindow WindowLevelUp");
            Assert.Equal(PlayerInfo.TutorialStage.OpenNewShip, PlayerInfo.Instance.CurrentTutorialStage);

            // ToFleet opens the fleet, moves the stage to WaitingForBuyNewShip and unlocks both
            // the fleet button and the second slot.
            Run("tap Canvas/Windows/WindowLevelUp/NewShip/ToFleet");
            Assert.Equal(PlayerInfo.TutorialStage.WaitingForBuyNewShip, PlayerInfo.Instance.CurrentTutorialStage);
            Assert.True(Shown("Canvas/Windows/Fleet"));
            Assert.True(Button("Canvas/Windows/Main/FleetButton").interactable);
            Assert.True(Button("Canvas/Windows/Main/ShipSlots/Slot2").interactable);
        }

        [Fact]
        public void TheFleetStepGoesOnFromTheFleetButtonThroughABoughtShipToTheTutorialsEnd()
        {
            const string Tutorial = "Canvas/Rewards/HangarTutorial/";
            // Resuming at WaitingClickToCamo with four battles sends the tutorial back to
            // OpenNewShip, with a briefing that has no Next button.
            ToHangar(PlayerInfo.TutorialStage.WaitingClickToCamo);
            Run("call PlayerInfo.AddPlayerStat TotalBattles 4 true");
            Run("call HangarTutorialViewer.ShowTutorial");
            Assert.Null(Find(Tutorial + "Briefing").transform.Find("Next"));
            Assert.Equal(PlayerInfo.TutorialStage.OpenNewShip, PlayerInfo.Instance.CurrentTutorialStage);

            // The fleet button moves the stage on. Buying ship_cl1 for soft currency and leaving
            // the fleet leads to goToMenuAfterFleet, and two Next taps on the slots mask end the
            // tutorial at fin.
            Run("tap Canvas/Windows/Main/FleetButton");
            Assert.Equal(PlayerInfo.TutorialStage.WaitingForBuyNewShip, PlayerInfo.Instance.CurrentTutorialStage);
            Run("tap " + Tutorial + "MaskForNext/Next");
            Run("tap Canvas/Windows/Fleet/Tabs/All");
            Run("tap Canvas/Windows/Fleet/Content/ship_cl1");
            Run("tap Canvas/Windows/Fleet/BuyButtons/SoftPrice");
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            Run("tap Canvas/Windows/PhotoMode/Buttons/Close");
            Run("tap Canvas/Windows/Main/FleetButton");
            Run("tap Canvas/Windows/Fleet/BackButton");
            Assert.Equal(PlayerInfo.TutorialStage.goToMenuAfterFleet, PlayerInfo.Instance.CurrentTutorialStage);
            for (int i = 0; i < 2; i++) Run("tap " + Tutorial + "MaskForSlots/Next");
            Assert.Equal(PlayerInfo.TutorialStage.fin, PlayerInfo.Instance.CurrentTutorialStage);
        }
    }
}
