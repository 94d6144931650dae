// Currencies, ranks, premium, the profile and rename, chests, the experience exchange and the daily reward,
// through the hangar the start builds.
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CurrencyTests : GameTest
    {
        /// <summary>
        /// Used after a change to check that it lasts through a load of the Hangar scene; the 5
        /// frames let the scene start before any check.
        /// </summary>
        static void ReloadHangar()
        {
            SceneManager.LoadScene("Hangar");
            Run("frames 5");
        }


        static bool Interactable(string path) => Find(path).GetComponent<Button>().interactable;
        /// <summary>
        /// Balance reads a currency's value as an int, for exact comparisons.
        /// </summary>
        static int Balance(CurrencyType type) => (int)CurrencyManager.Instance.GetCurrency(type).value;

        const string Box = "Canvas/MessageBox/Window";

        /// <summary>
        /// Writes the name straight into the InputField text and confirms; the profile window must
        /// already be open for the rename button to be found.
        /// </summary>
        static void Rename(string name)
        {
            Run("tap Canvas/Windows/Profile/RenameButton");
            Find(Box + "/InputField/Input").GetComponent<InputField>().text = name;
            Run("tap " + Box + "/Buttons/OkButton");
        }

        [Fact]
        public void ProfileShowsRankExperienceNextRankAndPremium()
        {
            ToHangar();
            Run("call CurrencyManager.AddCurrencyValue Expirience 450 true");
            Run("tap Canvas/Windows/Main/ProfileButton");
            Assert.Equal("Seaman", Text("Canvas/Windows/Profile/RankName"));
            // With 450 experience the profile expects Seaman at 150/700, so Seaman begins at 450 -
            // 150 = 300; 150 / 700 = 21.4%, which fits the 21% in the top panel.
            Assert.Equal("150/700", Text("Canvas/Windows/Profile/ExpText"));
            Assert.Equal("Able seaman", Text("Canvas/Windows/Profile/NextRank/Name"));
            Assert.Equal("1500", Text("Canvas/Windows/Profile/NextRank/Reward/Amount"));
            Assert.Equal("21%", Text("Canvas/TopPanel/ExpPercent"));
            Run("frames 50");
            // 2000 is the starting soft balance, the same value
            // NothingIsSavedWhilePresentsAreHidden expects after its reload.
            Assert.Equal("2000", Text("Canvas/TopPanel/Soft"));

            Run("tap Canvas/Windows/Profile/BackButton");
            // Without premium the button reads GET; three days of premium show as 2d 23h and some
            // minutes, since a little time has passed.
            Assert.Equal("GET", Text("Canvas/Windows/Main/Premium/TimeLeft"));
            Run("call CurrencyManager.ActivatePremium 3");
            Assert.StartsWith("2d 23", Text("Canvas/Windows/Main/Premium/TimeLeft"));
        }

        [Fact]
        public void RankClampsAtTheLastRankAndHidesTheProgress()
        {
            ToHangar();
            var manager = CurrencyManager.Instance;
            // Experience 5000 past the last rank's threshold must stop at the last rank, and
            // asking for the rank after it returns that same last rank object.
            Run("call CurrencyManager.AddCurrencyValue Expirience " + (manager.ranks.Last().needExpirience + 5000) + " true");
            Assert.True(manager.isMaxLevel);
            Assert.Equal(manager.ranks.Length - 1, manager.CurrentLevel);
            Assert.Same(manager.ranks.Last(), manager.GetRankInfo(manager.CurrentLevel + 1));
            Run("tap Canvas/Windows/Main/ProfileButton");
            Assert.Equal("Admiral", Text("Canvas/Windows/Profile/RankName"));
            Assert.False(Shown("Canvas/Windows/Profile/ExpText"));
            Assert.False(Shown("Canvas/TopPanel/ExpPercent"));
        }

        [Fact]
        public void TheFirstRenameIsFreeTheNextIsPaidAndRefusedWithoutMoney()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/ProfileButton");
            Rename("Nemo");
            Assert.Equal("Nemo", Text("Canvas/Windows/Profile/Nickname"));
            // The first rename costs nothing: hard stays at the starting 50.
            Assert.Equal(50, Balance(CurrencyType.Hard));

            // The price (100 hard) shows now, and with 50 the rename is refused.
            Run("tap Canvas/Windows/Profile/RenameButton");
            Assert.Equal("100", Text(Box + "/Message/Cost/Text"));
            Assert.False(Interactable(Box + "/Buttons/OkButton"));
            Run("tap " + Box + "/Buttons/NoButton");

            // With the price at hand, from the profile opened again.
            Run("call CurrencyManager.AddCurrencyValue Hard 60 true");
            Run("tap Canvas/Windows/Profile/BackButton");
            Run("tap Canvas/Windows/Main/ProfileButton");
            Rename("Ahab");
            Assert.Equal("Ahab", Text("Canvas/Windows/Profile/Nickname"));
            Assert.Equal(10, Balance(CurrencyType.Hard));
            ReloadHangar();
            Assert.Equal(10, Balance(CurrencyType.Hard));
            Assert.Equal("Ahab", PlayerInfo.Instance.PlayerName);
        }

        [Fact]
        public void ANameWithABadWordIsRejected()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/ProfileButton");
            var before = PlayerInfo.Instance.PlayerName;
            Rename("BigShit");
            // The forbidden word sits inside a longer name here, and the rename is still refused,
            // leaving PlayerName unchanged.
            Assert.Equal(before, PlayerInfo.Instance.PlayerName);
            Assert.Equal("The name contains forbidden words.", Text(Box + "/Message/Text"));
        }

        [Fact]
        public void ChestsOpenFreeForSoftAndForHardAndShowTheirLoot()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/ChestsButton");
            Run("frames 60");
            Assert.Equal("Claim", Text("Canvas/Windows/Chests/Simple/FreeButton/Text"));

            Run("tap Canvas/Windows/Chests/Simple/FreeButton");
            Run("frames 100");
            Assert.True(Shown("Canvas/ChestOpen/Window"));
            Assert.Equal(2, Find("Canvas/ChestOpen/Window/Loot").transform.childCount);
            // Claiming stores FreeChestTime in ObscuredPrefs and turns the button into a countdown
            // of just under four hours.
            Assert.True(ObscuredPrefs.HasKey("FreeChestTime"));
            Assert.False(Interactable("Canvas/Windows/Chests/Simple/FreeButton"));
            Assert.StartsWith("03:59", Text("Canvas/Windows/Chests/Simple/FreeButton/Text"));
            Run("tap Canvas/ChestOpen/Window/CloseButton");

            // Soft: 1000 after a confirmation; the loot adds 300 to 1200 soft or 5 hard, and a resource.
            int soft = Balance(CurrencyType.Soft), resources = Balance(CurrencyType.Paint) + Balance(CurrencyType.Flag) + Balance(CurrencyType.Horn);
            Run("tap Canvas/Windows/Chests/Simple/BuyButton");
            Run("tap " + Box + "/Buttons/OkButton");
            // Paying 1000 and getting 300 to 1200 back gives soft - 700 to soft + 200; a loot of 5
            // hard instead leaves soft - 1000, the lower bound.
            Assert.InRange(Balance(CurrencyType.Soft), soft - 1000, soft + 200);
            // The resource loot adds 10 to Paint, Flag and Horn taken together, whichever of them
            // it lands in.
            Assert.Equal(resources + 10, Balance(CurrencyType.Paint) + Balance(CurrencyType.Flag) + Balance(CurrencyType.Horn));

            // Hard: the epic chest takes all 50; then the legendary one (150) is refused and the shop opens.
            Run("tap Canvas/Windows/Chests/Epic/BuyButton");
            Run("tap " + Box + "/Buttons/OkButton");
            // The epic chest takes all 50 hard and its loot may bring some back, so 0 to 20 is
            // accepted; the rest is then spent so that the legendary purchase fails.
            Assert.InRange(Balance(CurrencyType.Hard), 0, 20);
            Run("call CurrencyManager.SpendCurrencyValue Hard " + Balance(CurrencyType.Hard) + " true");
            Run("tap Canvas/Windows/Chests/Legendary/BuyButton");
            // Without the 150 the legendary purchase opens the shop instead, and the balance stays
            // at 0 through a reload.
            Assert.True(Shown("Canvas/Windows/Shop"));
            Assert.Equal(0, Balance(CurrencyType.Hard));
            ReloadHangar();
            Assert.Equal(0, Balance(CurrencyType.Hard));
        }

        [Fact]
        public void TheDropTableListsShipsFirstWithChancesOfTheirGroup()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/ChestsButton");
            Run("tap Canvas/Windows/Chests/Legendary/InfoButton");
            Assert.Equal("Gives one item from each of <color=#9DFFFEFF>3</color> groups", Text("Canvas/Windows/Chests/DropInfo/Text"));
            var rows = Find("Canvas/Windows/Chests/DropInfo/Scroll/Rows").transform;
            Assert.Equal(6, rows.childCount);
            // Row 0 is a ship, since ships are listed first; the table has 6 rows across the
            // chest's groups.
            Assert.Equal("Cruiser Emden", rows.GetChild(0).Find("NameText").GetComponent<Text>().text);
            // Weights 10 of a total 300 over the three groups.
            Assert.Equal("3.3%", rows.GetChild(0).Find("Chance").GetComponent<Text>().text);
        }

        [Fact]
        public void ALegendaryShipDropAddsTheShipWithItsFitOut()
        {
            ToHangar();
            var ship = Resources.Load<GameObject>("Shop/Items/ship_cl1").GetComponent<ShipInventoryItem>();
            // GiveReward(1) is called directly on the cruiser entry of the Legendary loot prefab,
            // with no chest opened; after a reload the ship must be owned with a weapon in use.
            Resources.Load<GameObject>("Currency/Loot/Legendary").transform.Find("ShipCruiser").GetComponent<WeightedLootShip>().GiveReward(1);
            ReloadHangar();
            var owned = InventoryManager.Instance.GetPlayerInfoItem(ship);
            Assert.NotNull(owned);
            Assert.Contains(owned.containsItems, i => i.isUsed && i.item is Weapon);
        }

        [Fact]
        public void ShipExperienceTurnsIntoFreeExperienceForHard()
        {
            ToHangar();
            var inventory = InventoryManager.Instance;
            var ship = inventory.GetCurrentShip();
            Run("call HangarTutorialViewer.Unlock");
            Run("tap Canvas/Windows/Main/ShipProfileButton");
            Run("tap Canvas/Windows/ShipProfile/ExpExchangeButton");
            // Before the upgrades, the exchange window shows NeedMaxLevel and offers no exchange.
            Assert.True(Shown("Canvas/ExpExchange/Window/NeedMaxLevel"));
            Run("tap Canvas/ExpExchange/Window/CloseButton");

            // The first four upgrades that are not LevelUpgradeItem are raised to
            // subsystemMaxLevel, which the exchange requires; the ship is then given 1000
            // experience.
            foreach (var upgrade in ShopManager.Instance.upgrades.Select(u => u.item).OfType<UpgradeItem>().Where(u => !(u is LevelUpgradeItem)).Take(4))
                inventory.AddUpgradeToShip(ship, upgrade, ship.subsystemMaxLevel);
            inventory.GetPlayerInfoItem(ship).exp = 1000;
            Run("tap Canvas/Windows/ShipProfile/ExpExchangeButton");
            Assert.False(Shown("Canvas/ExpExchange/Window/NeedMaxLevel"));
            Run("slide Canvas/ExpExchange/Window/Amount 0.5");
            // The slider at 0.5 converts half of 1000, i.e. 500 experience, for 20 hard: 50 - 20
            // leaves 30, and the 500 moves to FreeExp.
            Assert.Equal("20", Text("Canvas/ExpExchange/Window/Hard"));
            Run("tap Canvas/ExpExchange/Window/ExchangeButton");
            Run("tap " + Box + "/Buttons/OkButton");
            Assert.Equal(500, inventory.GetPlayerInfoItem(ship).exp);
            Assert.Equal(500, Balance(CurrencyType.FreeExp));
            Assert.Equal(30, Balance(CurrencyType.Hard));
        }

        [Fact]
        public void TheDailyRewardOpensIsClaimedOnceAndWaitsForTheNextDay()
        {
            // The hangar connects by itself, and the server clock brings the reward's window.
            StartGame();
            // StartGame is used instead of ToHangar, and the window is expected to open on its own
            // within these 300 frames.
            Run("frames 300");
            Assert.True(Shown("Canvas/Windows/DailyReward"));
            Assert.Equal("Reward is ready!", Text("Canvas/Windows/DailyReward/TimeLeft"));
            Assert.Equal("500", Text("Canvas/Windows/DailyReward/Days/Day1/Currency/Soft/Amount"));
            Assert.Equal("1 days", Text("Canvas/Windows/DailyReward/Days/Day7/Premium/Days"));

            Run("tap Canvas/Windows/DailyReward/ClaimButton");
            // Day 1 gives 500 soft: 2000 + 500 = 2500.
            Assert.Equal(2500, Balance(CurrencyType.Soft));
            Assert.True(Shown(Box + "/Reward"));
            Assert.False(Shown("Canvas/Windows/DailyReward"));

            ReloadHangar();
            Run("frames 10");
            Assert.False(Shown("Canvas/Windows/DailyReward"));
            // After the reload the window stays shut: day 1 is counted, the reward is used, Claim
            // is off, the next reward is about 23 hours away and the balance is unchanged.
            Assert.Equal(1, DailyManager.Instance.CurrentDay);
            Assert.False(DailyManager.Instance.DailyRewardAvailable);
            Run("tap Canvas/Windows/Main/DailyButton");
            Assert.False(Interactable("Canvas/Windows/DailyReward/ClaimButton"));
            Assert.StartsWith("Next reward in 23", Text("Canvas/Windows/DailyReward/TimeLeft"));
            Assert.Equal(2500, Balance(CurrencyType.Soft));
        }

        [Fact]
        public void NothingIsSavedWhilePresentsAreHidden()
        {
            ToHangar();
            SantaClaus.HidePresents = true;
            // HidePresents is static and set back in finally, so a failing assert does not leave
            // it on for the tests that follow.
            try
            {
                Run("call CurrencyManager.AddCurrencyValue Soft 700 true");
                ReloadHangar();
                // The 700 added while presents are hidden is gone after the reload, and the
                // balance is back at the starting 2000.
                Assert.Equal(2000, Balance(CurrencyType.Soft));
            }
            finally { SantaClaus.HidePresents = false; }
        }
    }
}
