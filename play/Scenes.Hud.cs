// The battle HUD's parts beside the battle scene's own: the sniper zoom button and scope, the kill
// feed's line, the reward ribbons, the scoreboard's rows and its button, the team ship icon, the
// spectator's button and panel, and the in-battle settings panel.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        static partial void BuildBattleHud(GameObject canvas)
        {
            var hud = GameObject.Find("HudManager").GetComponent<HudManager>();
            var groups = hud.hudObjects.ToList();
            var controls = canvas.transform.Find("Controls").gameObject;

            // Sniper zoom: the button beside the fire button, the scope shown while zoomed.
            var zoom = GameObject.Find("SniperZoom").GetComponent<SniperZoom>();
            Ui.Button(controls, "Zoom", "ZOOM").onClick.AddListener(zoom.ZoomButton);
            hud.sniperZoomUI = Group(canvas, groups, "SniperScope", BattleHudTypeEnum.SniperMode).uiObject;
            Ui.Image(hud.sniperZoomUI, "Scope");

            // The kill feed: a line per event, at most five, with the kill sounds.
            var log = canvas.transform.Find("Log").GetComponent<LogManager>();
            log.messageLimitCount = 5;
            log.kill = Clip("Kill");
            log.killMe = Clip("KillMe");
            var line = new GameObject("LogMessage");
            line.AddComponent<RectTransform>();
            var message = line.AddComponent<LogMessage>();
            message.icon = Ui.Image(line, "Icon");
            message.player1Text = Ui.Text(line, "Player1");
            message.player2Text = Ui.Text(line, "Player2");
            EngineLoop.MakeAsset(line);
            log.logMessagePrefab = message;
            foreach (var icon in log.icons) icon.withComment = icon.type != LogMessageTypeEnum.Kill;

            // Reward ribbons for hits, kills and captures.
            var ribbons = Ui.Child(canvas, "Ribbons").AddComponent<RibbonUIManager>();
            ribbons.ribbonDecalsParent = ribbons.gameObject;
            var ribbon = Ui.Child(ribbons.gameObject, "Ribbon").AddComponent<RibbonDecal>();
            ribbon.icon = Ui.Image(ribbon.gameObject, "Icon");
            ribbon.textCounter = Ui.Text(ribbon.gameObject, "Counter");

            // The scoreboard: ten rows for the player's side, five for the foes in team modes.
            var scores = GameObject.Find("ScoresManager").GetComponent<GameScoresManager>();
            var scoresPanel = scores.roomNameText.transform.parent.gameObject;
            var allies = Ui.Child(scoresPanel, "Allies");
            var foes = Ui.Child(scoresPanel, "Foes");
            scores.firstDataDrawables = Enumerable.Range(0, 10).Select(i => ScoreRow(allies, i)).ToArray();
            scores.secondDataDrawables = Enumerable.Range(0, 5).Select(i => ScoreRow(foes, i)).ToArray();
            scores.teamDeatmatchObjects = new[] { foes };
            Ui.Button(controls, "ScoresButton", "SCORES").onClick.AddListener(scores.OpenScores);

            // The team ship icons come from an asset, so that each copy shows.
            var shipIcon = new GameObject("ShipIcon");
            shipIcon.AddComponent<RectTransform>();
            shipIcon.AddComponent<Image>();
            EngineLoop.MakeAsset(shipIcon);
            GameObject.Find("ShipIcons").GetComponent<ShipIconManager>().IconPref = shipIcon;

            // The kill cam's button stays while spectating, where it reads "NEXT".
            var killCam = groups.First(g => g.uiObject.name == "KillCam");
            killCam.availableTypes = killCam.availableTypes.Concat(new[] { BattleHudTypeEnum.Observer }).ToArray();
            // The spectated ally's marker sits in a fixed place.
            hud.ObservedPlayerDecalPosition = Ui.Child(Group(canvas, groups, "ObserverPanel", BattleHudTypeEnum.Observer).uiObject, "ObservedPlayer").transform;

            // The settings panel: sensitivity, volume and the control scheme.
            var battle = GameObject.Find("BattleManager").GetComponent<BattleManager>();
            var panel = battle.SettingPanel = Ui.Child(canvas, "SettingsPanel", false);
            Ui.Button(controls, "SettingsButton", "SETTINGS").onClick.AddListener(battle.OpenSettingPanel);
            battle.sensetivityText = Ui.Text(panel, "Sensetivity");
            battle.minusSens = Ui.Button(panel, "SensetivityMinus", "-");
            battle.minusSens.onClick.AddListener(() => battle.ChangeSensetivity(-1));
            battle.plusSens = Ui.Button(panel, "SensetivityPlus", "+");
            battle.plusSens.onClick.AddListener(() => battle.ChangeSensetivity(1));
            battle.volumeText = Ui.Text(panel, "Volume");
            battle.minusVolumeButton = Ui.Button(panel, "VolumeMinus", "-");
            battle.minusVolumeButton.onClick.AddListener(() => battle.ChangeVolume(-0.1f));
            battle.plusVolumeButton = Ui.Button(panel, "VolumePlus", "+");
            battle.plusVolumeButton.onClick.AddListener(() => battle.ChangeVolume(0.1f));
            battle.selectSprite = ShopUi.Sprite("control_selected");
            battle.notSelectSprite = ShopUi.Sprite("control");
            battle.selectColor = Color.yellow;
            battle.controlPanels = new[] { ControlTypeEnum.Stick, ControlTypeEnum.Swap }.Select(type =>
            {
                var button = Ui.Button(panel, "Control" + type);
                var drawable = button.gameObject.AddComponent<SettingsControlDrawable>();
                drawable.type = type;
                drawable.selectedSprite = button.GetComponent<Image>();
                drawable.captionText = Ui.Text(button.gameObject, "Caption", type.ToString().ToUpper());
                button.onClick.AddListener(() => battle.SelectControl((int)type));
                return drawable;
            }).ToArray();
            Ui.Button(panel, "Close", "Close").onClick.AddListener(battle.CloseSettingPanel);

            hud.hudObjects = groups.ToArray();
        }

        static PlayerScoreRow ScoreRow(GameObject table, int i)
        {
            var go = Ui.Child(table, "Row" + (i + 1), false);
            var row = go.AddComponent<PlayerScoreRow>();
            row.parentImage = go.AddComponent<Image>();
            row.numberText = Ui.Text(go, "Number");
            row.rankImage = Ui.Image(go, "Rank");
            row.playerNameText = Ui.Text(go, "Name");
            row.shipNameText = Ui.Text(go, "Ship");
            row.killsText = Ui.Text(go, "Kills");
            row.deathsText = Ui.Text(go, "Deaths");
            row.assistsText = Ui.Text(go, "Assists");
            row.GGgameobject = Ui.Text(go, "GG", "GG").gameObject;
            row.GGgameobject.AddComponent<GGstate>();
            row.defaultSprite = ShopUi.Sprite("score_row");
            row.localPlayerSprite = ShopUi.Sprite("score_row_me");
            return row;
        }
    }
}
