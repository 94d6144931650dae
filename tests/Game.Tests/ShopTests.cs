// The inventory, the fleet shop, the artillery and the customisation, through the hangar the start builds.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts a fresh hangar and drives it through the same commands a player's taps
    /// would trigger. It then reads the outcome both on screen and from the inventory and currency
    /// managers. Balances left after a purchase give the prices: the cruiser costs 1500 and leaves
    /// 500, so a new profile starts with 2000 coins, and 50 gold, as the refused purchase shows.
    /// </summary>
    public class ShopTests : GameTest
    {
        /// <summary>
        /// Window path prefixes end in a slash because Buy appends "Content/" and "BuyButtons/"
        /// directly to them.
        /// </summary>
        const string Fleet = "Canvas/Windows/Fleet/";
        const string Artillery = "Canvas/Windows/Artillery/";
        const string Customize = "Canvas/Windows/Customize/";
        const string Ok = "Canvas/MessageBox/Window/Buttons/OkButton";

        /// <summary>Quits and starts the game again on the same profile.</summary>
        static void Restart()
        {
            // Quitting and resetting the engine loop, network and localisation before building the
            // hangar again means the checks after a restart see only what the same profile carries
            // over.
            Application.Quit();
            EngineLoop.Reset();
            PhotonNetwork.ResetStandIn();
            I2.Loc.LocalizationManager.Reload();
            ToHangar();
        }

        /// <summary>Opens a window as its hangar button does (the hangar tutorial locks some buttons for new players).</summary>
        static void Open(string window) => Run("call MainMenuWindowsExample.OpenWindow " + window);

        static int Balance(CurrencyType type) => (int)CurrencyManager.Instance.GetCurrency(type).value;
        /// <summary>
        /// Returns null for an item the player does not own, as the refused purchase of ship_bb1
        /// relies on.
        /// </summary>
        static InventoryInfoItem Owned(string id) => InventoryManager.Instance.GetInventoryItem(id);
        /// <summary>
        /// Null when the ship owns no such item; throws if the ship itself is not owned, since
        /// Owned then returns null.
        /// </summary>
        static InventoryInfoItem Fitted(string ship, string id) => Owned(ship).containsItems.FirstOrDefault(i => i.ItemId == id);
        /// <summary>
        /// Raw saved inventory text, so the tests look for a quoted item id in it rather than
        /// parsing it.
        /// </summary>
        static string Saved => CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(InventoryManager.InventoryPrefsKey);

        /// <summary>
        /// The order matters: the price buttons belong to the tile selected first, and the purchase
        /// only goes through once the message box is confirmed.
        /// </summary>
        static void Buy(string window, string tile, string price)
        {
            Run("tap " + window + "Content/" + tile);
            Run("tap " + window + "BuyButtons/" + price);
            Run("tap " + Ok);
        }

        [Fact]
        public void TheStarterShipIsGrantedFittedAndSavedOnceAcrossRestarts()
        {
            ToHangar();
            // A new profile holds exactly the starter ship, with its fit-out nested inside it
            // rather than listed separately.
            Assert.Equal(new[] { "ship_dd1" }, InventoryManager.Instance.playerItems.Select(i => i.ItemId));
            Assert.Equal(SlotTypes.second, Fitted("ship_dd1", "torp_dd_1").Slot);
            Assert.True(Owned("ship_dd1").containsItems.All(i => i.isUsed));
            // Checking the saved text shows the fit-out was written out, not only held in memory.
            Assert.Contains("\"ability_repair\"", Saved);
            Assert.Equal("DESTROYER HASTY", Text("Canvas/Windows/Main/ShipSlots/Slot1/Name"));

            Restart();
            // Single after the restart proves the grant is not repeated on a second start.
            Assert.Single(InventoryManager.Instance.playerItems);
            Assert.Equal(4, Owned("ship_dd1").containsItems.Count);
            Assert.Equal("DESTROYER HASTY", Text("Canvas/Windows/Main/ShipSlots/SlotShip"));
        }

        [Fact]
        public void AShipBoughtForSoftJoinsTheFleetWithItsFitOutAndStaysAfterRestart()
        {
            ToHangar();
            Open("Fleet");
            Run("tap " + Fleet + "Tabs/All");
            Run("tap " + Fleet + "Content/ship_cl1");
            Assert.Equal("1500", Text(Fleet + "BuyButtons/SoftPrice/Amount"));

            // 2000 coins minus the 1500 price leaves the 500 checked below.
            Buy(Fleet, "ship_cl1", "SoftPrice");
            Assert.Equal(500, Balance(CurrencyType.Soft));
            Assert.True(Fitted("ship_cl1", "gun_cl_1").isUsed);
            // A purchase ends in photo mode on the new ship, which is why the next test reopens
            // the fleet window.
            Assert.Equal("CRUISER EMDEN", Text("Canvas/Windows/PhotoMode/ShipName"));
            Assert.Equal("CRUISER EMDEN", Text("Canvas/Windows/Main/ShipSlots/Slot2/Name"));

            Restart();
            Assert.Equal(500, Balance(CurrencyType.Soft));
            Assert.Equal(SlotTypes.first, Fitted("ship_cl1", "gun_cl_1").Slot);
            Assert.Equal("CRUISER EMDEN", Text("Canvas/Windows/Main/ShipSlots/Slot2/Name"));
        }

        [Theory]
        [InlineData(false, "ship_dd1,ship_bb1,")]
        [InlineData(true, "ship_dd1,ship_cl1,ship_bb1")]
        public void WithTheFreeSlotsFullABoughtShipTakesThePremiumSlotOnlyWithVip(bool vip, string fleet)
        {
            ToHangar();
            // Seven days of VIP, granted before any purchase, so the third slot is already open
            // when the ships arrive.
            if (vip) CurrencyManager.Instance.ActivatePremium(7);
            // 20000 extra coins cover both ships, so only the slot rule decides where ship_bb1
            // goes.
            Run("call CurrencyManager.AddCurrencyValue Soft 20000 true");
            Open("Fleet");
            Run("tap " + Fleet + "Tabs/All");
            Buy(Fleet, "ship_cl1", "SoftPrice");
            Open("Fleet");
            Buy(Fleet, "ship_bb1", "SoftPrice");

            Assert.NotNull(Owned("ship_bb1"));
            // string.Join turns an empty slot's null id into an empty entry: without VIP, ship_bb1
            // takes the second slot in place of ship_cl1 and the third stays empty, hence the
            // trailing comma.
            Assert.Equal(fleet, string.Join(",", ShipSlotManager.Instance.Slots.Select(s => s.Item?.id)));
            // The VIP slot's flag is dimmed only while the slot is locked.
            Assert.Equal(vip ? 255 : 186, ((Color32)Find("Canvas/Windows/Main/ShipSlots/Slot3/Nation").GetComponent<UnityEngine.UI.Image>().color).a);
        }

        [Fact]
        public void AnEmptyVipSlotShowsItsLockAgainWhenVipEnds()
        {
            ToHangar();
            CurrencyManager.Instance.ActivatePremium(7);
            // Tapping a slot redraws the slot row, so each check sees the lock as it is after the
            // premium change.
            Run("tap Canvas/Windows/Main/ShipSlots/Slot1");
            Assert.False(Shown("Canvas/Windows/Main/ShipSlots/Slot3/Nation"));
            CurrencyManager.Instance.StopPremium();
            Run("tap Canvas/Windows/Main/ShipSlots/Slot1");
            Assert.True(Shown("Canvas/Windows/Main/ShipSlots/Slot3/Nation"));
        }

        [Fact]
        public void AShipBeyondThePlayersMoneyIsRefusedAndTheGoldShopOpens()
        {
            ToHangar();
            Open("Fleet");
            Run("tap " + Fleet + "Tabs/All");
            Run("tap " + Fleet + "Content/ship_bb1");
            // The battleship's gold price is more than the 50 gold a new profile holds.
            Run("tap " + Fleet + "BuyButtons/HardPrice");

            Assert.True(Shown("Canvas/Windows/Shop/Hard"));
            // No confirmation box appears, and the unchanged balance below shows nothing was
            // charged.
            Assert.False(Shown("Canvas/MessageBox/Window"));
            Assert.Null(Owned("ship_bb1"));
            Assert.Equal(50, Balance(CurrencyType.Hard));
        }

        [Fact]
        public void ABoughtWeaponTakesItsSlotAndAnOwnedOneCanBeFittedBack()
        {
            ToHangar();
            Open("Artillery");
            Buy(Artillery, "gun_dd_2", "SoftPrice");

            // The gun costs 1000 of the starting 2000 coins.
            Assert.Equal(1000, Balance(CurrencyType.Soft));
            Assert.True(Fitted("ship_dd1", "gun_dd_2").isUsed);
            Assert.Equal(SlotTypes.first, Fitted("ship_dd1", "gun_dd_2").Slot);
            // The replaced gun stays owned but unfitted, and the camouflage in another slot is
            // untouched.
            Assert.False(Fitted("ship_dd1", "gun_dd_1").isUsed);
            Assert.True(Fitted("ship_dd1", "camo_standard").isUsed);
            Assert.False(Shown(Artillery + "BuyButtons"));

            // Tapping an owned tile fits it without a purchase, swapping the two guns back.
            Run("tap " + Artillery + "Content/gun_dd_1");
            Assert.True(Fitted("ship_dd1", "gun_dd_1").isUsed);
            Assert.False(Fitted("ship_dd1", "gun_dd_2").isUsed);
        }

        [Fact]
        public void AnAbilityIsBoughtOnTheThirdTab()
        {
            ToHangar();
            Open("Artillery");
            Run("tap " + Artillery + "Tabs/Slot3");
            Buy(Artillery, "ability_ap", "HardPrice");

            // The ability costs 20 of the 50 gold and displaces the starter repair ability from
            // the third slot.
            Assert.Equal(30, Balance(CurrencyType.Hard));
            Assert.Equal(SlotTypes.third, Fitted("ship_dd1", "ability_ap").Slot);
            Assert.False(Fitted("ship_dd1", "ability_repair").isUsed);
        }

        [Fact]
        public void AWeaponAboveTheShipsLevelIsLockedAndNotForSale()
        {
            ToHangar();
            Open("Artillery");
            Assert.True(Shown(Artillery + "Content/gun_dd_3/Locked"));
            Assert.False(Shown(Artillery + "Content/gun_dd_2/Locked"));

            // Selecting a locked tile offers no way to buy it.
            Run("tap " + Artillery + "Content/gun_dd_3");
            Assert.False(Shown(Artillery + "BuyButtons"));
        }

        [Fact]
        public void AShipOfALaterBranchPlaceShowsWhatUnlocksIt()
        {
            ToHangar();
            Open("Fleet");
            Run("tap " + Fleet + "Tabs/Destroyers");
            Run("tap " + Fleet + "Content/ship_dd2");

            Assert.True(Shown(Fleet + "UnlockHint"));
            Assert.False(Shown(Fleet + "BuyButtons"));
        }

        [Fact]
        public void CamouflageShortOfPaintIsToppedUpWithGoldAndReplacesTheOldOne()
        {
            ToHangar();
            Open("Customize");
            Run("tap " + Customize + "Content/camo_sea");
            // The price shown is 10 gold, which matches the 50 to 40 drop checked after buying.
            Assert.Equal("10", Text(Customize + "BuyButtons/HardPrice/Amount"));

            Buy(Customize, "camo_sea", "HardPrice");
            Assert.Equal(40, Balance(CurrencyType.Hard));
            Assert.True(Fitted("ship_dd1", "camo_sea").isUsed);
            // Only one camouflage is fitted at a time, in either direction.
            Assert.False(Fitted("ship_dd1", "camo_standard").isUsed);

            Run("tap " + Customize + "Content/camo_standard");
            Assert.True(Fitted("ship_dd1", "camo_standard").isUsed);
            Assert.False(Fitted("ship_dd1", "camo_sea").isUsed);
        }

        [Fact]
        public void SignalFlagsStackAndRaiseTheShipsRewardBonus()
        {
            ToHangar();
            // The same ship object is read again after the purchases, so its stat reflects the
            // newly fitted flags.
            var ship = InventoryManager.Instance.GetCurrentShip();
            Assert.Equal(1f, ship.GetValueСharacteristics(CharacteristicsEnum.RewardExpBonus));

            Open("Customize");
            Run("tap " + Customize + "Tabs/Signal");
            Buy(Customize, "signal_exp", "HardPrice");
            Buy(Customize, "signal_range", "HardPrice");
            Buy(Customize, "signal_soft", "HardPrice");

            Assert.True(Fitted("ship_dd1", "signal_exp").isUsed);
            Assert.True(Fitted("ship_dd1", "signal_range").isUsed);
            Assert.True(Fitted("ship_dd1", "signal_soft").isUsed);
            // The three flags cost 25 gold in all; the bonus rises from 1 to 1.1, compared to
            // three decimal places.
            Assert.Equal(1.1f, ship.GetValueСharacteristics(CharacteristicsEnum.RewardExpBonus), 3);
            Assert.Equal(25, Balance(CurrencyType.Hard));

            // Back on a resource tab, its balance shows again.
            Run("tap " + Customize + "Tabs/Camo");
            Assert.True(Shown(Customize + "Resource"));
        }

        [Fact]
        public void AHornIsBoughtForGoldAndPlayed()
        {
            ToHangar();
            Open("Customize");
            Run("tap " + Customize + "Tabs/Horn");
            Buy(Customize, "horn_deep", "HardPrice");

            // The horn costs 20 of the 50 gold.
            Assert.Equal(30, Balance(CurrencyType.Hard));
            Assert.True(Fitted("ship_dd1", "horn_deep").isUsed);
            Assert.True(Shown(Customize + "PlaySound"));
        }
    }
}
