// The fleet slots, the ship profile's subsystem upgrades and level track, weapon upgrades, elite progress,
// the research tree and the stat rows, through the hangar the start builds.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// These tests start from an unlocked hangar and buy upgrades with granted currency, then
    /// follow the levels, costs and screens that result. Waits in frames give the progress bar,
    /// timers and tooltip time to finish before anything is read.
    /// </summary>
    public class UpgradesTests : GameTest
    {
        const string Main = "Canvas/Windows/Main/";
        const string Profile = "Canvas/Windows/ShipProfile/";
        const string Actions = Profile + "Upgrades/Actions/";
        const string Artillery = "Canvas/Windows/Artillery/";
        const string Tree = "Canvas/Windows/Tree/";
        const string Ok = "Canvas/MessageBox/Window/Buttons/OkButton";

        /// <summary>The hangar of a player past the tutorial, its menus unlocked.</summary>
        static void ToHangar()
        {
            // Qualified with the base class on purpose: an unqualified call would resolve to this
            // method and recurse.
            GameTest.ToHangar();
            Run("call HangarTutorialViewer.Unlock");
        }

        static void Restart()
        {
            Application.Quit();
            EngineLoop.Reset();
            PhotonNetwork.ResetStandIn();
            I2.Loc.LocalizationManager.Reload();
            // Calls this class's ToHangar, so the restarted hangar is unlocked too.
            ToHangar();
        }

        static int Balance(CurrencyType type) => (int)CurrencyManager.Instance.GetCurrency(type).value;
        /// <summary>
        /// The enum name is placed in the command, for example "FreeExp", followed by the amount
        /// and the flag.
        /// </summary>
        static void Grant(CurrencyType type, int value) => Run("call CurrencyManager.AddCurrencyValue " + type + " " + value + " true");

        /// <summary>The count of an item inside the ship (or inside one of its items).</summary>
        static int Count(string ship, params string[] path)
        {
            var info = InventoryManager.Instance.GetInventoryItem(ship);
            foreach (var id in path) info = info?.containsItems.FirstOrDefault(i => i.ItemId == id);
            return info == null ? 0 : (int)info.count;
        }

        static void BuySubsystem(string id)
        {
            Run("tap " + Profile + "Upgrades/Subsystems/" + id);
            Run("tap " + Actions + "Buy");
            Run("tap " + Ok);
            // 100 frames cover the progress bar, whose 30 + 70 frame run is checked in the
            // level-up test.
            Run("frames 100");
        }

        [Fact]
        public void TheChosenSlotsShipStaysCurrentAfterRestartAndTheVipSlotAsksForVip()
        {
            ToHangar();
            Run("tap " + Main + "FleetButton");
            Run("tap Canvas/Windows/Fleet/Tabs/All");
            Run("tap Canvas/Windows/Fleet/Content/ship_cl1");
            Run("tap Canvas/Windows/Fleet/BuyButtons/SoftPrice");
            Run("tap " + Ok);
            Run("tap Canvas/Windows/PhotoMode/Buttons/Close");
            // A purchase selects the slot the new ship went into.
            Assert.Equal("SLOT 2", Text(Main + "ShipSlots/SlotName"));

            Run("tap " + Main + "ShipSlots/Slot1");
            // Tapping a slot switches the hangar preview to that slot's ship.
            Assert.Equal("ship_dd1", PreviewPlayer.GetCurrentShip().id);

            Restart();
            // The restart comes back on the first slot, the one tapped last before quitting.
            Assert.Equal("SLOT 1", Text(Main + "ShipSlots/SlotName"));
            Assert.Equal("DESTROYER HASTY", Text(Main + "ShipSlots/SlotShip"));
            Assert.Equal("ship_dd1", InventoryManager.Instance.GetCurrentShip().id);

            Run("tap " + Main + "ShipSlots/Slot3");
            Assert.True(Shown("Canvas/Windows/Shop/Premium"));
            // Tapping the locked VIP slot opens the premium shop and leaves the current slot index
            // at 0.
            Assert.Equal(0, ShipSlotManager.Instance.CurrentSlotIndex);
        }

        [Fact]
        public void ASubsystemUpgradeIsPaidWithCoinsAndFreeExperienceAndRaisesItsStat()
        {
            ToHangar();
            Grant(CurrencyType.FreeExp, 1000);
            Run("tap " + Main + "ShipProfileButton");
            Run("tap " + Profile + "Upgrades/Subsystems/up_engine");
            // The display reads 0 / 100 because the 1000 free experience is granted through a
            // command, so the label may show a different pool from the one charged; the cost
            // checked below is 100.
            Assert.Equal("0 / 100", Text(Actions + "ExpCost"));
            Assert.Equal("500", Text(Actions + "SoftCost"));
            var speed = (int)InventoryManager.Instance.GetCurrentShip().GetValueСharacteristics(CharacteristicsEnum.Speed);
            int soft = Balance(CurrencyType.Soft), free = Balance(CurrencyType.FreeExp);

            BuySubsystem("up_engine");
            Assert.Equal(1, Count("ship_dd1", "up_engine"));
            Assert.Equal(soft - 500, Balance(CurrencyType.Soft));
            Assert.Equal(free - 100, Balance(CurrencyType.FreeExp));
            Assert.True((int)InventoryManager.Instance.GetCurrentShip().GetValueСharacteristics(CharacteristicsEnum.Speed) > speed);
            Assert.Equal("Subsystems for next level: 1/2", Text(Profile + "LevelUp/Subsystems"));
            // The next engine upgrade rises to 800 coins.
            Assert.Equal("800", Text(Actions + "SoftCost"));

            // Short of coins, the store opens on its coin tab and nothing is bought.
            Run("call CurrencyManager.SpendCurrencyValue Soft " + Balance(CurrencyType.Soft) + " true");
            Run("tap " + Actions + "Buy");
            Assert.True(Shown("Canvas/Windows/Shop/Soft"));
            Assert.False(Shown("Canvas/MessageBox/Window"));
            Assert.Equal(1, Count("ship_dd1", "up_engine"));
        }

        [Fact]
        public void AFullSubsystemBarLevelsTheShipUpAndShowsWhatTheLevelUnlocks()
        {
            ToHangar();
            Grant(CurrencyType.FreeExp, 1000);
            Run("tap " + Main + "ShipProfileButton");
            // The first subsystem brings the bar to 1/2, and the armour purchase fills it.
            BuySubsystem("up_engine");
            Run("tap " + Profile + "Upgrades/Subsystems/up_armor");
            Run("tap " + Actions + "Buy");
            Run("tap " + Ok);
            // 30 frames into the 100-frame run, the bar is still moving.
            Run("frames 30");
            // The bar runs again after the level-up: the profile stays locked while it does.
            Assert.True(ShipProfileViewer.Instance.ProgressBarInProgress);
            Assert.False(Find(Profile + "Ship/NextShip").GetComponent<UnityEngine.UI.Button>().interactable);
            Run("frames 70");

            // The ship_level item's count is the ship's level.
            Assert.Equal(1, Count("ship_dd1", "ship_level"));
            Assert.True(Shown("Canvas/Windows/WindowLevelUp"));
            Assert.Equal("1", Text("Canvas/Windows/WindowLevelUp/Level"));
            Assert.Equal("+1 main gun mounts", Text("Canvas/Windows/WindowLevelUp/NewEquipment/Text"));

            Run("tap Canvas/Windows/WindowLevelUp/Close");
            Assert.Equal("1", Text(Profile + "Ship/Level"));
            // Level 1's bar needs three subsystems instead of two.
            Assert.Equal("Subsystems for next level: 0/3", Text(Profile + "LevelUp/Subsystems"));
            var rows = Play.Commands.Find(Profile + "Levels/List").GetComponentsInChildren<ExpLevelUI>();
            // Rows are taken in hierarchy order, and only the fifth carries the reached mark.
            Assert.Equal(new[] { false, false, false, false, true }, rows.Select(r => r.reachedMark.activeSelf));
        }

        [Fact]
        public void ALevelUpShowsOnlyWhatItsOwnLevelUnlocks()
        {
            ToHangar();
            var ship = InventoryManager.Instance.GetCurrentShip();
            // Adding two levels directly skips the purchases; the window then shows what level 2
            // unlocks.
            InventoryManager.Instance.AddUpgradeToShip(ship, ship.baseUpgrade, 2);
            // Reset before each opening, so both openings start from the same flag value.
            ShipLevelUp.Instance.firstOpen = true;
            Run("call MainMenuWindowsExample.OpenWindow WindowLevelUp");
            Assert.True(Shown("Canvas/Windows/WindowLevelUp/NewEquipment"));
            Run("tap Canvas/Windows/WindowLevelUp/NewEquipment/ToArtillery");

            // Level 3 brings a ship and no equipment; leaving for the fleet drops the window from the way back.
            InventoryManager.Instance.AddUpgradeToShip(ship, ship.baseUpgrade, 1);
            ShipLevelUp.Instance.firstOpen = true;
            Run("call MainMenuWindowsExample.OpenWindow WindowLevelUp");
            Assert.False(Shown("Canvas/Windows/WindowLevelUp/NewEquipment"));
            Run("tap Canvas/Windows/WindowLevelUp/NewShip/ToFleet");
            Run("tap Canvas/Windows/Fleet/BackButton");
            Assert.False(Shown("Canvas/Windows/WindowLevelUp"));
        }

        [Fact]
        public void AWeaponIsUpgradedLevelByLevelUpToTheShipsLimit()
        {
            ToHangar();
            Grant(CurrencyType.Soft, 4000);
            Run("tap " + Main + "ArtilleryButton");
            // Price per level, in order; together 5400 coins, which the starting 2000 plus the
            // 4000 granted can cover.
            var prices = new[] { "400", "700", "1000", "1400", "1900" };
            for (int level = 1; level <= 5; level++)
            {
                Assert.Equal((level - 1) + " -> " + level, Text(Artillery + "UpgradePanel/NextLevel"));
                Assert.Equal(prices[level - 1], Text(Artillery + "UpgradePanel/Price"));
                int soft = Balance(CurrencyType.Soft);
                Run("tap " + Artillery + "UpgradePanel/UpgradeButton");
                Run("tap " + Ok);
                Assert.Equal(level, Count("ship_dd1", "gun_dd_1", "up_guns"));
                // Only the first step's charge is compared with its balance; later steps check the
                // level count alone.
                if (level == 1) Assert.Equal(soft - 400, Balance(CurrencyType.Soft));
            }
            // At the ship's limit the upgrade is no longer offered.
            Assert.Equal("5", Text(Artillery + "Bought/Level"));
            Assert.False(Shown(Artillery + "UpgradePanel"));
            // Five is the starter ship's limit, and the panel goes once it is reached.
            Assert.True(PlayerInfo.Instance.HasWeaponUpgrade);
        }

        [Fact]
        public void EliteProgressCountsTheShipsUpgradesAndLooks()
        {
            ToHangar();
            Run("tap " + Main + "ArtilleryButton");
            Run("tap " + Artillery + "UpgradePanel/UpgradeButton");
            Run("tap " + Ok);
            Run("call MainMenuWindowsExample.OpenWindow Elite");

            // The title is compared with the ship's own GetElitePercent, so the test holds
            // whatever weighting that uses.
            var elite = InventoryManager.Instance.GetInventoryItem("ship_dd1").GetElitePercent();
            Assert.Equal("ELITE PROGRESS " + elite + "%", Text("Canvas/Windows/Elite/Title"));
            Assert.Equal("1/5", Text("Canvas/Windows/Elite/Items/Weapon1/Text"));
            Assert.Equal("0/24", Text("Canvas/Windows/Elite/Subsystems/ProgressText"));
            Assert.False(PreviewPlayer.GetCachedElite("ship_dd1"));
        }

        [Fact]
        public void TheSlotsEliteButtonOpensTheWindowWhosePreviewShowsTheEliteLookUntilClosed()
        {
            ToHangar();
            // Marks the tutorial finished before the hangar scene is loaded again, so the new
            // scene starts past it.
            PlayerInfo.Instance.CurrentTutorialStage = PlayerInfo.TutorialStage.fin;
            SceneManager.LoadScene("Hangar");
            // Five frames let the loaded scene start before the main window is opened.
            Run("frames 5");
            ToMainWindow();
            Run("tap " + Main + "ShipSlots/Slot1/Elite");
            Assert.True(Shown("Canvas/Windows/Elite"));

            Run("tap Canvas/Windows/Elite/Preview");
            var look = Find("Preview/Ship/ship_dd1(Clone)/EliteVisual");
            Assert.True(look.activeSelf);
            Run("tap Canvas/Windows/PhotoMode/Buttons/Close");
            // The same object is checked again after closing, so the elite look is switched off
            // rather than replaced.
            Assert.False(look.activeSelf);
        }

        [Fact]
        public void TheTreeShowsEachBranchWithItsLocksAndPreviewsAPickedShip()
        {
            ToHangar();
            Run("tap " + Main + "FleetButton");
            Run("tap Canvas/Windows/Fleet/TreeButton");
            Run("frames 2");

            var leaves = Play.Commands.Find(Tree + "Scroll/Content").GetComponentsInChildren<TreeDrawable>();
            // Leaves come in hierarchy order: ship_dd2 is second, and the next lines inspect it.
            Assert.Equal(new[] { "ship_dd1", "ship_dd2", "ship_cl1", "ship_bb1" }, leaves.Select(l => l.item.item.id));
            var falke = leaves[1];
            // Unbought, with its arrow locked and 3 in its spec text, while the owned starter
            // shows as bought.
            Assert.True(falke.buyedPanel.activeSelf == false && falke.topArrowLocked.activeSelf);
            Assert.Equal("3", falke.specText.text);
            Assert.True(leaves[0].buyedPanel.activeSelf);

            falke.SelectButton();
            Assert.Equal("DESTROYER FALKE", Text(Tree + "Selected/Characteristics/Name"));
            Assert.Equal("ship_dd2", PreviewPlayer.GetCurrentShip().id);
            // Picking a leaf changes only the preview; the player's current ship stays the same.
            Assert.Equal("ship_dd1", InventoryManager.Instance.GetCurrentShip().id);

            // A line whose level is past every ship's need shows a full bar.
            var ship = InventoryManager.Instance.GetCurrentShip();
            // Five added levels take the line past every ship's requirement, and the tree is
            // reopened so it is drawn again.
            InventoryManager.Instance.AddUpgradeToShip(ship, ship.baseUpgrade, 5);
            Run("tap " + Tree + "BackButton");
            Run("tap Canvas/Windows/Fleet/TreeButton");
            Run("frames 2");
            Assert.Equal(1f, Find(Tree + "Scroll/Content/Branch(Clone)/Progress").GetComponent<UnityEngine.UI.Image>().fillAmount);
        }

        [Fact]
        public void AStatRowShowsBeforeAndAfterAndItsDescriptionWhenTapped()
        {
            ToHangar();
            Run("tap " + Main + "ShipProfileButton");
            Run("tap " + Profile + "Upgrades/Subsystems/up_radar");
            Run("frames 100");
            var ship = InventoryManager.Instance.GetCurrentShip();
            var radar = InventoryManager.Instance.GetItem("up_radar") as UpgradeItem;
            var row = Profile + "Upgrades/Characteristics/Stat1/";
            Assert.Equal("Radar range", Text(row + "Title"));
            Assert.Equal(((int)ship.GetValueСharacteristics(CharacteristicsEnum.RadarRadius)).ToString(), Text(row + "Current"));
            // Value is the stat worked out with up_radar at level 1, so the row shows the current
            // stat next to the one after buying.
            Assert.Equal(((int)ship.GetValueСharacteristics(CharacteristicsEnum.RadarRadius, null, radar, 1)).ToString(), Text(row + "Value"));

            // The trailing slash is trimmed so the tap goes to the row object itself.
            Run("tap " + row.TrimEnd('/'));
            // 50 frames give the tooltip time to appear.
            Run("frames 50");
            Assert.Equal("How far the ship sees enemies.", Text("Canvas/Tooltip/Label"));
        }

        [Fact]
        public void ATimedUpgradeEndsOnItsOwnOrIsFinishedEarlyForGold()
        {
            ToHangar();
            // The profile has been open once: its upgrade viewer takes the completion and adds the level.
            Run("tap " + Main + "ShipProfileButton");
            Run("tap " + Profile + "BackButton");
            var ship = InventoryManager.Instance.GetCurrentShip();
            var engine = InventoryManager.Instance.GetItem("up_engine") as UpgradeItem;
            var radar = InventoryManager.Instance.GetItem("up_radar") as UpgradeItem;

            // A two-second timer, with 150 frames allowed for it to run out and for the viewer to
            // add the level.
            Assert.True(UpgradesManager.Instance.StartUpgrade(ship, radar, TimeSpan.FromSeconds(2)));
            Run("frames 150");
            Assert.False(UpgradesManager.Instance.UpgradeInProcess);
            Assert.Equal(1, Count("ship_dd1", "up_radar"));

            // Finishing early is paid in gold; the buy button still asks for the next upgrade's experience.
            Grant(CurrencyType.FreeExp, 1000);
            int hard = Balance(CurrencyType.Hard);
            Assert.True(UpgradesManager.Instance.StartUpgrade(ship, engine, TimeSpan.FromMinutes(3)));
            // Three minutes of remaining time are quoted as 6 gold to finish early.
            Assert.Equal(6, (int)UpgradesManager.Instance.CurrentUpgrade.AccelerateCost.cost);
            Run("call MainMenuWindowsExample.OpenWindow ShipProfile");
            Run("frames 50");
            Run("tap " + Profile + "Upgrades/Subsystems/up_engine");
            Run("tap " + Actions + "Buy");
            Run("tap " + Ok);

            Assert.False(UpgradesManager.Instance.UpgradeInProcess);
            // Finishing early charges exactly that quote and completes the engine upgrade at level
            // 1.
            Assert.Equal(hard - 6, Balance(CurrencyType.Hard));
            Assert.Equal(1, Count("ship_dd1", "up_engine"));
        }
    }
}
