// The hangar's shop part: the item catalogue (prefabs from src/Resources/Shop/Items), InventoryManager,
// ShopManager and ShipSlotManager with their data (src/Resources/Shop/Shop.json), the fleet slots, and the
// Fleet, Artillery, Customize, PhotoMode and Elite windows with what their viewers need.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>Registers the catalogue's prefabs ("Shop/Items/&lt;id&gt;") once; other scenes and data may refer to them.</summary>
        public static void LoadShopCatalogue()
        {
            // The presence of one known ship prefab stands for the whole catalogue, so later calls
            // return at once and the tagging below runs only once.
            if (Resources.Load<GameObject>("Shop/Items/ship_dd1") != null) return;
            // The catalogue is loaded from four folders: upgrades, weapons, customization items
            // and ships.
            var prefabs = Prefabs.Load("Shop/Items/Upgrades", "Shop/Items/Weapons", "Shop/Items/Customize", "Shop/Items/Ships");
            // The flag and signal mounts of the ship models are tagged transforms; their specs name them.
            foreach (var ship in prefabs.Where(p => p.GetComponent<ShipInventoryItem>() != null))
                foreach (var point in ship.GetComponentsInChildren<Transform>(true))
                    foreach (var tag in new[] { "FlagMountPoint", "SignalMountPoint" })
                        if (point.name.StartsWith(tag)) point.gameObject.tag = tag;
        }

        static partial void BuildHangarShop(GameObject canvas)
        {
            // The catalogue must be registered first, because the start items below are resolved
            // by loading "Shop/Items/<id>".
            LoadShopCatalogue();
            // Shop.json is parsed once here, and its "shop", "inventory" and "startItems"
            // properties feed the three managers.
            var data = JsonDocument.Parse(Resources.Load<TextAsset>("Shop/Shop").text).RootElement;

            // ShopManager wakes first: InventoryManager.Awake grants the starter ships with their shop fit-out.
            var shop = new GameObject("ShopManager").AddComponent<ShopManager>();
            // The manager's fields are filled from the "shop" object in the JSON.
            Prefabs.Fill(shop, data.GetProperty("shop"), null);

            var inventory = new GameObject("InventoryManager").AddComponent<InventoryManager>();
            // The inventory's fields come from the "inventory" object.
            Prefabs.Fill(inventory, data.GetProperty("inventory"), null);
            // Each start id is turned into the prefab's InventoryItem with the values 1 and 1. If
            // an id names no catalogue prefab, Resources.Load returns null and the GetComponent
            // call throws.
            inventory.startItems = data.GetProperty("startItems").EnumerateArray()
                .Select(id => new InventoryInfoItem(Resources.Load<GameObject>("Shop/Items/" + id.GetString()).GetComponent<InventoryItem>(), 1, 1))
                .ToArray();
            // The player's items start as an empty list.
            inventory.playerItems = new List<InventoryInfoItem>();

            // The three slots here match the three slot drawables BuildShipSlots makes, where
            // index 2 is the premium slot.
            new GameObject("ShipSlotManager").AddComponent<ShipSlotManager>().slotsCount = 3;

            // The windows are the shell's; they are awake from the start, as the scene's windows are, and the
            // window shell hides them.
            BuildFleetWindow(ShopWindow("Fleet"));
            // The remaining shop windows are built the same way as Fleet: each is fetched and
            // activated first, then filled.
            BuildArtilleryWindow(ShopWindow("Artillery"));
            BuildCustomizeWindow(ShopWindow("Customize"));
            BuildPhotoModeWindow(ShopWindow("PhotoMode"));
            BuildEliteWindow(ShopWindow("Elite"));

            // The main window is the isMain entry registered by BuildWindows.
            var main = hangarWindows.windows.First(w => w.isMain).Panel;
            BuildShipSlots(main);
            // Because a foreach variable is fresh on each pass, each lambda keeps its own name:
            // FleetButton opens "Fleet", ArtilleryButton opens "Artillery", and so on.
            foreach (var name in new[] { "Fleet", "Artillery", "Customize" })
                ShopUi.Button(main, name + "Button", () => hangarWindows.OpenWindow(name));
        }

        static GameObject ShopWindow(string name)
        {
            // All five names are in HangarWindowNames, so this returns the panel BuildWindows
            // made. It relies on hangarWindows already being set.
            var window = HangarWindow(name);
            // The panel is activated after it was created with the false flag, so its components
            // are built while the object is active.
            window.SetActive(true);
            return window;
        }

        /// <summary>The fleet row of the hangar: three slots, the last one for premium players.</summary>
        static void BuildShipSlots(GameObject main)
        {
            // The slot row sits on the main window.
            var root = Ui.Child(main, "ShipSlots");
            var viewer = root.AddComponent<ShipSlotViewer>();
            viewer.slotNameText = Ui.Text(root, "SlotName");
            viewer.slotItemName = Ui.Text(root, "SlotShip");
            // The selected, unselected and premium frames are 4×4 placeholder sprites.
            viewer.selectedSprite = ShopUi.Sprite("slot_selected");
            viewer.notSelectedSprite = ShopUi.Sprite("slot");
            viewer.premiumSlotSprite = ShopUi.Sprite("slot_premium");
            viewer.drawables = new ShipSlotDrawable[3];
            for (int i = 0; i < 3; i++)
            {
                // The drawable is stored in the viewer's array at the same index used to build it.
                var slot = viewer.drawables[i] = ShipSlot<ShipSlotDrawable>(root, i);
                // In the hangar a slot's elite progress is the button to the Elite window.
                slot.elitePanel.AddComponent<Button>().onClick.AddListener(slot.SelectElite);
            }
        }

        /// <summary>One of the three fleet slots (the third is the premium one), as the hangar and the respawn map show them.</summary>
        static T ShipSlot<T>(GameObject parent, int i) where T : ShipSlotDrawable
        {
            // Slot object names start at 1: i = 0 gives "Slot1", and i = 2 gives "Slot3".
            var button = Ui.Button(parent, "Slot" + (i + 1));
            var slot = button.gameObject.AddComponent<T>();
            // Only index 2 is marked premium, so callers pass 0 to 2.
            slot.isPremiumSlot = i == 2;
            slot.panelImage = button.GetComponent<Image>();
            slot.flagImage = Ui.Image(button.gameObject, "Nation");
            slot.iconImage = Ui.Image(button.gameObject, "Icon");
            slot.shipClassIcon = Ui.Image(button.gameObject, "Class");
            slot.shipClassEliteIcon = Ui.Image(button.gameObject, "ClassElite");
            slot.itemNameText = Ui.Text(button.gameObject, "Name");
            slot.levelUp = Ui.Image(button.gameObject, "LevelUp");
            // Only the GameObject of the "EMPTY" label is kept.
            slot.empty = Ui.Text(button.gameObject, "Empty", "EMPTY").gameObject;
            // The elite panel is a plain child here; BuildShipSlots adds the Button on it for the
            // hangar.
            slot.elitePanel = Ui.Child(button.gameObject, "Elite");
            slot.elitePercent = Ui.Text(slot.elitePanel, "Percent");
            // Tapping the slot calls Select on the drawable just added.
            button.onClick.AddListener(slot.Select);
            return slot;
        }

        static void BuildFleetWindow(GameObject window)
        {
            // The list of ship drawables starts empty.
            var viewer = window.AddComponent<ShopShipsViewer>();
            viewer.shipDrawables = new List<ShipItemDrawable>();
            // The tab values are the ones handed to SelectCurrentType and are also the
            // PanelManager indices. "My" is -2 and "All" is -1, followed by the three class values
            // 0, 1 and 2.
            var tabs = ShopUi.Tabs(window, new[] { ("My", -2), ("All", -1), ("Destroyers", 0), ("Cruisers", 1), ("Battleships", 2) }, viewer.SelectCurrentType);
            viewer.panelManager = tabs;
            // The Fleet window shows four stats, in this order: health, speed, turn speed and
            // radar radius.
            ShopUi.ShopParts(window, viewer, ShopUi.ShipTile, ShopUi.Characteristics(window, CharacteristicsEnum.Health, CharacteristicsEnum.Speed, CharacteristicsEnum.TurnSpeed, CharacteristicsEnum.RadarRadius));
            viewer.classHint = Ui.Text(window, "ClassHint");
            viewer.className = Ui.Text(window, "ClassName");
            var weapons = Ui.Child(window, "Weapons");
            // Nine labels cover three weapon slots with three fields each. i / 3 + 1 gives the
            // slot and i % 3 gives the field, so i = 4 is "Slot2Mounts" and i = 8 is "Slot3Slot".
            viewer.weaponInfos = Enumerable.Range(0, 9).Select(i => Ui.Text(weapons, "Slot" + (i / 3 + 1) + new[] { "Type", "Mounts", "Slot" }[i % 3])).ToArray();
            // Spec levels get an empty array, not a list of labels.
            viewer.specLevels = new Text[0];
            viewer.slotName = Ui.Text(window, "SlotName");

            viewer.buyedPanel = Ui.Child(window, "Bought");
            // These jump buttons open windows through
            // SingletonObject<MainMenuWindowsBase>.Instance rather than through the hangarWindows
            // field. Only each button's Image is stored.
            viewer.gotoEvolutionBtn = ShopUi.Button(viewer.buyedPanel, "Evolution", () => SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("ShipProfile")).GetComponent<Image>();
            viewer.gotoEquipBtn = ShopUi.Button(viewer.buyedPanel, "Artillery", () => SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Artillery")).GetComponent<Image>();
            viewer.gotoLookBtn = ShopUi.Button(viewer.buyedPanel, "Customize", () => SingletonObject<MainMenuWindowsBase>.Instance.OpenWindow("Customize")).GetComponent<Image>();
            // Each jump button has a normal and an elite sprite; all of them are placeholders.
            viewer.gotoEvolutionSpriteNormal = ShopUi.Sprite("evolution");
            viewer.gotoEvolutionSpriteElit = ShopUi.Sprite("evolution_elite");
            viewer.gotoEquipSpriteNormal = ShopUi.Sprite("equip");
            viewer.gotoEquipSpriteElit = ShopUi.Sprite("equip_elite");
            viewer.gotoLookSpriteNormal = ShopUi.Sprite("look");
            viewer.gotoLookSpriteElit = ShopUi.Sprite("look_elite");
            viewer.eliteProgressText = Ui.Text(viewer.buyedPanel, "EliteProgress");
            // The elite button is wired to the viewer's ShowEliteMessage, not to the Elite window.
            ShopUi.Button(viewer.buyedPanel, "Elite", viewer.ShowEliteMessage);
            ShopUi.Button(window, "Close", viewer.Close);
        }

        static void BuildArtilleryWindow(GameObject window)
        {
            var viewer = window.AddComponent<ShopWeaponsViewer>();
            viewer.drawables = new List<WeaponItemDrawable>();
            // Each slot tab's value is also its PanelManager index: Slot1 is 0, Slot2 is 1, Slot3
            // is 2.
            viewer.panelManager = ShopUi.Tabs(window, new[] { ("Slot1", 0), ("Slot2", 1), ("Slot3", 2) }, viewer.SelectCurrentType);
            // This finds the tab buttons under the "Tabs" child that ShopUi.Tabs just made, by
            // their tab names, so it must run after Tabs. A missing name would make Find return
            // null.
            viewer.slotsHeaders = new[] { "Slot1", "Slot2", "Slot3" }.Select(t => Ui.Text(window.transform.Find("Tabs/" + t).gameObject, "Header")).ToArray();
            // Eight stat rows are made, all starting at the default enum value.
            ShopUi.ShopParts(window, viewer, ShopUi.WeaponTile, ShopUi.Characteristics(window, new CharacteristicsEnum[8]));
            viewer.barrelsInfo = Ui.Text(window, "Barrels");

            viewer.buyedPanel = Ui.Child(window, "Bought");
            viewer.curLevelText = Ui.Text(viewer.buyedPanel, "Level");
            var upgrade = Ui.Child(viewer.buyedPanel, "Upgrade").AddComponent<UpgradeDrawable>();
            // The upgrade's panel Image is added to its own object instead of to a child.
            upgrade.panelImage = upgrade.gameObject.AddComponent<Image>();
            upgrade.iconImage = Ui.Image(upgrade.gameObject, "Icon");
            upgrade.nameText = Ui.Text(upgrade.gameObject, "Name");
            upgrade.descText = Ui.Text(upgrade.gameObject, "Description");
            upgrade.progressImage = Ui.Image(upgrade.gameObject, "Progress");
            viewer.weaponUpgrade = upgrade;

            viewer.upgradePanel = Ui.Child(window, "UpgradePanel");
            viewer.nextLevelText = Ui.Text(viewer.upgradePanel, "NextLevel");
            viewer.upgradePriceText = Ui.Text(viewer.upgradePanel, "Price");
            viewer.maxLevelText = Ui.Text(viewer.upgradePanel, "MaxLevel");
            // The upgrade button calls StartUpgrade on the viewer.
            ShopUi.Button(viewer.upgradePanel, "UpgradeButton", viewer.StartUpgrade);
            ShopUi.Button(window, "Close", viewer.Close);
        }

        static void BuildCustomizeWindow(GameObject window)
        {
            var viewer = window.AddComponent<ShopCustomizeViewer>();
            // The drawable list uses the base item type, because each customization kind shares
            // the same tile.
            viewer.drawables = new List<BaseItemDrawable>();
            // The tab values are the ItemTypeEnum ints of the four kinds.
            viewer.panelManager = ShopUi.Tabs(window, new[] { ("Camo", (int)ItemTypeEnum.Camo), ("Horn", (int)ItemTypeEnum.Horn), ("Flag", (int)ItemTypeEnum.Flag), ("Signal", (int)ItemTypeEnum.Signal) }, viewer.SelectCurrentType);
            viewer.descriptionText = Ui.Text(window, "Description");
            viewer.statsPanel = Ui.Child(window, "Stats");
            // Three stat rows are made inside the stats panel instead of directly under the
            // window.
            ShopUi.ShopParts(window, viewer, ShopUi.CamoTile, ShopUi.Characteristics(viewer.statsPanel, new CharacteristicsEnum[3]));
            viewer.playSoundPanel = Ui.Child(window, "PlaySound");
            ShopUi.Button(viewer.playSoundPanel, "Play", viewer.PlaySound);
            // No click action is passed, so the resource amount is a plain child and cannot be
            // tapped.
            viewer.resourceCurrency = ShopUi.Currency(window, "Resource");
            ShopUi.Button(window, "Close", viewer.Close);
        }

        /// <summary>The window shown after a ship is bought: captain and ship.</summary>
        static void BuildPhotoModeWindow(GameObject window)
        {
            var photo = window.AddComponent<PhotoMode>();
            photo.rankIcon = Ui.Image(window, "RankIcon");
            photo.playerNameText = Ui.Text(window, "PlayerName");
            photo.playerRankText = Ui.Text(window, "PlayerRank");
            photo.shipNameText = Ui.Text(window, "ShipName");
            photo.shipClassText = Ui.Text(window, "ShipClass");
            photo.hastagText = Ui.Text(window, "Hashtag");
            photo.eliteMessage = Ui.Child(window, "EliteMessage");
            var buttons = Ui.Child(window, "Buttons");
            ShopUi.Button(buttons, "Screenshot", photo.OnClickScreenshot);
            ShopUi.Button(buttons, "Close", photo.Close);
            // Only the buttons row is listed for hiding; the one-way list starts empty.
            photo.HideElementsList = new List<GameObject> { buttons };
            photo.OneWayHideElementsList = new List<GameObject>();
        }

        /// <summary>The ship's elite progress: its three weapons, camouflage, horn and flag.</summary>
        static void BuildEliteWindow(GameObject window)
        {
            var elite = window.AddComponent<EliteViewer>();
            var items = Ui.Child(window, "Items");
            // The six element names give the order of the slot buttons under Items.
            foreach (var name in new[] { "Weapon1", "Weapon2", "Weapon3", "Camo", "Horn", "Flag" })
            {
                var button = Ui.Button(items, name);
                // The slot drawables are not stored on the viewer; it gets only their parent panel
                // through slotPanels.
                var slot = button.gameObject.AddComponent<InventoryItemDrawable>();
                slot.itemIcon = Ui.Image(button.gameObject, "Icon");
                slot.itemText = Ui.Text(button.gameObject, "Text");
                slot.completed = Ui.Child(button.gameObject, "Completed");
                button.onClick.AddListener(slot.SelectButton);
            }
            // The viewer receives a single panel that holds all six slots.
            elite.slotPanels = new[] { items };
            elite.emptyIcon = ShopUi.Sprite("empty");
            elite.titleText = Ui.Text(window, "Title");
            elite.subsystemPanel = Ui.Child(window, "Subsystems");
            elite.progressbarImage = Ui.Image(elite.subsystemPanel, "Progress");
            elite.progressbarText = Ui.Text(elite.subsystemPanel, "ProgressText");
            // The subsystems button sits inside its panel, next to the progress bar.
            ShopUi.Button(elite.subsystemPanel, "Open", elite.OnSubsystemsClick);
            elite.bonusPanel = Ui.Child(window, "Bonus");
            elite.congratulationPanel = Ui.Child(window, "Congratulation");
            ShopUi.Button(window, "Preview", elite.OnPreviewClick);
            ShopUi.Button(window, "Close", elite.OnCloseClick);
        }

        /// <summary>Blank parts the shop windows share.</summary>
        static class ShopUi
        {
            public static Sprite Sprite(string name)
            {
                // Each call allocates a new 4×4 texture with a centred pivot, unlike the class's
                // 1×1 Placeholder, which has a bottom-left pivot.
                var sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return sprite;
            }

            public static Button Button(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
            {
                // This is Ui.Button with no caption, plus one listener.
                var button = Ui.Button(parent, name);
                button.onClick.AddListener(onClick);
                return button;
            }

            /// <summary>Tab buttons calling select with their value, and a PanelManager lighting the chosen tab's mark.</summary>
            public static PanelManager Tabs(GameObject window, (string name, int value)[] tabs, System.Action<int> select)
            {
                // The root must be named "Tabs", because the artillery window looks its headers up
                // under "Tabs/<name>".
                var root = Ui.Child(window, "Tabs");
                var panels = root.AddComponent<PanelManager>();
                panels.panels = tabs.Select(t =>
                {
                    // Each lambda captures its own tuple, so every button calls select with its
                    // own value.
                    var button = Button(root, t.name, () => select(t.value));
                    // The index is the tab's value, not its position, so the Fleet tabs get -2,
                    // -1, 0, 1 and 2. Each tab's "On" mark is created with the false flag.
                    return new PanelManager.PanelInfo { index = t.value, panel = Ui.Child(button.gameObject, "On", false) };
                }).ToArray();
                return panels;
            }

            /// <summary>An amount with its currency icon, tappable when it is a price.</summary>
            public static CurrencyDrawable Currency(GameObject parent, string name, UnityEngine.Events.UnityAction onClick = null)
            {
                // With a click action the amount becomes a button; otherwise it is a plain child.
                var go = onClick != null ? Button(parent, name, onClick).gameObject : Ui.Child(parent, name);
                var drawable = go.AddComponent<CurrencyDrawable>();
                drawable.icon = Ui.Image(go, "Icon");
                drawable.text = Ui.Text(go, "Amount");
                return drawable;
            }

            /// <summary>Stat rows; a blank stat (the first value) is set by the viewer as it fills them.</summary>
            public static CharacteristicViewer Characteristics(GameObject parent, params CharacteristicsEnum[] stats)
            {
                // The root object and its parentObject transform both hold the rows.
                var root = Ui.Child(parent, "Characteristics");
                var viewer = root.AddComponent<CharacteristicViewer>();
                viewer.nameText = Ui.Text(root, "Name");
                viewer.parentObject = root.transform;
                viewer.counters = stats.Select((stat, i) =>
                {
                    // Rows are numbered from 1: the first stat is "Stat1".
                    var row = Ui.Child(root, "Stat" + (i + 1));
                    var counter = row.AddComponent<CharacteristicCounter>();
                    counter.characteristics = stat;
                    counter.title = Ui.Text(row, "Title");
                    // The current and next values both start at "0" and carry IntLerpLabel on
                    // their text objects.
                    counter.currentValue = Ui.Text(row, "Current", "0").gameObject.AddComponent<IntLerpLabel>();
                    counter.nextValue = Ui.Text(row, "Value", "0").gameObject.AddComponent<IntLerpLabel>();
                    counter.arrowImage = Ui.Image(row, "Arrow");
                    return counter;
                }).ToArray();
                return viewer;
            }

            /// <summary>The list with its hidden tile template, the stats, and the price and requirement panel.</summary>
            public static void ShopParts(GameObject window, BaseShopViewer viewer, System.Func<GameObject, GameObject> tile, CharacteristicViewer stats)
            {
                // A mono clip of 4410 samples at 44100 Hz, which is 0.1 s long. No sample data is
                // set here.
                viewer.itemRecived = AudioClip.Create("item_received", 4410, 1, 44100, false);
                viewer.characteristicViewer = stats;
                var content = Ui.Child(window, "Content");
                viewer.content = content.GetComponent<RectTransform>();
                // The template tile is built inside the content object by the given factory, then
                // deactivated only after all its parts exist.
                viewer.drawablePrefab = tile(content);
                viewer.drawablePrefab.SetActive(false);

                viewer.buyButtonsPanel = Ui.Child(window, "BuyButtons");
                // The soft and hard prices are tappable and wired to the viewer's two buy methods.
                viewer.softPrice = Currency(viewer.buyButtonsPanel, "SoftPrice", viewer.BuySoftButton);
                viewer.hardPrice = Currency(viewer.buyButtonsPanel, "HardPrice", viewer.BuyHardButton);
                // IAP bonuses get an empty array.
                viewer.iapBonuses = new CurrencyDrawable[0];
                viewer.rankIcon = Ui.Image(window, "RankIcon");
                viewer.rankValue = Ui.Text(window, "RankValue");
                viewer.unlockHint = Ui.Text(window, "UnlockHint");
                // The requirement is shown as an amount with no click action.
                viewer.requirement = Currency(window, "Requirement");
                viewer.ChestButtonPanel = Ui.Child(window, "FromChest");
            }

            static T Tile<T>(GameObject content, string name) where T : BaseItemDrawable
            {
                // Each tile is a button under the content object. The generic parameter picks the
                // drawable type that the subclass tiles extend.
                var button = Ui.Button(content, name);
                var tile = button.gameObject.AddComponent<T>();
                tile.itemIcon = Ui.Image(button.gameObject, "Icon");
                tile.itemNameTet = Ui.Text(button.gameObject, "Name");
                tile.requiredLevelText = Ui.Text(button.gameObject, "Required");
                tile.selectImage = Ui.Image(button.gameObject, "Selected");
                tile.defaultColor = Color.white;
                // The tile is white by default and yellow when selected.
                tile.selectedColor = Color.yellow;
                tile.lockedImage = Ui.Image(button.gameObject, "Locked");
                tile.unlockedImage = Ui.Image(button.gameObject, "Unlocked");
                // Tapping a tile calls SelectButton on its drawable.
                button.onClick.AddListener(tile.SelectButton);
                return tile;
            }

            public static GameObject ShipTile(GameObject content)
            {
                var tile = Tile<ShipItemDrawable>(content, "ShipTile");
                var go = tile.gameObject;
                tile.nationImage = Ui.Image(go, "Nation");
                tile.techLevelPanel = Ui.Child(go, "TechLevel");
                tile.techLevelText = Ui.Text(tile.techLevelPanel, "Value");
                tile.shipClassText = Ui.Text(go, "Class");
                tile.shipClassIcon = Ui.Image(go, "ClassIcon");
                tile.shipClassIconElite = Ui.Image(go, "ClassIconElite");
                tile.slotPanel = Ui.Child(go, "Slot");
                tile.slotNumber = Ui.Text(tile.slotPanel, "Number");
                tile.levelup = Ui.Child(go, "LevelUp");
                var stars = Ui.Child(go, "Stars");
                // Range(1, 5) yields 1 to 5, so five stars are made, "Star1" to "Star5", in that
                // order.
                tile.stars = Enumerable.Range(1, 5).Select(i => Ui.Child(stars, "Star" + i)).ToArray();
                tile.premiumImage = Ui.Image(go, "Premium");
                return go;
            }

            public static GameObject WeaponTile(GameObject content)
            {
                // The weapon tile is the shared tile plus a description label.
                var tile = Tile<WeaponItemDrawable>(content, "WeaponTile");
                tile.descriptionText = Ui.Text(tile.gameObject, "Description");
                return tile.gameObject;
            }

            public static GameObject CamoTile(GameObject content)
            {
                // The customize tile's object is named "CustomTile" and serves all four
                // customization tabs.
                var tile = Tile<CamoItemDrawable>(content, "CustomTile");
                tile.descriptionText = Ui.Text(tile.gameObject, "Description");
                return tile.gameObject;
            }
        }
    }
}
