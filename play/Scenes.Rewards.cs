// The hangar's rewards part: the persistent RewardManager, QuestManager, achievements manager (with the
// templates of src/Resources/Rewards/Achievements.json), leagues, seasons and the leaderboard client, and the
// windows and panels of results, rank level-up, achievements, quests, league rewards, leaderboard, the
// first-run welcome and the hangar tutorial, with their data from src/Resources/Rewards.
using System.Linq;
using System.Text.Json;
using Achievements;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        static partial void BuildHangarRewards(GameObject canvas)
        {
            // HardLoot serves as the marker: when it cannot be loaded, both the HardLoot and
            // Achievements sets are registered together.
            if (Resources.Load<GameObject>("Rewards/HardLoot") == null)
                Prefabs.Load("Rewards/HardLoot", "Rewards/Achievements");

            // The achievements manager wakes before QuestManager, whose Start asks it for the saved quests.
            var achievements = new GameObject("AchievementsManager").AddComponent<WUAchievementsManager>();
            // Each template entry's "path" is loaded as a prefab and its AchievementTemplate
            // taken, keeping file order. A path with no prefab makes GetComponent throw.
            achievements.achievementsBank = JsonDocument.Parse(Resources.Load<TextAsset>("Rewards/Achievements").text).RootElement.EnumerateArray()
                .Select(t => Resources.Load<GameObject>(t.GetProperty("path").GetString()).GetComponent<AchievementTemplate>()).ToList();
            // Each manager is created and then filled from its own data file. The achievements
            // manager above is created first, as its comment requires.
            FillFrom(new GameObject("QuestManager").AddComponent<QuestManager>(), "Rewards/Quests");
            FillFrom(new GameObject("RewardManager").AddComponent<RewardManager>(), "Rewards/RewardManager");
            FillFrom(new GameObject("LeaguesManager").AddComponent<LeaguesManager>(), "Rewards/Leagues");
            FillFrom(new GameObject("SeasonsManager").AddComponent<SeasonsManager>(), "Rewards/Seasons");
            FillFrom(new GameObject("WebDatabase").AddComponent<WebDatabase>(), "Rewards/WebDatabase");

            // The hangar's game events (upgrades, achievements) go through the scene's GameEventManager.
            if (Object.FindObjectsOfType<GameEventManager>(true).Length == 0) new GameObject("GameEventManager").AddComponent<GameEventManager>();

            // The main window is found by IsMainPanel, and the Achievements, Quests and
            // Leaderboard buttons are placed on it.
            var main = hangarWindows.windows.First(w => w.IsMainPanel()).Panel;
            var holder = Ui.Child(canvas, "Rewards");

            // The overlay's three default icons are blank generated sprites, told apart only by
            // their names.
            var overlay = Ui.Child(holder, "AchievementsOverlay").AddComponent<AchievementsOverlay>();
            overlay.defaultLockedIcon = RewardsUi.Sprite("achievement_locked");
            overlay.defaultUnlockedIcon = RewardsUi.Sprite("achievement_unlocked");
            overlay.defaultClaimedIcon = RewardsUi.Sprite("achievement_claimed");

            // The tutorial is built last because its lookups for buttons are deferred until the
            // scene has loaded. The results, level-up, league, leaderboard, welcome and tutorial
            // builders each take their hangar window by name.
            BuildResults(holder);
            BuildPlayerLevelUp(holder);
            BuildAchievementsWindow(holder, main, achievements);
            BuildLeagueRewards(holder);
            BuildLeaderboard(main);
            BuildWelcome(holder);
            BuildQuests(holder, main);
            BuildHangarTutorial(canvas, holder);
        }

        /// <summary>Sets a component's fields from a data file, as its inspector would.</summary>
        static void FillFrom(Object component, string file)
        {
            // Parses the file and passes its root object to Prefabs.Fill, with null as the third
            // argument.
            Prefabs.Fill(component, JsonDocument.Parse(Resources.Load<TextAsset>(file).text).RootElement, null);
        }

        static void BuildResults(GameObject holder)
        {
            // The viewer polls for results while its window is closed, so it sits outside the window; the window
            // refers to it.
            var viewer = Ui.Child(holder, "ResultsViewer").AddComponent<ResultsViewer>();
            // The WindowViewerLink on the window forwards its opening to the viewer, which lives
            // under the holder.
            var window = HangarWindow("Results");
            window.AddComponent<WindowViewerLink>().viewer = viewer;
            viewer.header = Ui.Text(window, "Header");
            viewer.victoryHint = Ui.Text(window, "VictoryHint");
            viewer.EloText = Ui.Text(window, "Elo");
            viewer.EloDeltaText = Ui.Text(window, "EloDelta");
            var ships = Ui.Child(window, "Ships");
            // Three reward ship slots, named Slot1..Slot3 and indexed 0..2.
            viewer.slots = Enumerable.Range(0, 3).Select(i => RewardsUi.RewardShip(ships, i)).ToArray();

            // The normal, premium and ads reward panels each get the same three displays (Soft,
            // Loot1, Loot2), and every Claim button in them calls the same viewer.Claim.
            viewer.normalReward = Ui.Child(window, "NormalReward").GetComponent<RectTransform>();
            viewer.normalCurrency1 = RewardsUi.Currency(viewer.normalReward.gameObject, "Soft");
            viewer.normalCurrency2 = RewardsUi.Currency(viewer.normalReward.gameObject, "Loot1");
            viewer.normalCurrency3 = RewardsUi.Currency(viewer.normalReward.gameObject, "Loot2");
            RewardsUi.Button(viewer.normalReward.gameObject, "Claim", viewer.Claim);

            viewer.premiumReward = Ui.Child(window, "PremiumReward").GetComponent<RectTransform>();
            viewer.premiumCurrency1 = RewardsUi.Currency(viewer.premiumReward.gameObject, "Soft");
            viewer.premiumCurrency2 = RewardsUi.Currency(viewer.premiumReward.gameObject, "Loot1");
            viewer.premiumCurrency3 = RewardsUi.Currency(viewer.premiumReward.gameObject, "Loot2");
            // The premium panel also offers GetVIP, which calls the viewer's OpenPremium.
            viewer.premiumVIPButton = RewardsUi.Button(viewer.premiumReward.gameObject, "GetVIP", viewer.OpenPremium);
            viewer.premiumClaimButton = RewardsUi.Button(viewer.premiumReward.gameObject, "Claim", viewer.Claim);

            viewer.adsReward = Ui.Child(window, "AdsReward").GetComponent<RectTransform>();
            viewer.adsCurrency1 = RewardsUi.Currency(viewer.adsReward.gameObject, "Soft");
            viewer.adsCurrency2 = RewardsUi.Currency(viewer.adsReward.gameObject, "Loot1");
            viewer.adsCurrency3 = RewardsUi.Currency(viewer.adsReward.gameObject, "Loot2");
            // The ads panel's WatchAd button calls ShowADS, separately from its Claim button.
            viewer.adsShowButton = RewardsUi.Button(viewer.adsReward.gameObject, "WatchAd", viewer.ShowADS);
            viewer.adsClaimButton = RewardsUi.Button(viewer.adsReward.gameObject, "Claim", viewer.Claim);

            viewer.GGPanel = Ui.Child(window, "GG").GetComponent<RectTransform>();
            viewer.GGCount = Ui.Text(viewer.GGPanel.gameObject, "Count");
            viewer.GGMult = Ui.Text(viewer.GGPanel.gameObject, "Mult");
            viewer.freeExp = RewardsUi.Currency(window, "FreeExp");
        }

        static void BuildPlayerLevelUp(GameObject holder)
        {
            var levelUp = Ui.Child(holder, "PlayerLevelUp").AddComponent<PlayerLevelUp>();
            var window = HangarWindow("WindowPlayerLevelUp");
            levelUp.PlayerLevelUpWindow = window;
            levelUp.LevelText = Ui.Text(window, "Level");
            levelUp.rankIcon = Ui.Image(window, "RankIcon");
            levelUp.rankText = Ui.Text(window, "Rank");
            levelUp.RewardIcon = Ui.Image(window, "RewardIcon");
            levelUp.RewardText = Ui.Text(window, "Reward");
            levelUp.AdditionalText = Ui.Text(window, "Additional");
            // The additional line starts hidden.
            levelUp.AdditionalText.gameObject.SetActive(false);
            RewardsUi.Button(window, "Close", levelUp.CloseLevelUpWindow);
        }

        static void BuildAchievementsWindow(GameObject holder, GameObject main, WUAchievementsManager manager)
        {
            var ui = Ui.Child(holder, "AchievementUI").AddComponent<AchievementUI>();
            var window = HangarWindow("WindowAchievements");
            ui.Container = Ui.Child(window, "List");
            ui.SlotTemplate = RewardsUi.AchievementItem<AchievementUIItem>(window, "Template");
            ui.pagePanel = Ui.Child(window, "Pages");
            ui.pageCounterText = Ui.Text(ui.pagePanel, "Counter");
            RewardsUi.Button(ui.pagePanel, "Backward", ui.PageBackward);
            RewardsUi.Button(ui.pagePanel, "Forward", ui.PageForward);
            ui.HideClaimedUI = Ui.Toggle(window, "HideClaimed");
            ui.HideClaimedUI.onValueChanged.AddListener(_ => ui.SwitchShowClaimed());
            RewardsUi.Button(window, "Close", ui.Close);

            // The achievements button on the main window opens the list. Its scale animation is
            // handed to the manager disabled, and its counter becomes the list's marker for
            // claimable rewards.
            var button = RewardsUi.Button(main, "AchievementsButton", ui.Open);
            manager.button = button.gameObject.AddComponent<UIAnimationScale>();
            manager.button.enabled = false;
            ui.rewardAvailableMarkers = new[] { RewardsUi.Counter(button.gameObject) };
        }

        static void BuildQuests(GameObject holder, GameObject main)
        {
            var panel = Ui.Child(holder, "Quests");
            var ui = panel.AddComponent<QuestUI>();
            ui.Container = Ui.Child(panel, "List");
            ui.SlotTemplate = RewardsUi.AchievementItem<QuestUIItem>(panel, "Template");
            // Only the quest template gets the Replace and Cancel buttons; the short list on the
            // main window uses a plain achievement row.
            var item = ui.SlotTemplate.GetComponent<QuestUIItem>();
            item.buttonPanel = Ui.Child(ui.SlotTemplate, "Buttons");
            RewardsUi.Button(item.buttonPanel, "Replace", item.OnResetButton);
            RewardsUi.Button(item.buttonPanel, "Cancel", item.OnCancelButton);
            ui.EmptySlotTemplate = Ui.Child(panel, "EmptyTemplate", false);
            ui.EmptySlotTemplate.AddComponent<QuestEmptyUIItem>().timerText = Ui.Text(ui.EmptySlotTemplate, "Timer");
            // The VIP slot sits inside the list container, unlike the empty-slot and locked
            // templates. Its button opens the premium purchase through the windows singleton.
            ui.VipSlotPanel = Ui.Child(ui.Container, "VipSlot");
            RewardsUi.Button(ui.VipSlotPanel, "GetVIP", () => SingletonObject<MainMenuWindowsBase>.Instance.OpenBuyPremium());
            ui.LockedPanel = Ui.Child(panel, "Locked", false);
            ui.LockedPanelText = Ui.Text(ui.LockedPanel, "Text");
            // The quests counter is placed on the main window, not in the quests panel.
            ui.rewardAvailableMarkers = new[] { RewardsUi.Counter(main, "QuestsCounter") };

            // The short quests list on the main window reuses the row builder with plain
            // achievement rows and has its own locked panel.
            var shortPanel = Ui.Child(main, "QuestsShort");
            var shortUi = shortPanel.AddComponent<QuestShortUI>();
            shortUi.Container = Ui.Child(shortPanel, "List");
            shortUi.SlotTemplate = RewardsUi.AchievementItem<AchievementUIItem>(shortPanel, "Template");
            shortUi.LockedPanel = Ui.Child(shortPanel, "Locked", false);
            shortUi.LockedPanelText = Ui.Text(shortUi.LockedPanel, "Text");
        }

        static void BuildLeagueRewards(GameObject holder)
        {
            var logic = Ui.Child(holder, "LeagueRewards").AddComponent<LeagueRewardsLogic>();
            var window = HangarWindow("EndSeasonRewardWindow");
            logic.LeagueIcon = Ui.Image(window, "LeagueIcon");
            logic.LeagueName = Ui.Text(window, "LeagueName");
            logic.RewardInfoText = Ui.Text(window, "Info");
            logic.SoftAmount = Ui.Text(window, "Soft");
            logic.HardAmount = Ui.Text(window, "Hard");
            RewardsUi.Button(window, "Claim", logic.ClaimRewardButton);
        }

        static void BuildLeaderboard(GameObject main)
        {
            var window = HangarWindow("Leaderboard");
            var board = window.AddComponent<LeaderboardWindowLogic>();
            // Shows the current season, with the player's own row in yellow.
            board.workingMode = LeaderboardWindowLogic.WorkingMode.CURRENT_SEASON;
            board.myPlayerColor = Color.yellow;
            board.elementsRoot = Ui.Child(window, "Rows");
            // The row template is inactive and carries a CanvasGroup for its alpha animation. Its
            // children are found only by the names Place, RankIcon, Nickname, RankDescription,
            // LeagueIcon and Elo.
            board.elementPrefab = Ui.Child(window, "RowTemplate", false);
            board.elementPrefab.AddComponent<CanvasGroup>();
            board.elementPrefab.AddComponent<UIAnimationAlpha>();
            Ui.Text(board.elementPrefab, "Place");
            Ui.Image(board.elementPrefab, "RankIcon");
            Ui.Text(board.elementPrefab, "Nickname");
            Ui.Text(board.elementPrefab, "RankDescription");
            Ui.Image(board.elementPrefab, "LeagueIcon");
            Ui.Text(board.elementPrefab, "Elo");
            board.loadingBuzzer = Ui.Child(window, "Loading", false);
            board.loadingError = Ui.Child(window, "Error", false);
            board.myPlaceInLeaderboardText = Ui.Text(window, "MyPlace");
            board.lederboardRestriction = Ui.Child(window, "Restriction", false);
            // Close returns to the main window through the windows singleton, passing false.
            RewardsUi.Button(window, "Close", () => SingletonObject<MainMenuWindowsBase>.Instance.GoMain(false));

            RewardsUi.Button(main, "LeaderboardButton", () =>
            {
                SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Leaderboard");
                // Each tap opens the window and then asks the board for one table update.
                board.UpdateLeaderboardTableOnce();
            });
        }

        static void BuildWelcome(GameObject holder)
        {
            var welcome = Ui.Child(holder, "WelcomeScreen").AddComponent<WelcomeScreenViewer>();
            // The welcome screen uses the Benchmark window. Only the Splash child starts active;
            // the benchmark, tutorial and loading panels start hidden.
            var window = HangarWindow("Benchmark");
            welcome.splashScreenWindow = Ui.Child(window, "Splash");
            welcome.panelBenchmark = Ui.Child(window, "BenchmarkPanel", false);
            welcome.benchmarkMessageText = Ui.Text(welcome.panelBenchmark, "Message");
            welcome.panelTutorial = Ui.Child(window, "TutorialPanel", false);
            RewardsUi.Button(welcome.panelTutorial, "Play", welcome.StartTutorial);
            RewardsUi.Button(welcome.panelTutorial, "Skip", welcome.SkipTutorial);
            welcome.panelLoadingTutorial = Ui.Child(window, "LoadingTutorial", false);
        }

        static void BuildHangarTutorial(GameObject canvas, GameObject holder)
        {
            var arrow = Ui.Child(holder, "TutorialAutoArrow").AddComponent<TutorialAutoArrow>();
            arrow.TutorialArrowGO = Ui.Image(holder, "TutorialArrow").gameObject;
            arrow.TutorialArrowGO.SetActive(false);

            var root = Ui.Child(holder, "HangarTutorial");
            var tutorial = root.AddComponent<HangarTutorialViewer>();
            // The tutorial's fields from its data file are set before the scene objects are
            // assigned to it.
            FillFrom(tutorial, "Rewards/HangarTutorial");
            tutorial.TutorialPanel = Ui.Child(root, "TutorialPanel", false);
            tutorial.MessageText = Ui.Text(tutorial.TutorialPanel, "Message");
            tutorial.DialogOkButton = RewardsUi.Button(tutorial.TutorialPanel, "OK", tutorial.CloseMessage);
            // All masks and the block panel are created inactive and then fetched back by name, so
            // the names in this list must match the Find calls below.
            foreach (var mask in new[] { "Mask", "Mask2", "MaskForWeaponUpgrade", "MaskForNewShip", "MaskForFleet", "MaskForSlots", "MaskCamo", "MaskForNext", "BlockPanel" })
                Ui.Child(root, mask, false);
            tutorial.MaskGO = root.transform.Find("Mask").gameObject;
            tutorial.Mask2GO = root.transform.Find("Mask2").gameObject;
            tutorial.MaskForWeaponUpgrade = root.transform.Find("MaskForWeaponUpgrade").gameObject;
            tutorial.MaskForNewShip = root.transform.Find("MaskForNewShip").gameObject;
            tutorial.MaskForFleet = root.transform.Find("MaskForFleet").gameObject;
            tutorial.MaskForSlots = root.transform.Find("MaskForSlots").gameObject;
            tutorial.MaskCamoGO = root.transform.Find("MaskCamo").gameObject;
            tutorial.MaskForNext = root.transform.Find("MaskForNext").gameObject;
            // The two Next buttons do different things: the one on MaskForNext calls Next, and the
            // one on MaskForSlots calls NextMessage.
            RewardsUi.Button(tutorial.MaskForNext, "Next", tutorial.Next);
            RewardsUi.Button(tutorial.MaskForSlots, "Next", tutorial.NextMessage);
            tutorial.BlockPanel = root.transform.Find("BlockPanel").gameObject;
            tutorial.MissionBriefingPanel = Ui.Child(root, "Briefing", false);
            tutorial.BriefingText = Ui.Text(tutorial.MissionBriefingPanel, "Text");
            // Each briefing panel gets its own typewriter, aimed at that panel's text.
            tutorial.textTypeEffect = tutorial.MissionBriefingPanel.AddComponent<UIAnimationTypewriter>();
            tutorial.textTypeEffect.text = tutorial.BriefingText;
            tutorial.MissionBriefingPanelSmall = Ui.Child(root, "BriefingSmall", false);
            tutorial.SmallBriefingText = Ui.Text(tutorial.MissionBriefingPanelSmall, "Text");
            tutorial.textTypeEffectForSmall = tutorial.MissionBriefingPanelSmall.AddComponent<UIAnimationTypewriter>();
            tutorial.textTypeEffectForSmall.text = tutorial.SmallBriefingText;
            RewardsUi.Button(tutorial.MissionBriefingPanelSmall, "Close", tutorial.HideArrowMessage);

            // The first ship is shown over the photo mode window.
            var photo = HangarWindow("PhotoMode");
            tutorial.FirstShipWindow = Ui.Child(photo, "FirstShip", false);
            // The first-ship window's OK button only hides that window.
            RewardsUi.Button(tutorial.FirstShipWindow, "OK", () => tutorial.FirstShipWindow.SetActive(false));

            var profile = HangarWindow("ShipProfile");
            var profileTutorial = Ui.Child(profile, "ShipProfileTutorial").AddComponent<ShipProfileTutorial>();
            // The stages come from the data file, so FillFrom must run before the loop that gives
            // each stage its arrow.
            FillFrom(profileTutorial, "Rewards/ShipProfileTutorial");
            profileTutorial.messagebox = Ui.Child(profileTutorial.gameObject, "MessageBox", false);
            profileTutorial.messageText = Ui.Text(profileTutorial.messagebox, "Text");
            RewardsUi.Button(profileTutorial.messagebox, "Next", profileTutorial.NextStage);
            // Each stage gets one arrow image named "Arrow_" plus its message. Two stages with the
            // same message get two children of the same name.
            foreach (var stage in profileTutorial.stages)
                stage.Arrows = new[] { Ui.Image(profileTutorial.gameObject, "Arrow_" + stage.message).gameObject };

            // The menu buttons the tutorial unlocks and points at belong to other parts of the hangar (the battle
            // button is made after this part), so they are looked up once the whole scene is built, before Start.
            UnityAction<Scene, LoadSceneMode> wire = null;
            // The handler is assigned to a variable set to null first so the lambda can refer to
            // itself. It removes itself before doing anything else, so it runs only on the first
            // sceneLoaded after the build.
            wire = (scene, mode) =>
            {
                SceneManager.sceneLoaded -= wire;
                // Buttons passed true get a hidden LockIcon if they lack one. Paths the canvas
                // does not contain become blank buttons under the holder, so every field here is
                // non-null.
                tutorial.CategoryFleet = RewardsUi.Target(canvas, holder, "Windows/Main/FleetButton", true);
                tutorial.CategoryShipProfile = RewardsUi.Target(canvas, holder, "Windows/Main/ShipProfileButton", true);
                tutorial.CategoryArtillery = RewardsUi.Target(canvas, holder, "Windows/Main/ArtilleryButton", true);
                tutorial.CategoryCamo = RewardsUi.Target(canvas, holder, "Windows/Main/CustomizeButton", true);
                tutorial.CategoryMission = RewardsUi.Target(canvas, holder, "MissionButton", true);
                tutorial.NewShipButton = RewardsUi.Target(canvas, holder, "Windows/WindowLevelUp/NewShip/ToFleet");
                tutorial.WeaponUpgradeButton = RewardsUi.Target(canvas, holder, "Windows/Artillery/UpgradePanel/UpgradeButton");
                tutorial.ArtilleryCloseButton = RewardsUi.Target(canvas, holder, "Windows/Artillery/Close");
                tutorial.BuySoftButton = RewardsUi.Target(canvas, holder, "Windows/Artillery/BuyButtons/SoftPrice");
                tutorial.BattleButton = RewardsUi.Target(canvas, holder, "Windows/Main/PlayGame/BattleButton");
                tutorial.Slot1 = RewardsUi.Target(canvas, holder, "Windows/Main/ShipSlots/Slot1");
                tutorial.Slot2 = RewardsUi.Target(canvas, holder, "Windows/Main/ShipSlots/Slot2", true);
                tutorial.Slot3 = RewardsUi.Target(canvas, holder, "Windows/Main/ShipSlots/Slot3", true);
                // The scene holds the fleet and its slots locked: the tutorial only ever unlocks them.
                foreach (var locked in new[] { tutorial.CategoryFleet, tutorial.Slot1, tutorial.Slot2, tutorial.Slot3 })
                {
                    // Slot1 was looked up without the locked flag, so it gets a visible icon only
                    // if the scene's button already had a LockIcon; the other three always have
                    // one.
                    locked.interactable = false;
                    locked.transform.Find("LockIcon")?.gameObject.SetActive(true);
                }
                // The tutorial's steps follow the taps on these buttons.
                tutorial.CategoryArtillery.onClick.AddListener(tutorial.ClickToArtillery);
                // Listeners run in the order they were added, so ClickToArtillery runs before
                // OpenArtillery on the same tap.
                tutorial.CategoryArtillery.onClick.AddListener(tutorial.OpenArtillery);
                tutorial.CategoryCamo.onClick.AddListener(tutorial.ClickToCamo);
                tutorial.NewShipButton.onClick.AddListener(tutorial.ClickOnNewShip);
                // Both the new-ship button and the fleet category advance the tutorial through
                // ClickOnNewShip.
                tutorial.CategoryFleet.onClick.AddListener(tutorial.ClickOnNewShip);
                // If the path is absent, the null-conditional skips adding the listener.
                canvas.transform.Find("Windows/ShipProfile/Upgrades/Actions/Buy")?.GetComponent<Button>().onClick.AddListener(tutorial.ClickToUpgrade);
                canvas.transform.Find("Windows/Customize/Close")?.GetComponent<Button>().onClick.AddListener(tutorial.CloseCamo);
                // The tutorial holds the artillery's close button, so that window has no second way out.
                Object.DestroyImmediate(tutorial.ArtilleryCloseButton.transform.parent.Find("BackButton").gameObject);
            };
            // The subscription is made here, while the scene is still being built, so the handler
            // runs once the whole scene has loaded.
            SceneManager.sceneLoaded += wire;
        }

        static class RewardsUi
        {
            public static Sprite Sprite(string name)
            {
                // Every call makes a new 4x4 texture and a sprite covering all of it, with a
                // centred pivot.
                var sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }

            public static Button Button(GameObject parent, string name, UnityAction onClick)
            {
                var button = Ui.Button(parent, name);
                // Creates the button and adds its listener in one step; the button is returned for
                // further setup.
                button.onClick.AddListener(onClick);
                return button;
            }

            public static CurrencyDrawable Currency(GameObject parent, string name)
            {
                var drawable = Ui.Child(parent, name).AddComponent<CurrencyDrawable>();
                drawable.icon = Ui.Image(drawable.gameObject, "Icon");
                drawable.text = Ui.Text(drawable.gameObject, "Text");
                return drawable;
            }

            public static UICounter Counter(GameObject parent, string name = "Counter")
            {
                // Counters start inactive, with their number in a Text child.
                var counter = Ui.Child(parent, name, false).AddComponent<UICounter>();
                counter.counterText = Ui.Text(counter.gameObject, "Text");
                return counter;
            }

            /// <summary>An inactive row of an achievement or quest list, copied for each entry.</summary>
            public static GameObject AchievementItem<T>(GameObject parent, string name) where T : AchievementUIItem
            {
                // The row starts inactive. Its reward displays, progress fill and Claim button,
                // which calls the row's own Claim, are all built in, and its scale effect is
                // disabled.
                var go = Ui.Child(parent, name, false);
                var item = go.AddComponent<T>();
                item.Icon = Ui.Image(go, "Icon");
                item.CaptionName = Ui.Text(go, "Name");
                item.CaptionDesc = Ui.Text(go, "Description");
                item.CaptionCount = Ui.Text(go, "Count");
                item.progressUnderlay = Ui.Child(go, "Progress");
                item.progressOverlay = Ui.Image(item.progressUnderlay, "Fill");
                item.unlockedLabel = Ui.Child(go, "Unlocked", false);
                item.RewardGroup1 = Currency(go, "Reward1");
                item.RewardGroup2 = Currency(go, "Reward2");
                item.effect = go.AddComponent<UIAnimationScale>();
                item.effect.enabled = false;
                Button(go, "Claim", item.Claim);
                return go;
            }

            public static RewardShipUI RewardShip(GameObject parent, int index)
            {
                // The child name is one-based (index 0 gives Slot1), while slotIndex keeps the
                // zero-based index.
                var ship = Ui.Child(parent, "Slot" + (index + 1)).AddComponent<RewardShipUI>();
                ship.slotIndex = index;
                ship.normalPanel = Ui.Child(ship.gameObject, "Normal");
                ship.shipImage = Ui.Image(ship.normalPanel, "Ship");
                ship.shipNameText = Ui.Text(ship.normalPanel, "Name");
                ship.xpText = Ui.Text(ship.normalPanel, "Exp");
                // The level-up marker starts hidden, and the ribbon template is a child of the
                // normal panel.
                ship.levelup = Ui.Child(ship.normalPanel, "LevelUp", false).GetComponent<RectTransform>();
                ship.ribbonPanel = Ui.Child(ship.normalPanel, "Ribbons").GetComponent<RectTransform>();
                ship.baseRibbon = Ui.Child(ship.normalPanel, "Ribbon").AddComponent<RibbonDecal>();
                ship.baseRibbon.icon = Ui.Image(ship.baseRibbon.gameObject, "Icon");
                ship.baseRibbon.textCounter = Ui.Text(ship.baseRibbon.gameObject, "Count");
                ship.isEmptyPanel = Ui.Child(ship.gameObject, "Empty", false);
                ship.VIPPanel = Ui.Child(ship.gameObject, "VIP", false);
                return ship;
            }

            /// <summary>
            /// The scene's button at that path (from the canvas), with the LockIcon child the tutorial switches on the
            /// buttons it locks; a blank one under the holder when the scene has none.
            /// </summary>
            public static Button Target(GameObject canvas, GameObject holder, string path, bool locked = false)
            {
                // The path is resolved from the canvas. A missing path or an object without a
                // Button gives null here.
                var button = canvas.transform.Find(path)?.GetComponent<Button>();
                if (button == null)
                {
                    // Fallback buttons share one TutorialTargets child, which is made only when
                    // the first one is needed.
                    var targets = holder.transform.Find("TutorialTargets")?.gameObject ?? Ui.Child(holder, "TutorialTargets");
                    // The fallback takes its name from the last path segment:
                    // "Windows/Main/FleetButton" gives "FleetButton". A path with no slash, such
                    // as "MissionButton", gives LastIndexOf -1 and so the whole path.
                    button = Ui.Button(targets, path.Substring(path.LastIndexOf('/') + 1));
                }
                // A LockIcon is added only when the button is to be locked and has none; it starts
                // hidden so the caller decides when to show it.
                if (locked && button.transform.Find("LockIcon") == null) Ui.Image(button.gameObject, "LockIcon").gameObject.SetActive(false);
                return button;
            }
        }
    }

    /// <summary>
    /// A window's reference to a view kept outside it (a view that must run while its window is closed): opening
    /// the window opens the view.
    /// </summary>
    public class WindowViewerLink : BaseViewer
    {
        /// <summary>
        /// The view the window forwards to; it must be set before the window is opened.
        /// </summary>
        public BaseViewer viewer;

        public override void OpenWindow()
        {
            // Opening the window does nothing of its own; it only opens the linked view.
            viewer.OpenWindow();
        }
    }
}
