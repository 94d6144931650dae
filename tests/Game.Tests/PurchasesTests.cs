// Real-money purchases (currency packs, VIP days, ship packs) and the rewarded-ad branches, through the
// hangar the start builds. The billing stand-in answers every purchase unpaid; a test pays with its own call.
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PurchasesTests : GameTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this constructor resets StandInStore's
        /// records before every test.
        /// </summary>
        public PurchasesTests() => StandInStore.ResetStandIn();

        /// <summary>
        /// Soft and Hard currency values cut to ints, read again on each access.
        /// </summary>
        static int Soft => (int)CurrencyManager.Instance.GetCurrency(CurrencyType.Soft).value;
        static int Hard => (int)CurrencyManager.Instance.GetCurrency(CurrencyType.Hard).value;
        static bool Owns(string id) => InventoryManager.Instance.HasItem(Resources.Load<GameObject>("Shop/Items/" + id).GetComponent<InventoryItem>());

        const string Shop = "Canvas/Windows/Shop";

        [Fact]
        public void HardPackIsAskedUnpaidAndGrantedOnlyWhenPaid()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/ShopButton");
            Run("frames 2");
            Assert.Equal("500", Text(Shop + "/Hard/Pack2/Amount"));
            Assert.Equal("+25%", Text(Shop + "/Hard/Pack2/Bonus/Text"));
            Assert.Equal("$0.99", Text(Shop + "/Hard/Pack2/BuyButton/Price"));
            // Hard is read once the shop is open, as the value to compare against after each step.
            int hard = Hard;

            Run("tap " + Shop + "/Hard/Pack2/BuyButton");
            Run("frames 50");
            // The tap only asks the store for hard_pack_2; while it is unpaid, no currency,
            // effect, message box or paid-user flag appears.
            Assert.Equal(new[] { "hard_pack_2" }, StandInStore.Asked);
            Assert.Equal(hard, Hard);
            Assert.False(Shown("Canvas/PurchaseEffect"));
            Assert.False(Shown("Canvas/MessageBox/Window"));
            Assert.False(PlayerInfo.Instance.IsPaidUser);

            // CompletePurchase pays the waiting request; one frame later the pack's 500 is added,
            // the reward box shows, the player counts as paid and nothing is left pending.
            StandInStore.CompletePurchase("hard_pack_2");
            Run("frames 1");
            Assert.Equal(hard + 500, Hard);
            Assert.True(Shown("Canvas/MessageBox/Window/Reward"));
            Assert.True(PlayerInfo.Instance.IsPaidUser);
            Assert.Empty(StandInStore.Pending);
        }

        [Fact]
        public void VipDaysAreGrantedOnlyWhenPaid()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/VipButton");
            Run("frames 2");
            Assert.Equal("$0.99", Text(Shop + "/Premium/Vip2/BuyButton/Price"));
            // The rich-text colour tag is part of the expected text.
            Assert.Equal("With VIP every battle gives <color=#17ffcbff>150%</color> of the reward.", Text(Shop + "/Premium/Hint"));
            Run("tap " + Shop + "/Premium/Vip2/BuyButton");
            Run("frames 10");
            // While unpaid, premium stays off and the status stays hidden.
            Assert.False(CurrencyManager.Instance.PremiumIsActive);
            Assert.False(Shown(Shop + "/Premium/Status"));

            StandInStore.CompletePurchase("vip_7");
            Run("frames 2");
            Assert.True(CurrencyManager.Instance.PremiumIsActive);
            // vip_7 grants 7 days, minus the frames run since the payment, hence the range from
            // 6.99 to 7.0.
            Assert.InRange(CurrencyManager.Instance.PremiumLeft.TotalDays, 6.99, 7.0);
            Assert.True(Shown(Shop + "/Premium/Status"));
        }

        [Fact]
        public void ShipPackFromTheOffersIsBoughtInTheFleetAndConfirmed()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/ShopButton");
            Run("tap " + Shop + "/Tabs/OffersTab");
            const string tile = Shop + "/Offers/Content/PackTile(Clone)";
            Assert.Equal("$0.99", Text(tile + "/Price"));
            // The tile shows the price, a crossed price in another format and a 50% discount.
            Assert.Equal("1.49 USD", Text(tile + "/CrossedPrice"));
            Assert.Equal("50%", Text(tile + "/Discount"));

            Run("tap " + tile);
            Run("frames 2");
            // Tapping the tile opens the Fleet window with a real-money buy button.
            Assert.True(Shown("Canvas/Windows/Fleet/BuyButtons/IapPrice"));
            int soft = Soft, hard = Hard;
            Run("tap Canvas/Windows/Fleet/BuyButtons/IapPrice");
            Run("frames 10");
            // As with the currency pack, the request alone grants neither the ship nor any
            // currency.
            Assert.Equal(new[] { "pack_cruiser" }, StandInStore.Asked);
            Assert.False(Owns("ship_cl1"));
            Assert.Equal(soft, Soft);

            StandInStore.CompletePurchase("pack_cruiser");
            Run("frames 2");
            Assert.True(Owns("ship_cl1"));
            // Once paid, the pack grants ship_cl1, 5000 soft, 100 hard and about 3 days of
            // premium.
            Assert.Equal(soft + 5000, Soft);
            Assert.Equal(hard + 100, Hard);
            Assert.InRange(CurrencyManager.Instance.PremiumLeft.TotalDays, 2.99, 3.0);
            Assert.Empty(StandInStore.Pending);
        }

        [Fact]
        public void RewardedAdOffersTakeTheirNoAdBranch()
        {
            ToHangar();
            // The ship in the first slot is used as the shipId of the kill and capture signals
            // below.
            string ship = ShipSlotManager.Instance.Slots[0].Item.id;
            SceneManager.LoadScene("Antilles");
            Run("frames 5");
            // A kill, a capture and a win are raised in the battle scene; loading the hangar
            // afterwards opens Results.
            foreach (SignalParams signal in new SignalParams[] { new SignalKillParams { isEnemy = true, targetLvl = 1, shipId = ship }, new SignalCaptureParams { shipId = ship }, new SignalWinParams() })
                GameEventManager.Instance.RaiseEvent(signal.GetSignalLoc(), signal);
            SceneManager.LoadScene("Hangar");
            Run("frames 5");
            Assert.True(Shown("Canvas/Windows/Results"));
            Assert.True(Shown("Canvas/Windows/Results/PremiumReward"));
            // The premium reward shows and the ad reward does not, and ShowADS leaves it that way,
            // so the no-ad branch is taken.
            Assert.False(Shown("Canvas/Windows/Results/AdsReward"));
            Run("call ResultsViewer.ShowADS");
            Assert.True(Shown("Canvas/Windows/Results/PremiumReward"));
            Assert.False(Shown("Canvas/Windows/Results/AdsReward"));

            Run("tap Canvas/Windows/Results/NormalReward/Claim");
            Run("tap Canvas/Windows/Main/DailyButton");
            Assert.True(Shown("Canvas/Windows/DailyReward"));
            // The daily reward can be claimed without an ad, and its ads button stays hidden.
            Assert.True(Play.Commands.Find("Canvas/Windows/DailyReward/ClaimButton").GetComponent<Button>().interactable);
            Assert.False(Shown("Canvas/Windows/DailyReward/AdsButton"));
        }
    }
}
