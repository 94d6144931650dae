// The hangar's upgrades part: UpgradesManager, the ship preview (PreviewPlayer on an EquipmentController, with
// its camera views and effects), and the ShipProfile (level track and subsystem upgrades), WindowLevelUp and Tree
// windows in the shell's window shell, with the inspector values from src/Resources/Upgrades/Hangar.json. The fleet
// slots and the Elite window are built with the shop part; the shop's blank parts (ShopUi) are shared.
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the upgrades objects from one JSON document in a set order: the manager, the ship
        /// preview, the three windows, then the buttons that open them. The buttons come last
        /// because they target windows the earlier calls created.
        /// </summary>
        static partial void BuildHangarUpgrades(GameObject canvas)
        {
            // Resources.Load returns null when Upgrades/Hangar is missing, so a missing asset
            // fails here before anything is built. Every later GetProperty also throws if its
            // section is absent from the JSON.
            var data = JsonDocument.Parse(Resources.Load<TextAsset>("Upgrades/Hangar").text).RootElement;

            var upgrades = new GameObject("UpgradesManager").AddComponent<UpgradesManager>();
            // The manager sits at the scene root, not under the canvas, and takes its values from
            // the upgradesManager section.
            Prefabs.Fill(upgrades, data.GetProperty("upgradesManager"), null);
            // The preview is built before the windows and takes its values from the preview
            // section.
            BuildPreview(data);

            // The tree's connectors scale by the canvas's reference resolution.
            if (canvas.GetComponent<CanvasScaler>() == null) canvas.AddComponent<CanvasScaler>();

            // ShipProfile and WindowLevelUp go through UpgradesWindow and are active when their
            // components are added. Tree comes straight from HangarWindow and keeps whatever state
            // the shell gave it.
            BuildShipProfileWindow(UpgradesWindow("ShipProfile"), data);
            BuildLevelUpWindow(UpgradesWindow("WindowLevelUp"));
            BuildTreeWindow(HangarWindow("Tree"), data);

            // First throws if no window in hangarWindows is marked isMain. If several are marked,
            // the first one in the list is used.
            var main = hangarWindows.windows.First(w => w.isMain).Panel;
            // The hangar tutorial's top-up comes before the profile opens and draws.
            ShopUi.Button(main, "ShipProfileButton", () => { HangarTutorialViewer.Instance.ClickToShipProfile(); hangarWindows.OpenWindow("ShipProfile"); });
            // The fleet window leads to the tree.
            ShopUi.Button(HangarWindow("Fleet"), "TreeButton", () => hangarWindows.OpenWindow("Tree"));
        }

        /// <summary>The shell's window of that name, awake from the start like the scene's windows; the shell hides it.</summary>
        static GameObject UpgradesWindow(string name)
        {
            var window = HangarWindow(name);
            // Activating before any component is added means each AddComponent in the window
            // builders runs that component's Awake at once.
            window.SetActive(true);
            return window;
        }

        /// <summary>The ship on show in the hangar, its camera views and its effects.</summary>
        static void BuildPreview(JsonElement data)
        {
            // Everything here hangs under one Preview root, so the camera and both views are
            // placed in the root's local space.
            var root = new GameObject("Preview");
            var preview = root.AddComponent<PreviewPlayer>();
            Prefabs.Fill(preview, data.GetProperty("preview"), null);

            var ship = new GameObject("Ship");
            ship.transform.SetParent(root.transform, false);
            // The equipment controller sits on a Ship child, not on the root, and the preview
            // reaches it only through preview.equipment.
            preview.equipment = ship.AddComponent<EquipmentController>();
            var sight = new GameObject("TorpedoSight");
            sight.transform.SetParent(ship.transform, false);
            // The torpedo sight is built switched off, as a child of the ship so it follows the
            // ship's transform once shown.
            sight.SetActive(false);
            preview.equipment.torpedoSight = sight;

            var camera = new GameObject("PreviewCamera");
            camera.transform.SetParent(root.transform, false);
            // The camera gets only its transform wired here. The two views below are plain empty
            // transforms, not cameras.
            camera.AddComponent<Camera>();
            preview.cameraTransform = camera.transform;
            // The views are local to the root, with the ship at its origin. The default view sits
            // 15 up and 40 back, pitched 15 degrees down. The parade view sits at (-25, 6, -25),
            // and its 45 degree yaw points it along the diagonal (25, 25) back toward the origin.
            preview.defaultView = View(root, "DefaultView", new Vector3(0, 15, -40), new Vector3(15, 0, 0));
            preview.paradeView = View(root, "ParadeView", new Vector3(-25, 6, -25), new Vector3(8, 45, 0));

            // The upgrade effect is a prefab spawned on the ship; the elite effect is switched on around it.
            var effect = new GameObject("UpgradeEffect");
            // The upgrade effect is handed to EngineLoop.MakeAsset and never parented, so unlike
            // EliteEffect it does not sit under the preview root.
            EngineLoop.MakeAsset(effect);
            preview.upgradeEffect = effect;
            preview.eliteEffect = new GameObject("EliteEffect");
            preview.eliteEffect.transform.SetParent(root.transform, false);
        }

        /// <summary>
        /// Passing false to SetParent keeps the given values as local ones, so position and angles
        /// are measured from the parent.
        /// </summary>
        static Transform View(GameObject parent, string name, Vector3 position, Vector3 euler)
        {
            var view = new GameObject(name).transform;
            view.SetParent(parent.transform, false);
            view.localPosition = position;
            view.localEulerAngles = euler;
            return view;
        }

        /// <summary>The ship's level track and what each level unlocks, with the four subsystem upgrades.</summary>
        static void BuildShipProfileWindow(GameObject window, JsonElement data)
        {
            var profile = window.AddComponent<ShipProfileViewer>();
            Prefabs.Fill(profile, data.GetProperty("shipProfile"), null);

            var ship = Ui.Child(window, "Ship");
            // ShipTile builds the whole tile; the profile keeps only its ShipItemDrawable.
            profile.shipIcon = ShopUi.ShipTile(ship).GetComponent<ShipItemDrawable>();
            profile.ShipExpText = Ui.Text(ship, "ShipExp");
            profile.FreeExpText = Ui.Text(ship, "FreeExp");
            profile.LevelText = Ui.Text(ship, "Level");
            profile.GroupNameText = Ui.Text(ship, "Group");
            var spec = Ui.Child(ship, "Specialisation");
            // ShowOnClick is set so the specialisation tooltip starts from a tap on its panel.
            var tooltip = spec.AddComponent<TooltipStarter>();
            tooltip.ShowOnClick = true;
            profile.ShipClassIcon = Ui.Image(spec, "Icon");
            profile.ClassSpecText = Ui.Text(spec, "Value");
            // The prev and next buttons call the profile's own handlers, so stepping between ships
            // stays inside ShipProfileViewer.
            profile.PrevShip = ShopUi.Button(ship, "PrevShip", profile.PrevShipButtonClick);
            profile.NextShip = ShopUi.Button(ship, "NextShip", profile.NextShipButtonClick);

            profile.ShipLevelUpPanel = Ui.Child(window, "LevelUp");
            profile.curLevelText = Ui.Text(profile.ShipLevelUpPanel, "Subsystems");
            profile.progressImage = Ui.Image(profile.ShipLevelUpPanel, "Progress");
            // The bar drawable sits on the same object as the Progress image and fills that very
            // image. Its remaining values come from progressBar.
            profile.progressBarDrawable = profile.progressImage.gameObject.AddComponent<ProgressBarDrawable>();
            profile.progressBarDrawable.fillImage = profile.progressImage;
            Prefabs.Fill(profile.progressBarDrawable, data.GetProperty("progressBar"), null);
            // Only the text's GameObject is kept, with MAX as its fixed string.
            profile.MaxLevelTextPanel = Ui.Text(window, "MaxLevel", "MAX").gameObject;
            profile.MaxLevelBotPanel = Ui.Child(window, "FullyUpgraded");

            var levels = Ui.Child(window, "Levels");
            profile.scrollRect = levels.AddComponent<ScrollRect>();
            profile.expLevelPanel = Ui.Child(levels, "List");
            // Row spacing comes from expLevelRow.spacing, the same JSON object that gives each row
            // its preferred height in LevelRow.
            profile.expLevelPanel.AddComponent<VerticalLayoutGroup>().spacing = data.GetProperty("expLevelRow").GetProperty("spacing").GetSingle();
            // The scroll rect moves the List object itself, so rows stacked under List by the
            // vertical layout make up the scrolling content.
            profile.scrollRect.content = profile.expLevelPanel.GetComponent<RectTransform>();
            // levelUiItem is a template built once at the scene root; it is not placed under the
            // list.
            profile.levelUiItem = LevelRow(data);

            // The profile and the upgrade viewer share one stat viewer, one actions panel and one
            // buy button. These are the same objects, not copies.
            var upgradeViewer = BuildUpgrades(window, profile, data);
            profile.characteristicViewer = upgradeViewer.characteristicViewer;
            profile.actionsPanel = upgradeViewer.actionsPanel;
            profile.actionsPanelText = Ui.Text(window, "ActionsText");
            profile.BuySoftButton = upgradeViewer.buyButton;
            // Find with a plain name looks only at direct children, so the shell's window must
            // already have a BackButton child. Otherwise GetComponent is called on null and
            // throws.
            profile.CloseButton = window.transform.Find("BackButton").GetComponent<Button>();
        }

        /// <summary>The level row prefab: level number, unlocks, reached mark; its LayoutElement gives the row height.</summary>
        static ExpLevelUI LevelRow(JsonElement data)
        {
            // The row is created with a RectTransform from the start, so it can take part in UI
            // layout once placed.
            var row = new GameObject("LevelRow", typeof(RectTransform));
            var ui = row.AddComponent<ExpLevelUI>();
            Prefabs.Fill(ui, data.GetProperty("expLevel"), null);
            // The preferred height comes from expLevelRow.preferredHeight. The LayoutElement is
            // looked up here, not added.
            row.GetComponent<LayoutElement>().preferredHeight = data.GetProperty("expLevelRow").GetProperty("preferredHeight").GetSingle();
            ui.background = row.AddComponent<Image>();
            ui.levelText = Ui.Text(row, "Level");
            ui.desc = Ui.Text(row, "Unlocks");
            ui.reachedMark = Ui.Child(row, "Reached");
            // The row goes to EngineLoop.MakeAsset only after all its children exist, so it is
            // handed over whole.
            EngineLoop.MakeAsset(row);
            return ui;
        }

        /// <summary>The subsystem cards, the chosen one's stat before and after, its prices and the buy button.</summary>
        static UpgradeViewer BuildUpgrades(GameObject window, ShipProfileViewer profile, JsonElement data)
        {
            var root = Ui.Child(window, "Upgrades");
            var viewer = root.AddComponent<UpgradeViewer>();
            Prefabs.Fill(viewer, data.GetProperty("upgradeViewer"), null);
            viewer.windowObject = window;

            var cards = Ui.Child(root, "Subsystems");
            // Range(1, 4) yields 1 to 4, so the cards are Subsystem1 to Subsystem4. ToArray runs
            // the Select once; the lazy query would otherwise build a fresh set of cards on each
            // enumeration.
            viewer.upgradeDrawables = Enumerable.Range(1, 4).Select(i =>
            {
                var button = Ui.Button(cards, "Subsystem" + i);
                var card = button.gameObject.AddComponent<UpgradeDrawable>();
                card.panelImage = button.GetComponent<Image>();
                card.iconImage = Ui.Image(button.gameObject, "Icon");
                card.nameText = Ui.Text(button.gameObject, "Name");
                card.descText = Ui.Text(button.gameObject, "Description");
                card.progressImage = Ui.Image(button.gameObject, "Progress");
                card.selected = ShopUi.Sprite("subsystem_selected");
                card.notSelected = ShopUi.Sprite("subsystem");
                // A click calls the card's Select. The viewer knows the cards only through the
                // upgradeDrawables array.
                button.onClick.AddListener(card.Select);
                return card;
            }).ToArray();

            // new CharacteristicsEnum[1] is passed as the params array itself, so exactly one stat
            // row is built, holding the enum's default value.
            viewer.characteristicViewer = StatRows(root, new CharacteristicsEnum[1]);
            viewer.labelText = Ui.Text(root, "Label");
            viewer.maxLevelText = Ui.Text(root, "MaxLevel");
            viewer.actionsPanel = Ui.Child(root, "Actions");
            viewer.ExpUpgradeCostText = Ui.Text(viewer.actionsPanel, "ExpCost");
            viewer.SoftUpgradeCostText = Ui.Text(viewer.actionsPanel, "SoftCost");
            // The buy button calls the viewer's BuyCurrentUpgrade. The profile keeps this same
            // button as BuySoftButton.
            viewer.buyButton = ShopUi.Button(viewer.actionsPanel, "Buy", viewer.BuyCurrentUpgrade);
            viewer.upgradeTimeLeftText = Ui.Text(viewer.actionsPanel, "TimeLeft");
            viewer.currencyDrawable = ShopUi.Currency(viewer.actionsPanel, "Accelerate");

            // The buy path closes the hangar's drop-down menus before it opens the store.
            var menus = Object.FindObjectsOfType<DropDownMenuViewer>(true);
            // Passing true makes FindObjectsOfType include inactive objects. This takes the first
            // region switcher whose dropRegionMenu is set, or null when there is none.
            var regions = Object.FindObjectsOfType<RegionSwitcherViewer>(true).Select(r => r.dropRegionMenu).FirstOrDefault(m => m != null);
            // With no region switcher in the scene, a fallback RegionsMenu is built under the
            // upgrades root.
            viewer.dropDownMenuViewerRegions = regions ?? DropDownMenu(root, "RegionsMenu");
            // The general menu is the first found menu other than the region menu. The menus list
            // was collected before any fallback was built, so a fallback RegionsMenu can never be
            // picked here. For example, if the scene's only menu is the region switcher's, it is
            // filtered out and a fallback Menu is built.
            viewer.dropDownMenuViewer = menus.FirstOrDefault(m => m != viewer.dropDownMenuViewerRegions) ?? DropDownMenu(root, "Menu");
            return viewer;
        }

        /// <summary>
        /// The menu's object, canvas group and rect transform all sit on the one child object this
        /// creates.
        /// </summary>
        static DropDownMenuViewer DropDownMenu(GameObject parent, string name)
        {
            var menu = Ui.Child(parent, name, false);
            var viewer = menu.AddComponent<DropDownMenuViewer>();
            viewer.menuObject = menu;
            viewer.menuCanvas = menu.AddComponent<CanvasGroup>();
            viewer.panelTransform = menu.GetComponent<RectTransform>();
            return viewer;
        }

        /// <summary>Stat rows that show their stat's description when tapped.</summary>
        static CharacteristicViewer StatRows(GameObject parent, params CharacteristicsEnum[] stats)
        {
            var viewer = ShopUi.Characteristics(parent, stats);
            // Each stat counter gets a bare Button, with no listener added here.
            foreach (var counter in viewer.counters) counter.gameObject.AddComponent<Button>();
            return viewer;
        }

        /// <summary>The level-up announcement: the new level, what it brings, and a ship it unlocks.</summary>
        static void BuildLevelUpWindow(GameObject window)
        {
            // ShipLevelUpWindow points at the window this component sits on. The Animator is added
            // with no controller set here.
            var levelUp = window.AddComponent<ShipLevelUp>();
            levelUp.ShipLevelUpWindow = window;
            levelUp.animator = window.AddComponent<Animator>();
            levelUp.LevelText = Ui.Text(window, "Level");
            levelUp.newEquipPanel = Ui.Child(window, "NewEquipment", false);
            levelUp.NewEquipText = Ui.Text(levelUp.newEquipPanel, "Text");
            levelUp.newShipPanel = Ui.Child(window, "NewShip", false);
            levelUp.ShipDrawable = ShopUi.ShipTile(levelUp.newShipPanel).GetComponent<ShipItemDrawable>();
            // Each panel holds the button that leads onward from it: ToArtillery under
            // NewEquipment, ToFleet under NewShip.
            ShopUi.Button(levelUp.newEquipPanel, "ToArtillery", levelUp.ToEquipWindow);
            ShopUi.Button(levelUp.newShipPanel, "ToFleet", levelUp.ToFleetWindow);
            ShopUi.Button(window, "Close", levelUp.CloseLevelUpWindow);
        }

        /// <summary>The research tree: a branch template with its bar and connector, a ship leaf template, the chosen ship.</summary>
        static void BuildTreeWindow(GameObject window, JsonElement data)
        {
            // The tree takes its values from the tree section. Its window is not force-activated
            // like the profile and level-up windows.
            var tree = window.AddComponent<TreeViewer>();
            Prefabs.Fill(tree, data.GetProperty("tree"), null);
            tree.window = window;
            // tree.viewport is the Content child and also the scroll rect's content, so whatever
            // sits under it scrolls.
            var scroll = Ui.Child(window, "Scroll").AddComponent<ScrollRect>();
            tree.viewport = Ui.Child(scroll.gameObject, "Content");
            scroll.content = tree.viewport.GetComponent<RectTransform>();

            var templates = Ui.Child(window, "Templates");
            // The branch and leaf templates sit under a Templates child of the window, apart from
            // the scrolling content.
            tree.defaultBranch = TreeBranchTemplate(templates, data);
            tree.defaultLeaf = TreeLeafTemplate(templates, data);

            var chosen = Ui.Child(window, "Selected");
            tree.shipPreview = ShopUi.ShipTile(chosen).GetComponent<ShipItemDrawable>();
            tree.className = Ui.Text(chosen, "Branch");
            tree.classSubName = Ui.Text(chosen, "Subtitle");
            tree.classDesc = Ui.Text(chosen, "Description");
            // Unlike the upgrade viewer's single row, the chosen ship shows four stat rows, in
            // this order.
            tree.characteristicViewer = StatRows(chosen, CharacteristicsEnum.Health, CharacteristicsEnum.Speed, CharacteristicsEnum.TurnSpeed, CharacteristicsEnum.RadarRadius);
            ShopUi.Button(window, "ToShop", tree.ToShop);
            ShopUi.Button(window, "Close", tree.Close);
        }

        static TreeBranch TreeBranchTemplate(GameObject parent, JsonElement data)
        {
            var go = Ui.Child(parent, "Branch");
            // treeBranchSize is read as an object with x and y through Vector2Of.
            go.GetComponent<RectTransform>().sizeDelta = Vector2Of(data.GetProperty("treeBranchSize"));
            var branch = go.AddComponent<TreeBranch>();
            Prefabs.Fill(branch, data.GetProperty("treeBranch"), null);
            branch.namePanel = Ui.Child(go, "NamePanel");
            // The name text is created under NamePanel, but no reference to it is kept here.
            Ui.Text(branch.namePanel, "Name");
            branch.background = Ui.Image(go, "Background");
            // The progress bar is added on the Progress image's object and fills that same image.
            branch.progressBar = Ui.Image(go, "Progress").gameObject.AddComponent<ProgressBarDrawable>();
            branch.progressBar.fillImage = branch.progressBar.GetComponent<Image>();
            branch.progressBarText = Ui.Text(go, "ProgressText");

            var connector = Ui.Child(go, "Connector");
            branch.connector = connector.AddComponent<UILineConnector>();
            // The five points, Point1 to Point5, each with an Arrow image under it, make up the
            // connector's transforms. ToArray fixes their order, so indexes 0 and 4 below are the
            // first and last point.
            branch.connector.transforms = Enumerable.Range(1, 5).Select(i =>
            {
                var point = Ui.Child(connector, "Point" + i);
                Ui.Image(point, "Arrow");
                return point.GetComponent<RectTransform>();
            }).ToArray();
            // GetComponentInChildren also checks the point itself, so this is the first Image on
            // or under Point1. The end arrow is found the same way on Point5.
            branch.connectArrowStart = branch.connector.transforms[0].GetComponentInChildren<Image>();
            branch.connectArrowEnd = branch.connector.transforms[4].GetComponentInChildren<Image>();
            branch.lockedConnectSprite = ShopUi.Sprite("connect_locked");
            branch.unlockedConnectSprite = ShopUi.Sprite("connect_unlocked");
            return branch;
        }

        static TreeDrawable TreeLeafTemplate(GameObject parent, JsonElement data)
        {
            var button = Ui.Button(parent, "Leaf");
            // The leaf size comes from treeLeafSize, read the same way as the branch size.
            button.GetComponent<RectTransform>().sizeDelta = Vector2Of(data.GetProperty("treeLeafSize"));
            var leaf = button.gameObject.AddComponent<TreeDrawable>();
            Prefabs.Fill(leaf, data.GetProperty("treeLeaf"), null);
            var go = leaf.gameObject;
            leaf.shipDrawable = ShopUi.ShipTile(go).GetComponent<ShipItemDrawable>();
            leaf.specPanel = Ui.Child(go, "Spec");
            leaf.specText = Ui.Text(leaf.specPanel, "Value");
            leaf.topArrow = Ui.Child(go, "TopArrow");
            leaf.topArrowLocked = Ui.Child(leaf.topArrow, "Locked");
            leaf.topArrowUnlocked = Ui.Child(leaf.topArrow, "Unlocked");
            leaf.downArrow = Ui.Child(go, "DownArrow");
            leaf.startArrow = Ui.Child(go, "StartArrow");
            leaf.buyedPanel = Ui.Child(go, "Owned");
            leaf.notBuyedPanel = Ui.Child(go, "NotOwned");
            // Only the Frame image is listed as colourable.
            leaf.colorableImages = new[] { Ui.Image(go, "Frame") };
            leaf.selected = Ui.Image(go, "Selected");
            button.onClick.AddListener(leaf.SelectButton);
            return leaf;
        }

        /// <summary>
        /// Reads an object with numeric x and y; for example, x 300 and y 120 give (300, 120). A
        /// missing key or a non-number value throws.
        /// </summary>
        static Vector2 Vector2Of(JsonElement e) => new Vector2(e.GetProperty("x").GetSingle(), e.GetProperty("y").GetSingle());
    }
}
