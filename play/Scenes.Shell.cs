// The hangar's shell: the player's profile, the window shell with its windows, the top panel, the
// dialog boxes, the toasts, the tooltip and the settings windows.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// The windows MainMenuWindowsBase.OpenWindow names, the shop it opens to buy currency or
        /// premium, the daily reward, the profile and the settings. Blank until their part of the
        /// game fills them.
        /// </summary>
        static readonly string[] HangarWindowNames =
        {
            "Benchmark", "Fleet", "Artillery", "Customize", "ShipProfile", "Elite", "PhotoMode", "Results",
            "WindowLevelUp", "WindowPlayerLevelUp", "WindowAchievements", "EndSeasonRewardWindow", "CustomGame",
            "Shop", "DailyReward", "Profile", "Settings",
        };

        /// <summary>
        /// The window shell shared by every builder in this class. BuildWindows sets it, and
        /// HangarWindow, BuildSettings and the shop's BuildHangarShop all read it, so BuildWindows
        /// must run before any of them or they dereference an unset field.
        /// </summary>
        static MainMenuWindowsBase hangarWindows;

        /// <summary>
        /// The order of these calls matters. Profile and Settings are looked up through the shell
        /// that BuildWindows creates, and BuildSettings places its button on the main window that
        /// BuildWindows registers.
        /// </summary>
        static partial void BuildHangarShell(GameObject canvas)
        {
            // The scene's shared services are built before any manager or window object exists.
            BuildSceneServices();
            var managers = new GameObject("Managers");
            var player = managers.AddComponent<PlayerInfo>();
            // The stats list is given as an empty list, so the player starts with no statistics
            // rather than an unset list.
            player.playerStats = new List<PlayerStatInfo>();
            managers.AddComponent<SantaClaus>();

            // This must come first: it assigns hangarWindows and registers Main and every named
            // window, including Profile and Settings.
            BuildWindows(canvas);
            BuildTopPanel(canvas);
            // "Profile" and "Settings" are in HangarWindowNames, so these calls return the panels
            // BuildWindows already made and add no new window.
            BuildProfile(HangarWindow("Profile"));
            BuildSettings(HangarWindow("Settings"));
            // The sample of each dialog: its buttons' calls open them.
            var example = Ui.Child(BuildMessageBox(canvas), "Example").AddComponent<MessageBoxExample>();
            // The example's name label is a child text of the sample object under the dialog root.
            example.nameText = Ui.Text(example.gameObject, "Name");
            // The toasts and the tooltip are built after the windows, the top panel and the
            // dialog, as the last children made on the canvas.
            BuildNotifications(canvas);
            BuildTooltip(canvas);
        }

        /// <summary>
        /// The hangar window of that name (Canvas/Windows/&lt;name&gt;), made and registered with the
        /// window shell when there is none yet.
        /// </summary>
        public static GameObject HangarWindow(string name)
        {
            // The lookup matches the panel's object name and takes the first hit. Every window is
            // registered through this method, so a name is never added twice. For example,
            // HangarWindow("Shop") after BuildWindows' loop returns the loop's panel.
            var existing = hangarWindows.windows.FirstOrDefault(w => w.Panel.name == name);
            if (existing != null) return existing.Panel;

            // A new window is a child of the shell object. It is created with the false flag, the
            // same flag the hidden tab panels and dialog sections are given.
            var panel = Ui.Child(hangarWindows.gameObject, name, false);
            // Every window made here gets its own Back button wired to the shell's Back, so no
            // window is left without a way back.
            Ui.Button(panel, "BackButton", "Back").onClick.AddListener(hangarWindows.Back);
            // The array is rebuilt with one more entry, in registration order: Main at index 0,
            // then the names in list order. After BuildWindows there are 18 entries.
            hangarWindows.windows = hangarWindows.windows
                .Append(new MainMenuWindowsBase.WindowInfo { Panel = panel }).ToArray();
            return panel;
        }

        static void BuildWindows(GameObject canvas)
        {
            // Every hangar window is a child of this "Windows" object, which also carries the
            // shell component.
            var root = Ui.Child(canvas, "Windows");
            // The concrete shell is MainMenuWindowsExample, stored through its MainMenuWindowsBase
            // type.
            hangarWindows = root.AddComponent<MainMenuWindowsExample>();
            var main = Ui.Child(root, "Main");
            // The array is set here, before the loop, because HangarWindow enumerates it on every
            // call. Main is the only entry with isMain, which BuildSettings and the shop rely on
            // to find it.
            hangarWindows.windows = new[] { new MainMenuWindowsBase.WindowInfo { Panel = main, isMain = true } };
            // All 17 names are registered now, so later builders only look them up.
            foreach (var name in HangarWindowNames) HangarWindow(name);

            // This returns the Shop panel the loop just made; the tabs are added to it.
            var shop = HangarWindow("Shop");
            var tabs = shop.AddComponent<PanelManager>();
            // The tab indices follow the array order: Soft 0, Hard 1, Premium 2. Each tab panel is
            // created with the false flag.
            tabs.panels = new[] { "Soft", "Hard", "Premium" }
                .Select((tab, i) => new PanelManager.PanelInfo { index = i, panel = Ui.Child(shop, tab, false) }).ToArray();
            // This name must equal the registered window name "Shop", and buyPanels is the
            // PanelManager whose indices are listed above.
            hangarWindows.buyWindowName = "Shop";
            hangarWindows.buyPanels = tabs;

            // The Profile button sits on the main window and opens the window by its registered
            // name.
            Ui.Button(main, "ProfileButton", "Profile").onClick.AddListener(() => hangarWindows.OpenWindow("Profile"));
        }

        static void BuildTopPanel(GameObject canvas)
        {
            // The top panel is a direct child of the canvas, outside the window shell.
            var panel = Ui.Child(canvas, "TopPanel");
            var top = panel.AddComponent<TopPanelViewer>();
            top.PlayButtonText = Ui.Text(panel, "PlayButtonText", "Battle");
            // Both currency amounts start at "0". An IntLerpLabel sits on the same object as each
            // text, and the viewer gets the lerp label, not the Text.
            top.softCurrencyValue = Ui.Text(panel, "Soft", "0").gameObject.AddComponent<IntLerpLabel>();
            top.hardCurrencyValue = Ui.Text(panel, "Hard", "0").gameObject.AddComponent<IntLerpLabel>();
            top.nicknameText = Ui.Text(panel, "Nickname");
            top.percentExpProgress = Ui.Text(panel, "ExpPercent");
            top.rankIcon = Ui.Image(panel, "RankIcon");
            top.imageExpProgress = Ui.Image(panel, "ExpProgress");
            top.soundAddCurrency = Clip("AddCurrency");
            // The debug panel is created with the false flag.
            top.debugPanel = Ui.Child(panel, "Debug", false);

            // The hint is attached to the experience bar's image object, so that bar is what
            // triggers it. It has a 3 delay, opens on click too, and is aligned bottom-right.
            var expHint = top.imageExpProgress.gameObject.AddComponent<TooltipStarter>();
            expHint.text = "common/EXP_HINT";
            expHint.delay = 3;
            expHint.ShowOnClick = true;
            expHint.align = TooltipStarter.Align.bottom_right;
        }

        /// <summary>The player's statistics in the profile window.</summary>
        static void BuildProfile(GameObject window)
        {
            // There is one row per listed stat, named after the enum value, for example
            // "TotalBattles". The rows follow the array order.
            var stats = Ui.Child(window, "Stats");
            foreach (var stat in new[] { PlayerStatsEnum.TotalBattles, PlayerStatsEnum.Wins, PlayerStatsEnum.PlayerKills, PlayerStatsEnum.PlayerDeaths, PlayerStatsEnum.KDRatio })
            {
                var row = Ui.Child(stats, stat.ToString());
                var drawable = row.AddComponent<PlayerStateDrawable>();
                drawable.stat = stat;
                // Only KDRatio is flagged as a float; the other four stats are not.
                drawable.isFloat = stat == PlayerStatsEnum.KDRatio;
                // The Value label is made under the row but is not assigned to any drawable field
                // here.
                Ui.Text(row, "Value");
            }
        }

        /// <summary>The settings window: general, controls and language tabs.</summary>
        static void BuildSettings(GameObject window)
        {
            // Panel indices follow the array below: General 0, Controls 1, Language 2. The tab
            // buttons at the end of this method pass these same numbers to OpenPanel.
            var tabs = window.AddComponent<PanelManager>();
            var generalPanel = Ui.Child(window, "General");
            // Controls and Language are created with the false flag; General is not.
            var controlsPanel = Ui.Child(window, "Controls", false);
            var languagePanel = Ui.Child(window, "Language", false);
            tabs.panels = new[] { generalPanel, controlsPanel, languagePanel }
                .Select((p, i) => new PanelManager.PanelInfo { index = i, panel = p }).ToArray();

            var general = generalPanel.AddComponent<SettingsGeneral>();
            general.onColor = Color.green;
            general.offColor = Color.red;
            // Each toggle's label starts empty and is returned so the settings component can write
            // the state into it, coloured with onColor or offColor.
            general.soundFxText = ToggleText(generalPanel, "SoundButton", general.OnOffSound);
            general.musicText = ToggleText(generalPanel, "MusicButton", general.OnOffMusic);
            general.notifText = ToggleText(generalPanel, "NotificationsButton", general.OnOffNotifications);
            general.limitFPSText = ToggleText(generalPanel, "LimitFPSButton", general.OnOffLimitFPS);
            general.volumeText = Ui.Text(generalPanel, "Volume");
            general.minusVolumeButton = Ui.Button(generalPanel, "VolumeMinus", "-");
            // Volume moves in steps of 0.1, while graphics quality and region move by one step
            // each way.
            general.minusVolumeButton.onClick.AddListener(() => general.ChangeVolume(-0.1f));
            general.plusVolumeButton = Ui.Button(generalPanel, "VolumePlus", "+");
            general.plusVolumeButton.onClick.AddListener(() => general.ChangeVolume(0.1f));
            general.graphicsText = Ui.Text(generalPanel, "Graphics");
            general.minusGraphicsButton = Ui.Button(generalPanel, "GraphicsMinus", "-");
            general.minusGraphicsButton.onClick.AddListener(() => general.ChangeQuality(-1));
            general.plusGraphicsButton = Ui.Button(generalPanel, "GraphicsPlus", "+");
            general.plusGraphicsButton.onClick.AddListener(() => general.ChangeQuality(1));
            general.RegionText = Ui.Text(generalPanel, "Region");
            general.minusRegionButton = Ui.Button(generalPanel, "RegionMinus", "-");
            general.minusRegionButton.onClick.AddListener(() => general.SelectRegion(-1));
            general.plusRegionButton = Ui.Button(generalPanel, "RegionPlus", "+");
            general.plusRegionButton.onClick.AddListener(() => general.SelectRegion(1));
            general.versionText = Ui.Text(generalPanel, "Version");
            general.logOutButton = Ui.Button(generalPanel, "LogOutButton", "Log out");
            // The log-out button is kept in a field and also wired to the method of the same name.
            general.logOutButton.onClick.AddListener(general.LogOutButton);
            Ui.Button(generalPanel, "MoreGamesButton", "More games").onClick.AddListener(general.OpenMoreGames);
            Ui.Button(generalPanel, "FacebookButton", "Facebook").onClick.AddListener(general.OpenFacebookPage);
            Ui.Button(generalPanel, "FeedbackButton", "Feedback").onClick.AddListener(general.OpenFeedback);

            var controls = controlsPanel.AddComponent<SettingsControls>();
            // The selected and unselected sprites are made here and later shared with the language
            // items.
            controls.selectSprite = Placeholder("Selected");
            controls.notSelectSprite = Placeholder("NotSelected");
            controls.selectColor = Color.white;
            controls.notSelectColor = Color.grey;
            controls.gamepadConnectedText = Ui.Text(controlsPanel, "Gamepad");
            // The panels follow the array order, Stick then Swap. Each button object is named
            // after its type, for example "StickControl".
            controls.controlPanels = new[] { ControlTypeEnum.Stick, ControlTypeEnum.Swap }.Select(type =>
            {
                var button = Ui.Button(controlsPanel, type + "Control");
                var drawable = button.gameObject.AddComponent<SettingsControlDrawable>();
                drawable.type = type;
                // The button's own Image serves as the drawable's selection sprite target.
                drawable.selectedSprite = button.GetComponent<Image>();
                drawable.captionText = Ui.Text(button.gameObject, "Caption", type.ToString());
                drawable.infoText = Ui.Text(button.gameObject, "Info");
                // SelectControl receives the enum's int value, not the item's position in this
                // array.
                button.onClick.AddListener(() => controls.SelectControl((int)type));
                return drawable;
            }).ToArray();
            controls.invertYText = ToggleText(controlsPanel, "InvertYButton", controls.SwitchInvertY);
            controls.sensetivityText = Ui.Text(controlsPanel, "Sensetivity");
            controls.minusSens = Ui.Button(controlsPanel, "SensetivityMinus", "-");
            controls.minusSens.onClick.AddListener(() => controls.ChangeSensetivity(-1));
            controls.plusSens = Ui.Button(controlsPanel, "SensetivityPlus", "+");
            controls.plusSens.onClick.AddListener(() => controls.ChangeSensetivity(1));

            var language = languagePanel.AddComponent<SettingsLanguage>();
            // The content object's transform is cast explicitly to RectTransform for the scroll
            // content.
            language.ScrollContent = (RectTransform)Ui.Child(languagePanel, "Content").transform;
            // This single item is the language row template. SettingsLanguage holds it through
            // LanguageItem.
            var item = Ui.Button(languagePanel, "LanguageItem");
            var side = item.gameObject.AddComponent<SettingsLanguageDrawable>();
            side.name = Ui.Text(item.gameObject, "Name");
            side.highlight = item.GetComponent<Image>();
            // These reuse the controls' sprites, so the controls panel has to be built before this
            // point.
            side.selectedSprite = controls.selectSprite;
            side.noSelectedSprite = controls.notSelectSprite;
            item.onClick.AddListener(side.SetLanguage);
            language.LanguageItem = item.gameObject;

            // The tabs and the menu button open their panel and fill it, as their buttons' two calls do.
            Ui.Button(window, "GeneralTab", "General").onClick.AddListener(() => { tabs.OpenPanel(0); general.OpenWindow(); });
            // Language has no fill call; only its panel is opened.
            Ui.Button(window, "ControlsTab", "Controls").onClick.AddListener(() => { tabs.OpenPanel(1); controls.OpenWindow(); });
            Ui.Button(window, "LanguageTab", "Language").onClick.AddListener(() => tabs.OpenPanel(2));
            // The main window is the single entry registered with isMain in BuildWindows.
            var main = hangarWindows.windows.First(w => w.isMain).Panel;
            // The menu button opens the window, then selects tab 0 and fills the general panel, in
            // that order, so Settings always opens on General.
            Ui.Button(main, "SettingsButton", "Settings").onClick.AddListener(() =>
            {
                hangarWindows.OpenWindow("Settings");
                tabs.OpenPanel(0);
                general.OpenWindow();
            });
        }

        /// <summary>The dialog box, as the hangar and each battle map hold it.</summary>
        static GameObject BuildMessageBox(GameObject canvas)
        {
            // The caller uses the returned root to hang the example object beside the dialog.
            var root = Ui.Child(canvas, "MessageBox");
            var box = root.AddComponent<MessageBoxManager>();
            // The dialog window itself is created with the false flag and kept as
            // mainMessageBoxObject.
            var window = Ui.Child(root, "Window", false);
            box.mainMessageBoxObject = window;
            box.captionText = Ui.Text(window, "Caption");
            Ui.Button(window, "CloseButton", "X").onClick.AddListener(box.CloseButton);

            var message = Ui.Child(window, "Message");
            box.messageInfoText = Ui.Text(message, "Text");
            // The single-price cost has both an icon and a text.
            var cost = Ui.Child(message, "Cost").AddComponent<CurrencyDrawable>();
            cost.icon = Ui.Image(cost.gameObject, "Icon");
            cost.text = Ui.Text(cost.gameObject, "Text");
            box.cost = cost;
            // In the double-price panel, the two costs get only a text, with no icon.
            box.doublePricePanel = Ui.Child(message, "DoublePrice", false);
            box.doubleCost1 = Ui.Child(box.doublePricePanel, "Cost1").AddComponent<CurrencyDrawable>();
            box.doubleCost1.text = Ui.Text(box.doubleCost1.gameObject, "Text");
            box.doubleCost2 = Ui.Child(box.doublePricePanel, "Cost2").AddComponent<CurrencyDrawable>();
            box.doubleCost2.text = Ui.Text(box.doubleCost2.gameObject, "Text");

            // The input section starts with the false flag. Its input field is not stored on the
            // manager here.
            var inputLayout = Ui.Child(window, "InputField", false);
            box.editTextInfo = Ui.Text(inputLayout, "Info");
            var input = Ui.Input(inputLayout, "Input");
            input.placeholder = Ui.Text(input.gameObject, "Placeholder");

            var reward = Ui.Child(window, "Reward", false);
            // Three reward entries, Reward0 to Reward2, are made under the reward section. None of
            // them is stored in a field; they exist only as its children.
            for (int i = 0; i < 3; i++)
            {
                var drawable = Ui.Child(reward, "Reward" + i).AddComponent<CurrencyDrawable>();
                drawable.icon = Ui.Image(drawable.gameObject, "Icon");
                drawable.text = Ui.Text(drawable.gameObject, "Text");
            }

            // Each dialog type maps to the section object that shows it. Message starts visible,
            // while the input and reward sections start with the false flag.
            box.messageBoxObjects = new[]
            {
                new MessageBoxObject { type = MessageBoxTypeEnum.Message, gameObject = message },
                new MessageBoxObject { type = MessageBoxTypeEnum.InputField, gameObject = inputLayout },
                new MessageBoxObject { type = MessageBoxTypeEnum.CurrencyReward, gameObject = reward },
            };

            var buttons = Ui.Child(window, "Buttons");
            // The OK and Cancel buttons are laid out by this grid, which the manager holds.
            box.buttonsGrid = buttons.AddComponent<GridLayoutGroup>();
            var ok = Ui.Button(buttons, "OkButton", "OK");
            ok.onClick.AddListener(box.OkButton);
            // Passing true lets the search include inactive objects. It returns the first Text
            // found under the button, which is its caption.
            box.okButtonText = ok.GetComponentInChildren<Text>(true);
            var no = Ui.Button(buttons, "NoButton", "Cancel");
            no.onClick.AddListener(box.NoButton);
            box.noButtonText = no.GetComponentInChildren<Text>(true);
            // The manager's closeButton field takes an audio clip, not a button.
            box.closeButton = Clip("Close");
            return root;
        }

        static void BuildNotifications(GameObject canvas)
        {
            var root = Ui.Child(canvas, "Notifications");
            var manager = root.AddComponent<NotificationManager>();
            // A fixed pool of three toasts, Toast0 to Toast2, is made and handed to the manager as
            // an array.
            manager.drawables = Enumerable.Range(0, 3).Select(i =>
            {
                var toast = Ui.Button(root, "Toast" + i);
                toast.gameObject.AddComponent<CanvasGroup>();
                var drawable = toast.gameObject.AddComponent<NotificationDrawable>();
                drawable.text = Ui.Text(toast.gameObject, "Text");
                // Tapping a toast calls StartHide on its own drawable.
                toast.onClick.AddListener(drawable.StartHide);
                // Each toast is deactivated only after its components and listener are in place.
                toast.gameObject.SetActive(false);
                return drawable;
            }).ToArray();
        }

        static void BuildTooltip(GameObject canvas)
        {
            var go = Ui.Child(canvas, "Tooltip");
            // The CanvasGroup sits on the same object as the Tooltip component.
            go.AddComponent<CanvasGroup>();
            var tooltip = go.AddComponent<Tooltip>();
            tooltip.lable = Ui.Text(go, "Label");
            // The ContentSizeFitter sits on the label's own object.
            tooltip.lable.gameObject.AddComponent<ContentSizeFitter>();
            Ui.Button(go, "CloseButton").onClick.AddListener(tooltip.Close);
        }

        /// <summary>A button whose label shows a setting's state; returns the label.</summary>
        static Text ToggleText(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            // The caption starts empty; the setting's component fills it with the current state.
            var button = Ui.Button(parent, name, "");
            button.onClick.AddListener(onClick);
            // Passing true means the label is found even while the button is inactive.
            return button.GetComponentInChildren<Text>(true);
        }

        /// <summary>A blank placeholder sprite.</summary>
        public static Sprite Placeholder(string name)
        {
            // Each call allocates a new 1×1 texture; nothing is cached. The rect covers the whole
            // texture and the pivot is the bottom-left corner.
            var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }
    }
}
