// The battle HUD and camera: camera and sniper zoom, HUD modes and markers, the minimap, the kill
// feed and ribbons, the scoreboard and timer, the kill cam and spectating, the settings panel,
// through the battle scene the start builds.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HudTests : GameTest
    {
        /// <summary>
        /// The local player, read again from NetworkManager on every access, so it always gives
        /// what NetworkManager holds after a scene load.
        /// </summary>
        static BaseNetworkPlayer Me => NetworkManager.Instance.LocalPlayer;
        /// <summary>
        /// Every player for which isBot() is true, copied into a new array on each access; Sail and
        /// Enemy read it only once the battle scene is up.
        /// </summary>
        static BaseNetworkPlayer[] Bots => NetworkManager.Instance.Players.Where(p => p.isBot()).ToArray();

        /// <summary>From the hangar's Battle button into the room and onto the sea; the bots stay put.</summary>
        static void Sail()
        {
            ToHangar();
            // Both Constants values are set before the Battle tap so they are already in place
            // when the room starts; MiscTests sets the same pair before its test battle.
            Constants.Instance.battleStartWaitForOtherPlayers = 1;
            Constants.Instance.battleStartTime = 0;
            Run("tap Canvas/Windows/Main/PlayGame/BattleButton");
            // 250 frames are run so the room and the strategic map are up before the respawn
            // button is tapped.
            Run("frames 250");
            Run("tap Canvas/StrategicMap/RespawnButton");
            // isZombie is set only after the respawn, once the bots exist; Enemy moves one of
            // these bots, and the tests count on it staying where it is put.
            foreach (var bot in Bots) bot.GetComponent<BotBoatAvatar>().isZombie = true;
            Run("frames 10");
        }

        /// <summary>An enemy bot put at a distance straight ahead of the local ship.</summary>
        static BaseNetworkPlayer Enemy(float distance)
        {
            // Takes the first bot that is an enemy of the local team and is alive; First throws if
            // there is none, so the battle must hold at least one living enemy bot.
            var bot = Bots.First(b => b.isEnemy(Me.Team) && b.isLife);
            // The bot is placed along the local ship's forward vector, so a distance of 300 puts
            // it 300 units straight ahead; only its position is set, not its rotation.
            bot.transform.position = Me.transform.position + Me.transform.forward * distance;
            return bot;
        }

        [Fact]
        public void CameraFollowsTheShipAndTheSniperZoomNarrowsTheView()
        {
            Sail();
            Run("frames 50");
            var camera = Camera.main;
            // After 50 frames the camera must be within 500 units of the ship, which allows for
            // any follow offset.
            Assert.True((camera.transform.position - Me.transform.position).magnitude < 500);
            // The default field of view is kept so it can be compared once zoomed and again after
            // the zoom is left.
            float fov = camera.fieldOfView;

            Run("tap Canvas/Controls/Zoom");
            Run("frames 50");
            Assert.Equal(BattleHudTypeEnum.SniperMode, HudManager.Instance.CurrentHudMode);
            Assert.True(Find("Canvas/SniperScope").activeSelf);
            Assert.True(camera.fieldOfView < fov);
            // A shake of the scope ends: the scope stays where it is put afterwards.
            Run("call HudManager.ShakeSniperUI");
            Run("frames 100");
            var scope = Find("Canvas/SniperScope").transform;
            // The scope is moved by hand to x 5 after the 100 frames; if it is still at 5 one
            // frame later, nothing is still writing its localPosition.
            scope.localPosition = new Vector3(5, 0, 0);
            Run("frames 1");
            Assert.Equal(new Vector3(5, 0, 0), scope.localPosition);

            // A second Zoom tap returns the HUD to Default and must restore exactly the field of
            // view saved before, not an approximate one.
            Run("tap Canvas/Controls/Zoom");
            Assert.Equal(BattleHudTypeEnum.Default, HudManager.Instance.CurrentHudMode);
            Assert.Equal(fov, camera.fieldOfView);
        }

        [Fact]
        public void HudSwitchesModesAndMarksOtherShips()
        {
            Sail();
            Assert.True(Find("Canvas/Controls").activeSelf);
            Assert.False(Find("Canvas/StrategicMap").activeSelf);
            // An enemy 300 units ahead; the 80 frames give the HUD time to show and fill its
            // decal.
            var enemy = Enemy(300);
            Run("frames 80");
            var decal = HudManager.Instance.getPlayerDecal(enemy);
            Assert.True(decal.gameObject.activeSelf);
            // The decal shows the name in upper case and a distance text ending in " m"; the
            // number itself is not checked.
            Assert.Equal(enemy.PlayerName.ToUpper(), decal.playerName.text);
            Assert.EndsWith(" m", decal.distanceText.text);
        }

        [Fact]
        public void MinimapShowsTheShipsAndTheCapturePoints()
        {
            Sail();
            Run("frames 50");
            Assert.True(Find("Canvas/MiniMap/Point1").activeSelf);
            // Capture point 1 is labelled A.
            Assert.Equal("A", Text("Canvas/MiniMap/Point1/Text"));
            // At least one minimap decal must be active and moved off the origin, so the decals
            // are being placed and not left at zero.
            Assert.Contains(MiniMap.Instance.decals, d => d.gameObject.activeSelf && d.transform.localPosition != Vector3.zero);
        }

        [Fact]
        public void KillAddsAFeedLineAndARibbon()
        {
            Sail();
            var enemy = Enemy(300);
            // An amount of -100000 through AddSubHp, with the local player as the source, is
            // enough to kill the enemy here; the local player is then named as the killer.
            enemy.AddSubHp(-100000, Me, null);
            Run("frames 2");
            // The newest feed line is the last LogMessage under Canvas/Log; it names the killer in
            // player1Text and the victim in player2Text.
            var line = Find("Canvas/Log").GetComponentsInChildren<LogMessage>().Last();
            Assert.Equal(Me.PlayerName, line.player1Text.text);
            Assert.Equal(enemy.PlayerName, line.player2Text.text);
            Assert.Contains(Find("Canvas/Ribbons").GetComponentsInChildren<RibbonDecal>(), r => r.gameObject.activeSelf);
            Run("frames 300");
            // After 300 more frames no feed line is left under Canvas/Log, so the lines go away
            // without any action.
            Assert.Empty(Find("Canvas/Log").GetComponentsInChildren<LogMessage>());
        }

        [Fact]
        public void ScoreboardCountsKillsAndTheTimerRunsDown()
        {
            Sail();
            // The timer text is read before the kill and compared 60 frames later, so the
            // countdown must change the text within that time.
            string time = Text("Canvas/ShipIcons/Time");
            Assert.NotEmpty(Find("Canvas/ShipIcons/MyTeam").GetComponentsInChildren<Image>());
            Enemy(300).AddSubHp(-100000, Me, null);
            Run("frames 60");
            Assert.NotEqual(time, Text("Canvas/ShipIcons/Time"));

            Run("tap Canvas/Controls/ScoresButton");
            Assert.Equal(BattleHudTypeEnum.Scores, HudManager.Instance.CurrentHudMode);
            Assert.Equal(Me.PlayerName, Text("Canvas/Scores/Allies/Row1/Name"));
            // The local player heads the Allies table with one kill, the enemy killed above.
            Assert.Equal("1", Text("Canvas/Scores/Allies/Row1/Kills"));
            Run("tap Canvas/Scores/Close");
            Assert.Equal(BattleHudTypeEnum.Default, HudManager.Instance.CurrentHudMode);
        }

        [Fact]
        public void KillCamNamesTheKillerThenSpectatesAnAlly()
        {
            Sail();
            var enemy = Enemy(300);
            Me.SetDeaths(5);
            Me.AddSubHp(-100000, enemy, null);
            // The kill cam opens inside the AddSubHp call, before any frame runs, and names the
            // enemy passed as the killer.
            Assert.Equal(BattleHudTypeEnum.KillCam, HudManager.Instance.CurrentHudMode);
            Assert.Equal(enemy.PlayerName, Text("Canvas/KillCam/Killer/Name"));
            // ToMap stays disabled until the kill-cam cooldown has passed.
            Assert.False(Find("Canvas/KillCam/ToMap").GetComponent<Button>().interactable);

            // The cooldown is taken as seconds at 50 frames each, plus a margin of 10: a cooldown
            // of 3 gives 160 frames.
            Run("frames " + (Constants.Instance.killCamCooldown * 50 + 10));
            Run("tap Canvas/KillCam/ToMap");
            // After the cooldown the same ToMap button enters Observer mode; the watched player is
            // an ally, the camera targets it, and the button label changes to NEXT.
            Assert.Equal(BattleHudTypeEnum.Observer, HudManager.Instance.CurrentHudMode);
            var watched = ObserverMode.Instance.CurrentObservePlayer;
            Assert.False(watched.isEnemy(Me.Team));
            Assert.Equal(watched.transform, CameraControl.Instance.target);
            Assert.Equal("NEXT", Text("Canvas/KillCam/ToMap/Text"));
            Run("frames 50");
            // After 50 frames the main camera has moved to within 500 units of the watched ship.
            Assert.True((Camera.main.transform.position - watched.transform.position).magnitude < 500);
        }

        [Fact]
        public void SettingsChangedInBattleAreKept()
        {
            Sail();
            Run("tap Canvas/Controls/SettingsButton");
            Run("tap Canvas/SettingsPanel/SensetivityPlus");
            Run("tap Canvas/SettingsPanel/VolumeMinus");
            Run("tap Canvas/SettingsPanel/ControlSwap");
            Run("tap Canvas/SettingsPanel/Close");
            // Sensetivity is stored as 11, and the panel later shows it as 5.5, half of the stored
            // value.
            Assert.Equal(11, Settings.Instance.Sensetivity);
            Assert.Equal(ControlTypeEnum.Swap, Settings.Instance.ControlType);
            // The torpedo warning, started again and again, keeps the volume set.
            for (int i = 0; i < 3; i++)
            {
                // The warning is started again on each of three passes, 2 frames apart, to check
                // that no restart sets the source volume back.
                SoundManager.Instance.TorpedoSignalDistance = 100;
                Run("frames 2");
            }
            // 0.9 is the 90% volume left by the single VolumeMinus tap, compared to 3 decimal
            // places.
            Assert.Equal(0.9f, SoundManager.Instance.torpedoSignalSource.volume, 3);

            Run("tap Canvas/Controls/SettingsButton");
            // Reopening the panel shows the kept values: the stored 11 shows as 5.5 and the volume
            // 0.9 as 90%.
            Assert.Equal("5.5", Text("Canvas/SettingsPanel/Sensetivity"));
            Assert.Equal("90%", Text("Canvas/SettingsPanel/Volume"));
        }
    }
}
