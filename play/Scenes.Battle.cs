// The battle maps: one scene per map of the map list, built from its layout (src/Resources/Battle/Maps.json)
// with the battle prefabs (src/Resources/Battle/Prefabs.json, Buffs.json): the player's and the bots' ships,
// shells, torpedoes and damage over time. Each scene holds the match (NetworkManager, with the hangar's
// NetworkObjectManager, RespawnManager and its spawn points, EndMatch, the capture points), the managers the
// battle shares with the hangar, the camera and the controls, the dialog box, and the parts of the HUD the
// battle code reaches.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>Layers: the sea (0) and land (10) stop shells; ships are on 11, the local one on 8.</summary>
        public const int WaterLayer = 0, TerrainLayer = 10, ShipLayer = 11;

        /// <summary>
        /// Every LevelName in the map list becomes a scene whose builder runs BuildBattle under
        /// that name when the scene is loaded; each lambda keeps the name from its own loop pass.
        /// </summary>
        static partial void RegisterBattleMaps()
        {
            var maps = JsonDocument.Parse(Resources.Load<TextAsset>("Shell/Maps").text).RootElement.GetProperty("maps");
            foreach (var map in maps.EnumerateArray())
            {
                string name = map.GetProperty("LevelName").GetString();
                EngineLoop.RegisterScene(name, () => BuildBattle(name));
            }
        }

        /// <summary>
        /// The battle layouts are parsed anew on each call; "maps" holds the layouts and "bots" the
        /// bot list every map shares.
        /// </summary>
        static JsonElement BattleData() => JsonDocument.Parse(Resources.Load<TextAsset>("Battle/Maps").text).RootElement;

        /// <summary>
        /// Registers the battle prefabs once, and fits the catalogue's weapons with their shells and
        /// its ships with the model that rocks and sinks.
        /// </summary>
        public static void LoadBattlePrefabs()
        {
            // The shop catalogue loads on every call, before the check that skips the rest.
            LoadShopCatalogue();
            // Once the prefabs are registered, "PlayerShip" loads, so every later battle build
            // returns here and ships are not fitted twice.
            if (Resources.Load<GameObject>("PlayerShip") != null) return;
            var roots = Prefabs.Load("Battle/Prefabs", "Battle/Buffs");

            // Only roots carrying a BoatAvatar are ships: every transform under them, inactive
            // ones included, goes on ShipLayer, and the PhotonView observes the BoatAvatar.
            foreach (var root in roots.Where(r => r.GetComponent<BoatAvatar>() != null))
            {
                foreach (var t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = ShipLayer;
                root.GetComponent<PhotonView>().observed = root.GetComponent<BoatAvatar>();
            }

            var shell = Resources.Load<GameObject>("Battle/CannonShell").GetComponent<CannonBullet>();
            var torpedo = Resources.Load<GameObject>("Battle/Torpedo").GetComponent<TorpedoBullet>();
            // The weapon catalogue may be absent, in which case no weapon is fitted.
            var catalogue = Resources.Load<TextAsset>("Shop/Items/Weapons") != null
                ? JsonDocument.Parse(Resources.Load<TextAsset>("Shop/Items/Weapons").text).RootElement.EnumerateArray().Select(o => o.GetProperty("name").GetString())
                : Enumerable.Empty<string>();
            foreach (var id in catalogue)
            {
                var weapon = Resources.Load<GameObject>("Shop/Items/" + id);
                // Only cannons and launchers with no projectile yet get the shared shell or
                // torpedo, so one already set keeps its own.
                foreach (var cannon in weapon.GetComponents<MainCannon>()) if (cannon.bullet == null) cannon.bullet = shell;
                foreach (var launcher in weapon.GetComponents<TorpedoLauncher>()) if (launcher.torpedo == null) launcher.torpedo = torpedo;
            }

            // Unlike the weapons, the ship catalogue must exist.
            var ships = JsonDocument.Parse(Resources.Load<TextAsset>("Shop/Items/Ships").text).RootElement.EnumerateArray().Select(o => o.GetProperty("name").GetString());
            foreach (var id in ships)
            {
                var ship = Resources.Load<GameObject>("Shop/Items/" + id);
                // A ship that already has a MoveAnimation anywhere below it, inactive included, is
                // left as it is.
                if (ship.GetComponentInChildren<MoveAnimation>(true) != null) continue;
                var model = new GameObject("Model");
                // Passing false keeps the model at the ship's origin in local space.
                model.transform.SetParent(ship.transform, false);
                EngineLoop.MakeAsset(model);
                model.AddComponent<MoveAnimation>();
            }
        }

        /// <summary>
        /// Hook for the rest of the battle HUD, run after the player decals and before the chat and
        /// the message box.
        /// </summary>
        static partial void BuildBattleHud(GameObject canvas);

        static void BuildBattle(string mapName)
        {
            var data = BattleData();
            // The scene name must match a layout's "name" in the battle data, or First throws
            // while the scene is built.
            var map = data.GetProperty("maps").EnumerateArray().First(m => m.GetProperty("name").GetString() == mapName);
            // A map is a tutorial just when its layout has a "tutorial" entry; that entry's ships
            // and target are used at the end.
            bool tutorial = map.TryGetProperty("tutorial", out var tutorialData);

            // The scene services and the prefabs come first, since the respawn manager reads the
            // "PlayerShip" prefab that LoadBattlePrefabs registers.
            BuildSceneServices();
            LoadBattlePrefabs();
            var canvas = Ui.Canvas("Canvas");
            // The EventSystem provides EventSystem.current, which taps and UI events in this scene
            // use.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            BuildBattleManagers();

            // The match; its NetworkObjectManager is the one the hangar's Matchmaking brings.
            var network = new GameObject("Network");
            network.AddComponent<PhotonView>();
            network.AddComponent<NetworkManager>();
            network.AddComponent<EndMatch>().isTutorial = tutorial;
            network.AddComponent<BattleStatisticSender>();
            network.AddComponent<Models.RecoveryManager>();
            var reconnector = network.AddComponent<PhotonReconnector>();
            reconnector.debugReconnectorEnabled = true;
            // The connection-lost panel starts hidden, with its status text beneath it.
            reconnector.connectionLostGroup = Ui.Child(canvas, "ConnectionLost", false);
            reconnector.reconnectStatusText = Ui.Text(reconnector.connectionLostGroup, "Status");

            BuildWorld(map);
            BuildRespawn(data, map, tutorial);
            BuildCamera();

            // The HUD the battle code reaches; the HUD manager shows each group in its modes.
            var groups = new List<HudObject>();
            BuildBattleControls(canvas, groups);
            BuildCapturePoints(canvas, map);
            // The spawn point count sets how many decals the strategic map gets.
            BuildStrategicMap(canvas, groups, map.GetProperty("spawnPoints").GetArrayLength());

            var hud = new GameObject("HudManager").AddComponent<HudManager>();
            hud.hudObjects = groups.ToArray();
            // One icon per ship class, each named after the lowercased class, such as
            // "class_type2" for Type2.
            hud.shipIconTypes = new[] { ShipClassEnum.Type1, ShipClassEnum.Type2, ShipClassEnum.Type3, ShipClassEnum.Type4 }
                .Select(c => new ShipTypeIcon { type = c, icon = Placeholder("class_" + c.ToString().ToLower()) }).ToArray();
            hud.playerDecalsParent = Ui.Child(canvas, "PlayerDecals");
            // A decal per player over its ship; drawing it also refreshes whether the ship is spotted.
            for (int i = 0; i < 10; i++)
            {
                var decal = Ui.Child(hud.playerDecalsParent, "Decal" + (i + 1), false).AddComponent<PlayerDecal>();
                decal.icon = Ui.Image(decal.gameObject, "Icon");
                decal.hpFill = Ui.Image(decal.gameObject, "Hp");
                decal.tmpHpFill = Ui.Image(decal.gameObject, "HpLost");
                decal.hpFillBackground = Ui.Image(decal.gameObject, "HpBack");
                decal.playerName = Ui.Text(decal.gameObject, "Name");
                decal.shipName = Ui.Text(decal.gameObject, "Ship");
                decal.distanceText = Ui.Text(decal.gameObject, "Distance");
                decal.corner = Ui.Image(decal.gameObject, "Corner");
                decal.canvasGroup = decal.gameObject.AddComponent<CanvasGroup>();
                // The damage popup starts hidden inside its decal.
                decal.DamageDecal = Ui.Child(decal.gameObject, "Damage", false);
                decal.damageDecalText = Ui.Text(decal.DamageDecal, "Text");
            }

            BuildBattleHud(canvas);
            BuildChat(canvas);
            BuildMessageBox(canvas);

            if (tutorial)
            {
                // The tutorial's ships are shop items named in its "ships" list, and Mission1_1
                // gets the bot prefab at the "target" path.
                var controller = new GameObject("Tutorial").AddComponent<TutorialController>();
                controller.ships = tutorialData.GetProperty("ships").EnumerateArray()
                    .Select(id => Resources.Load<GameObject>("Shop/Items/" + id.GetString()).GetComponent<InventoryItem>()).ToArray();
                controller.gameObject.AddComponent<Mission1_1>().targetBotPrefab = Resources.Load<GameObject>(tutorialData.GetProperty("target").GetString());
            }
        }

        /// <summary>
        /// The managers the battle shares with the hangar, each scene holding its own: events, the
        /// profile, the wallet, the shop, the inventory with the battle buffs for sale, the ship slots.
        /// </summary>
        static void BuildBattleManagers()
        {
            // The event, profile, skill and currency managers share one "Managers" object, while
            // the shop, inventory and slot managers each get their own object.
            var managers = new GameObject("Managers");
            managers.AddComponent<GameEventManager>();
            managers.AddComponent<PlayerInfo>().playerStats = new List<PlayerStatInfo>();
            // The skill manager's fields are filled from the Battle/EloSkill data.
            Prefabs.Fill(managers.AddComponent<EloSkillManager>(), JsonDocument.Parse(Resources.Load<TextAsset>("Battle/EloSkill").text).RootElement, null);
            AddCurrencyManager();

            var shopData = JsonDocument.Parse(Resources.Load<TextAsset>("Shop/Shop").text).RootElement;
            var shop = new GameObject("ShopManager").AddComponent<ShopManager>();
            Prefabs.Fill(shop, shopData.GetProperty("shop"), null);
            var inventory = new GameObject("InventoryManager").AddComponent<InventoryManager>();
            Prefabs.Fill(inventory, shopData.GetProperty("inventory"), null);
            // Each start item id names a shop item prefab whose InventoryItem is wrapped with the
            // arguments 1 and 1.
            inventory.startItems = shopData.GetProperty("startItems").EnumerateArray()
                .Select(id => new InventoryInfoItem(Resources.Load<GameObject>("Shop/Items/" + id.GetString()).GetComponent<InventoryItem>(), 1, 1))
                .ToArray();
            // The player's items start empty.
            inventory.playerItems = new List<InventoryInfoItem>();
            var buffs = JsonDocument.Parse(Resources.Load<TextAsset>("Battle/Buffs").text).RootElement.EnumerateArray();
            // Each battle buff entry gives a prefab path whose Ability is offered for sale.
            inventory.battleBuffs = buffs.Select(b => Resources.Load<GameObject>(b.GetProperty("path").GetString()).GetComponent<Ability>()).ToArray();
            // Three ship slots, matching the three slot drawables built on the strategic map.
            new GameObject("ShipSlotManager").AddComponent<ShipSlotManager>().slotsCount = 3;
        }

        /// <summary>
        /// The y coordinate may be left out and then is 0, while x and z are required:
        /// {"x":1,"z":2} gives (1, 0, 2).
        /// </summary>
        static Vector3 Vec(JsonElement e) => new Vector3(e.GetProperty("x").GetSingle(), e.TryGetProperty("y", out var y) ? y.GetSingle() : 0f, e.GetProperty("z").GetSingle());

        /// <summary>The sea, the islands and the map centre.</summary>
        static void BuildWorld(JsonElement map)
        {
            new GameObject("Center");
            var size = map.GetProperty("mapSize");
            // The sea sits on WaterLayer, which the layer summary names as one that stops shells.
            var sea = new GameObject("Sea") { layer = WaterLayer };
            var water = sea.AddComponent<BoxCollider>();
            // The surface is y = 0; shells splash on it, torpedoes run beneath it.
            water.size = new Vector3(size.GetProperty("x").GetSingle() * 2, 1, size.GetProperty("y").GetSingle() * 2);
            // With the centre half a unit down, the collider's top face lies exactly at y = 0.
            water.center = new Vector3(0, -0.5f, 0);
            // As a trigger the sea reports contacts without pushing anything.
            water.isTrigger = true;

            int i = 0;
            foreach (var island in map.GetProperty("islands").EnumerateArray())
            {
                // Islands are numbered from 1 (Island1, Island2, ...) and are solid boxes on
                // TerrainLayer; a size with no y gives a flat box.
                var go = new GameObject("Island" + ++i) { layer = TerrainLayer };
                go.transform.position = Vec(island.GetProperty("position"));
                go.AddComponent<BoxCollider>().size = Vec(island.GetProperty("size"));
            }
        }

        static void BuildRespawn(JsonElement data, JsonElement map, bool tutorial)
        {
            var respawnGo = new GameObject("RespawnManager");
            int i = 0;
            foreach (var point in map.GetProperty("spawnPoints").EnumerateArray())
            {
                // Spawn points are made as children before RespawnManager is added, so they
                // already exist when its Awake runs inside AddComponent.
                var go = new GameObject("SpawnPoint" + ++i);
                go.transform.SetParent(respawnGo.transform, false);
                go.transform.position = Vec(point.GetProperty("position"));
                // The yaw turns the point about the vertical axis, in degrees.
                go.transform.rotation = Quaternion.Euler(0, point.GetProperty("yaw").GetSingle(), 0);
                // The team is a TeamEnum name and must match exactly, case included.
                go.AddComponent<SpawnPoint>().team = (TeamEnum)System.Enum.Parse(typeof(TeamEnum), point.GetProperty("team").GetString());
            }

            var respawn = respawnGo.AddComponent<RespawnManager>();
            // "PlayerShip" must already be registered, which LoadBattlePrefabs does earlier in the
            // build.
            respawn.photonViewPrefab = Resources.Load<GameObject>("PlayerShip").GetComponent<BoatAvatar>();
            respawn.isTutorialMode = tutorial;
            respawn.MaxPlayers = map.GetProperty("maxPlayers").GetInt32();
            respawn.respawnDelaySecond = map.GetProperty("respawnDelaySecond").GetInt32();
            var size = map.GetProperty("mapSize");
            // Here mapSize stays a plain x/y pair, whereas the sea maps its y onto world z.
            respawn.mapSize = new Vector2(size.GetProperty("x").GetSingle(), size.GetProperty("y").GetSingle());
            respawn.mapRadius = map.GetProperty("mapRadius").GetInt32();
            respawn.mapRadiusWarning = map.GetProperty("mapRadiusWarning").GetInt32();
            // The bot list comes from the shared battle data, not the map: each entry pairs a
            // skill rating with prefab paths to load.
            respawn.BotPrefabList = data.GetProperty("bots").EnumerateArray().Select(b => new RespawnManager.BotUnit
            {
                BotElo = b.GetProperty("BotElo").GetInt32(),
                BotPrefab = b.GetProperty("BotPrefab").EnumerateArray().Select(n => Resources.Load<GameObject>(n.GetString())).ToArray(),
            }).ToArray();
            respawn.ZombieBotPrefab = Resources.Load<GameObject>("BotTarget");
            // The four upgrade items and the ship level item are fixed shop item paths.
            respawn.up_Engine = Resources.Load<GameObject>("Shop/Items/up_engine");
            respawn.up_Armor = Resources.Load<GameObject>("Shop/Items/up_armor");
            respawn.up_Control = Resources.Load<GameObject>("Shop/Items/up_control");
            respawn.up_Radar = Resources.Load<GameObject>("Shop/Items/up_radar");
            respawn.BaseUpgrade = Resources.Load<GameObject>("Shop/Items/ship_level");
        }

        static void BuildCamera()
        {
            // The MainCamera tag lets Camera.main find this camera.
            var cameraGo = new GameObject("Main Camera") { tag = "MainCamera" };
            cameraGo.AddComponent<Camera>();
            var control = cameraGo.AddComponent<CameraControl>();
            // Fixed camera settings: offset, angle clamp, speeds, zoom offset, a strategic view
            // placed high above the map, and the starting angle.
            control.cameraOffset = new Vector3(0, 25, 150);
            control.verticalAngeClamp = new Vector2(1, 50);
            control.cameraSpeed = new Vector3(1, 0.5f, 1);
            control.smoothSpeed = new Vector3(10, 10, 10);
            control.ZoomCameraOffset = new Vector3(0, 0, 0.5f);
            control.strategicOffset = new Vector3(0, 2000, 0);
            control.startAngle = new Vector2(10, 0);
            cameraGo.AddComponent<CameraDamage>();
            new GameObject("SniperZoom").AddComponent<SniperZoom>();
        }

        /// <summary>A price: the currency's icon and the amount.</summary>
        static CurrencyDrawable PriceTag(GameObject parent, string name)
        {
            // The price component gets an icon image and an amount text as children.
            var drawable = Ui.Child(parent, name).AddComponent<CurrencyDrawable>();
            drawable.icon = Ui.Image(drawable.gameObject, "Icon");
            drawable.text = Ui.Text(drawable.gameObject, "Amount");
            return drawable;
        }

        /// <summary>A prefab-like template: an active object under the inactive "Templates" holder, copied by the code.</summary>
        static GameObject Template(GameObject canvas, string name)
        {
            // The first template creates the hidden "Templates" holder and later ones reuse it, so
            // the templates never show, yet the copies come out active.
            var holder = canvas.transform.Find("Templates")?.gameObject ?? Ui.Child(canvas, "Templates", false);
            return Ui.Child(holder, name);
        }

        static HudObject Group(GameObject canvas, List<HudObject> groups, string name, params BattleHudTypeEnum[] modes)
        {
            // Each group starts hidden and is added with the HUD modes it shows in; the entry just
            // added is returned.
            var group = Ui.Child(canvas, name, false);
            groups.Add(new HudObject { uiObject = group, availableTypes = modes });
            return groups.Last();
        }

        static void BuildBattleControls(GameObject canvas, List<HudObject> groups)
        {
            // Steering, firing and the gauges belong to one group, shown in the default and sniper
            // modes.
            var controls = Group(canvas, groups, "Controls", BattleHudTypeEnum.Default, BattleHudTypeEnum.SniperMode).uiObject;

            // Sailing: a gearbox throttle (each tap is one step) and the rudder; the aim stick.
            var input = new GameObject("InputController").AddComponent<InputController>();
            // The move and aim sticks sit directly on the canvas, outside every HUD group.
            var move = Ui.Child(canvas, "MoveControl").AddComponent<ButtonsControl>();
            move.sensitivity = new Vector2(2, 2);
            move.buttonUp = Ui.Child(move.gameObject, "Up").AddComponent<Animator>();
            move.buttonDown = Ui.Child(move.gameObject, "Down").AddComponent<Animator>();
            var aim = Ui.Child(canvas, "AimControl").AddComponent<ButtonsControl>();
            // The aim stick is not a gearbox and reports absolute values, unlike the move stick,
            // which keeps its defaults.
            aim.gearbox = false;
            aim.absoluteValue = true;
            aim.buttonUp = Ui.Child(aim.gameObject, "Up").AddComponent<Animator>();
            aim.buttonDown = Ui.Child(aim.gameObject, "Down").AddComponent<Animator>();
            input.moveController = move;
            input.aimController = aim;
            // Each throttle tap sends the axis and then 0 at once, a press and a release, so one
            // tap counts as one step.
            Ui.Button(controls, "ThrottleUp", "+").onClick.AddListener(() => { move.AxisYChange(1); move.AxisYChange(0); });
            Ui.Button(controls, "ThrottleDown", "-").onClick.AddListener(() => { move.AxisYChange(-1); move.AxisYChange(0); });
            // The rudder keeps its last value until the centre button sets it back to 0.
            Ui.Button(controls, "RudderLeft", "<").onClick.AddListener(() => move.AxisXChange(-1));
            Ui.Button(controls, "RudderCenter", "|").onClick.AddListener(() => move.AxisXChange(0));
            Ui.Button(controls, "RudderRight", ">").onClick.AddListener(() => move.AxisXChange(1));
            Ui.Button(controls, "AimLeft", "(").onClick.AddListener(() => aim.AxisXChange(-1));
            // Aim buttons hold their direction until the stop button zeroes both aim axes.
            Ui.Button(controls, "AimStop", "o").onClick.AddListener(() => { aim.AxisXChange(0); aim.AxisYChange(0); });
            Ui.Button(controls, "AimRight", ")").onClick.AddListener(() => aim.AxisXChange(1));
            Ui.Button(controls, "AimUp", "^").onClick.AddListener(() => aim.AxisYChange(1));
            Ui.Button(controls, "AimDown", "v").onClick.AddListener(() => aim.AxisYChange(-1));

            var battle = new GameObject("BattleManager").AddComponent<BattleManager>();
            var fade = Ui.Child(canvas, "Fade").AddComponent<CanvasGroup>();
            battle.fadeCanvas = fade;
            battle.WarningIcon = Ui.Child(controls, "CollisionWarning", false);
            battle.aimDistanceText = Ui.Text(controls, "AimDistance");
            battle.aimDistMax = Ui.Child(controls, "AimDistanceMax", false);
            battle.reconnectObject = Ui.Child(canvas, "Reconnect", false);
            // Fire and Exit call the battle manager directly.
            Ui.Button(controls, "Fire", "FIRE").onClick.AddListener(battle.ShootButton);
            Ui.Button(controls, "Exit", "Exit").onClick.AddListener(battle.OpenExitDialog);
            // Three shoot buttons, ShootButton1 to ShootButton3, serve weapon slots 0 to 2.
            battle.shootButtons = Enumerable.Range(0, 3).Select(i =>
            {
                var button = Ui.Button(controls, "ShootButton" + (i + 1));
                var shoot = button.gameObject.AddComponent<ShootButton>();
                shoot.slot = i;
                shoot.button = button;
                shoot.icon = Ui.Image(button.gameObject, "Icon");
                shoot.reloadFill = Ui.Image(button.gameObject, "Reload");
                return shoot;
            }).ToArray();

            var speedometer = Ui.Child(controls, "Speedometer").AddComponent<Speedometer>();
            speedometer.bar = (RectTransform)Ui.Child(speedometer.gameObject, "Bar").transform;
            speedometer.gearboxMark = Ui.Child(speedometer.gameObject, "Gear").transform;
            speedometer.currentSpeedMark = Ui.Child(speedometer.gameObject, "SpeedMark").transform;
            speedometer.currentSpeedText = Ui.Text(speedometer.gameObject, "Speed", "0");
            Ui.Child(controls, "Compass").AddComponent<Compass>().shipIcon = Ui.Child(controls, "CompassShip").transform;

            var gg = Ui.Child(controls, "GG").AddComponent<GGUIPanel>();
            gg.slotBase = Ui.Image(gg.gameObject, "Level");
            // Four level images, "gg_0" to "gg_3".
            gg.levelImages = Enumerable.Range(0, 4).Select(i => Placeholder("gg_" + i)).ToArray();
            gg.ggIcon = Ui.Child(gg.gameObject, "Icon");
            gg.BuyButton = Ui.Button(gg.gameObject, "BuyButton", "GG");
            gg.BuyButton.onClick.AddListener(gg.ClickGG);
            gg.GGPrice = PriceTag(gg.gameObject, "Price");

            // Always on: the aiming marks, the match texts, the torpedo arrows, spotting, the kill cam,
            // the scoreboard, the log, the ship icons.
            var aiming = Ui.Child(canvas, "AimingHUD").AddComponent<MainCannonAimingHUD>();
            aiming.Aim = Ui.Child(aiming.gameObject, "Aim", false);
            aiming.mainCannonDecalsParent = Ui.Child(aiming.gameObject, "Decals");
            // The aiming HUD gets one cannon decal and four reload bars, Bar1 to Bar4.
            var decal = Ui.Child(aiming.mainCannonDecalsParent, "Decal").AddComponent<MainCannonDecal>();
            decal.icon = decal.gameObject.AddComponent<Image>();
            aiming.parentReloadBarsObject = Ui.Child(aiming.gameObject, "ReloadBars");
            for (int i = 0; i < 4; i++)
            {
                var bar = Ui.Child(aiming.parentReloadBarsObject, "Bar" + (i + 1)).AddComponent<ReloadBar>();
                bar.fill = bar.gameObject.AddComponent<Image>();
            }

            var start = Ui.Child(canvas, "StartMatch").AddComponent<StartMatchController>();
            start.StartMatchText = Ui.Text(start.gameObject, "Title");
            start.TimeText = Ui.Text(start.gameObject, "Time");
            start.InfoText = Ui.Text(start.gameObject, "Info");
            // The typewriter writes into the match info text it is attached to.
            start.InfoTextTypewriter = start.InfoText.gameObject.AddComponent<UIAnimationTypewriter>();
            start.InfoTextTypewriter.text = start.InfoText;

            var special = Ui.Child(canvas, "Oxygen").AddComponent<SpecialUIElementsManager>();
            special.OxygenBar = Ui.Child(special.gameObject, "Bar", false);
            special.OxygenBarFill = Ui.Image(special.OxygenBar, "Fill");

            var torpedoes = Ui.Child(canvas, "TorpedoDecals").AddComponent<TorpedosDecalManager>();
            torpedoes.torpedoDecalParent = torpedoes.transform;
            // The torpedo arrow template is hidden and sits under the manager's own transform,
            // which is also where its copies go.
            torpedoes.torpedoDecal = Ui.Child(torpedoes.gameObject, "TorpedoDecal", false);
            torpedoes.torpedoDecal.AddComponent<TorpedoDecal>().image = torpedoes.torpedoDecal.AddComponent<Image>();

            var vision = Ui.Child(canvas, "Vision").AddComponent<VisionManager>();
            vision.VisibleStatusImage = Ui.Child(vision.gameObject, "Spotted", false);
            // A layer mask with only the terrain bit set: 1 << 10 is 1024.
            vision.TerrainLayer = 1 << TerrainLayer;

            var killCam = Ui.Child(canvas, "KillCamManager").AddComponent<KillCamUIManager>();
            // The kill cam panel is a HUD group shown only in the kill cam mode.
            var killPanel = Group(canvas, groups, "KillCam", BattleHudTypeEnum.KillCam).uiObject;
            killCam.killerPanel = Ui.Child(killPanel, "Killer");
            killCam.killerName = Ui.Text(killCam.killerPanel, "Name");
            killCam.shipIcon = Ui.Image(killCam.killerPanel, "ShipIcon");
            killCam.shipName = Ui.Text(killCam.killerPanel, "ShipName");
            killCam.countYou = Ui.Text(killCam.killerPanel, "You");
            killCam.countFoe = Ui.Text(killCam.killerPanel, "Foe");
            killCam.toMapButton = Ui.Button(killPanel, "ToMap", "Map");
            killCam.toMapButton.onClick.AddListener(killCam.ToMap);
            killCam.timer = Ui.Text(killPanel, "Timer");
            Ui.Child(canvas, "Observer").AddComponent<ObserverMode>();

            var scores = Ui.Child(canvas, "ScoresManager").AddComponent<GameScoresManager>();
            var scoresPanel = Group(canvas, groups, "Scores", BattleHudTypeEnum.Scores).uiObject;
            scores.roomNameText = Ui.Text(scoresPanel, "Room");
            // Score rows and mode objects start as empty arrays.
            scores.firstDataDrawables = new PlayerScoreRow[0];
            scores.secondDataDrawables = new PlayerScoreRow[0];
            scores.deatmatchObjects = new GameObject[0];
            scores.teamDeatmatchObjects = new GameObject[0];
            scores.VictoryAnim = Ui.Child(scoresPanel, "Victory", false);
            scores.DefeatAnim = Ui.Child(scoresPanel, "Defeat", false);
            Ui.Button(scoresPanel, "Close", "Close").onClick.AddListener(scores.CloseScores);

            var log = Ui.Child(canvas, "Log").AddComponent<LogManager>();
            log.rectObject = log.transform;
            // One log icon per log message type, named after the lowercased type.
            log.icons = System.Enum.GetValues(typeof(LogMessageTypeEnum)).Cast<LogMessageTypeEnum>()
                .Select(t => new LogManager.LogIcon { type = t, icon = Placeholder("log_" + t.ToString().ToLower()) }).ToArray();

            var icons = Ui.Child(canvas, "ShipIcons").AddComponent<ShipIconManager>();
            icons.AliesColor = Color.green;
            icons.EnemyColor = Color.red;
            icons.MyTeamPanel = Ui.Child(icons.gameObject, "MyTeam").transform;
            icons.EnemyTeamPanel = Ui.Child(icons.gameObject, "EnemyTeam").transform;
            // Ship icons are copied from a template kept in the hidden holder.
            icons.IconPref = Template(canvas, "ShipIcon");
            icons.IconPref.AddComponent<Image>();
            icons.TimeText = Ui.Text(icons.gameObject, "Time");

            var mini = Ui.Child(canvas, "MiniMap").AddComponent<MiniMap>();
            mini.miniMapImage = Ui.Image(mini.gameObject, "Map");
            mini.playerRadius = (RectTransform)Ui.Child(mini.gameObject, "PlayerRadius").transform;
            // Ten player decals, Decal1 to Decal10, the same count as the player decals over
            // ships.
            mini.decals = Enumerable.Range(0, 10).Select(i => Ui.Image(mini.gameObject, "Decal" + (i + 1))).ToArray();
            mini.RadiusGO = Ui.Child(mini.gameObject, "Radius", false);
            mini.DetectedRadiusGO = Ui.Child(mini.gameObject, "DetectedRadius", false);
            // Three capture point marks start hidden, each with a text and a fill.
            mini.PointDecals = Enumerable.Range(0, 3).Select(i =>
            {
                var point = Ui.Image(mini.gameObject, "Point" + (i + 1));
                point.gameObject.SetActive(false);
                Ui.Text(point.gameObject, "Text");
                Ui.Image(point.gameObject, "Fill");
                return point;
            }).ToArray();
            // Each fill is found by name under its point, so PointDecalFills[i] belongs to
            // PointDecals[i].
            mini.PointDecalFills = mini.PointDecals.Select(p => p.transform.Find("Fill").GetComponent<Image>()).ToArray();
            mini.VisionTriangle = Ui.Child(mini.gameObject, "Vision");
        }

        /// <summary>The capture points of the layout with the score bars, the flags and the capture panel.</summary>
        static void BuildCapturePoints(GameObject canvas, JsonElement map)
        {
            var panel = Ui.Child(canvas, "Score");
            var manager = panel.AddComponent<CheckPointManager>();
            manager.TeamsPointPanel = panel;
            manager.BlueBar = Ui.Image(panel, "BlueBar");
            manager.RedBar = Ui.Image(panel, "RedBar");
            manager.BlueText = Ui.Text(panel, "BlueScore", "0");
            manager.RedText = Ui.Text(panel, "RedScore", "0");
            manager.CapchureBlockedText = Ui.Text(panel, "Blocked");
            manager.PointPanel = Ui.Child(panel, "Flags");
            // The flag template gets an icon and a text before any copy is made.
            manager.PointPrefab = Template(canvas, "Flag");
            Ui.Image(manager.PointPrefab, "PointIcon");
            Ui.Text(manager.PointPrefab, "Text");
            // Point marks, epicenter sprites and epicenter circles are built for exactly A, B and
            // C, whatever the layout holds.
            manager.PointMarkList = new[] { "A", "B", "C" }.Select(n => Ui.Image(canvas, "Mark" + n).gameObject).ToArray();
            manager.EpicenterMarkSpriteList = new[] { "A", "B", "C" }.Select(n => Placeholder("epicenter_" + n.ToLower())).ToArray();
            manager.EpicenterCirclesPanel = Ui.Child(panel, "Epicenter", false);
            manager.EpicenterUICircles = new[] { "A", "B", "C" }.Select(n =>
            {
                var circle = Ui.Child(manager.EpicenterCirclesPanel, "Circle" + n);
                Ui.Image(circle, "Fill");
                return circle;
            }).ToArray();
            manager.EpiWarningMark = Ui.Child(panel, "EpicenterWarning", false);
            manager.FillPanel = Ui.Child(panel, "Capture", false);
            manager.LeftFill = Ui.Image(manager.FillPanel, "Left");
            manager.RightFill = Ui.Image(manager.FillPanel, "Right");
            manager.Separator = Ui.Child(manager.FillPanel, "Separator");
            // Capture sounds load by name through Clip.
            manager.CaptureSound = Clip("Capture");
            manager.CaptureBlockedSound = Clip("CaptureBlocked");
            manager.BaseFlagColor = Color.white;

            foreach (var point in map.GetProperty("checkPoints").EnumerateArray())
            {
                // Each capture point is named after its layout name, such as "CheckPointA", and
                // carries a PhotonView and the range from the layout.
                var go = new GameObject("CheckPoint" + point.GetProperty("name").GetString());
                go.transform.position = Vec(point.GetProperty("position"));
                go.AddComponent<PhotonView>();
                var checkPoint = go.AddComponent<CheckPoint>();
                checkPoint.PointName = point.GetProperty("name").GetString();
                checkPoint.PointRange = point.GetProperty("range").GetSingle();
            }
        }

        /// <summary>The map shown before each spawn: ship slots, spawn points, respawn button and the buffs for sale.</summary>
        static void BuildStrategicMap(GameObject canvas, List<HudObject> groups, int spawnPoints)
        {
            // The strategic map is a HUD group shown only in the strategic mode.
            var window = Group(canvas, groups, "StrategicMap", BattleHudTypeEnum.StrategicMode).uiObject;
            var strategic = window.AddComponent<StrategicMap>();
            strategic.selectedSprite = Placeholder("slot_selected");
            strategic.notSelectedSprite = Placeholder("slot");
            strategic.premiumSlotSprite = Placeholder("slot_premium");
            strategic.respawnPointSprite = Placeholder("respawn_point");
            // Three ship slots, matching the three slots the slot manager gets, each with a
            // "REPAIR" text.
            strategic.drawables = Enumerable.Range(0, 3).Select(i =>
            {
                var slot = ShipSlot<BattleShipSlotDrawable>(window, i);
                slot.repairText = Ui.Text(slot.gameObject, "Repair", "REPAIR");
                return slot;
            }).ToArray();
            strategic.decalsParent = Ui.Child(window, "Decals");
            // Decals are made for every spawn point plus ten more: 6 spawn points give 16, Decal1
            // to Decal16.
            for (int i = 0; i < spawnPoints + 10; i++)
            {
                var decal = Ui.Child(strategic.decalsParent, "Decal" + (i + 1)).AddComponent<StrategicDecal>();
                decal.icon = decal.gameObject.AddComponent<Image>();
            }
            strategic.respawnButton = Ui.Button(window, "RespawnButton", "RESPAWN");
            strategic.respawnButton.onClick.AddListener(strategic.RespawnButton);
            // The respawn label is the button's first Text, searched in inactive children too.
            strategic.respawnButtonText = strategic.respawnButton.GetComponentInChildren<Text>(true);
            strategic.AutoResapwnText = Ui.Text(window, "AutoRespawn");
            strategic.MapNameText = Ui.Text(window, "MapName");
            strategic.GameModeText = Ui.Text(window, "GameMode");
            strategic.MapDescText = Ui.Text(window, "MapDescription");

            var buffs = Ui.Child(window, "Buffs").AddComponent<BuffsManager>();
            // One buy button template with its title, icon and price serves every buff for sale.
            var buyButton = Ui.Child(buffs.gameObject, "BuffTemplate").AddComponent<BuffBuyButton>();
            buyButton.buyButton = Ui.Button(buyButton.gameObject, "Buy", "Buy");
            buyButton.title = Ui.Text(buyButton.gameObject, "Title");
            buyButton.icon = Ui.Image(buyButton.gameObject, "Icon");
            buyButton.currencyDrawable = PriceTag(buyButton.gameObject, "Price");
            buffs.ButtonPref = buyButton;
            // Active buff icons sit on the canvas itself, outside the strategic map window.
            buffs.BuffIconPanel = Ui.Child(canvas, "BuffIcons");
            buffs.BuffIconPref = Template(canvas, "BuffIcon");
            buffs.BuffIconPref.AddComponent<Image>();
            buffs.BuffIconPref.AddComponent<BuffIcon>().LiveTimerText = Ui.Text(buffs.BuffIconPref, "Time");
            // The damage-over-time effects load from fixed battle resource paths.
            buffs.DotObjectPref = Resources.Load<GameObject>("Battle/DotObject");
            buffs.FireDotPref = Resources.Load<GameObject>("Battle/FireDot");
            buffs.SubmDotPref = Resources.Load<GameObject>("Battle/SubmersionDot");
        }
    }
}
