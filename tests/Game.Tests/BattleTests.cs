// The battle: a quick battle from the hangar's Battle button on the Antilles map against bots, and the
// tutorial battle, through the scenes the start builds.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BattleTests : GameTest
    {
        /// <summary>
        /// Me and Bots are read again from NetworkManager on every access, so they follow players
        /// who join or respawn; Bots builds a new array each time.
        /// </summary>
        static BaseNetworkPlayer Me => NetworkManager.Instance.LocalPlayer;
        /// <summary>
        /// Filters only by isBot, so it holds bots of both teams; the tests pick enemies with
        /// isEnemy(Me.Team).
        /// </summary>
        static BaseNetworkPlayer[] Bots => NetworkManager.Instance.Players.Where(p => p.isBot()).ToArray();

        /// <summary>
        /// Path prefix of the message box window, joined below with Caption, Buttons/... or
        /// Message/Text.
        /// </summary>
        const string Box = "Canvas/MessageBox/Window/";

        /// <summary>From the hangar's Battle button (after the typed lines in port) into the Antilles room, waiting one second for players.</summary>
        static void EnterBattle(params string[] inPort)
        {
            // The in-port lines run after the hangar is reached and before the Battle tap, so
            // purchases and settings made there apply to the ship taken into battle.
            ToHangar();
            foreach (var line in inPort) Run(line);
            // Set on the shared Constants instance before the tap so the room start uses them;
            // AnIdleVipPlayerIsLaunchedOnceTheMatchHandsOutThePoints sets a wait of 12 instead and
            // leaves battleStartTime as it is.
            Constants.Instance.battleStartWaitForOtherPlayers = 1;
            Constants.Instance.battleStartTime = 0;
            Run("tap Canvas/Windows/Main/PlayGame/BattleButton");
            // Every test that calls this asserts on the room state directly after these 250
            // frames, so the room must have filled and started by then.
            Run("frames 250");
        }

        /// <summary>Into the battle and onto the sea at the start point; the match has begun.</summary>
        static void Sail(params string[] inPort)
        {
            EnterBattle(inPort);
            // The battle opens on the strategic map, as the first test checks, and the respawn
            // button on it puts the ship on the sea.
            Run("tap Canvas/StrategicMap/RespawnButton");
            Run("frames 10");
        }

        /// <summary>An enemy bot that stays where it is put, at a distance and bearing from the local ship.</summary>
        static BaseNetworkPlayer Target(float distance, float bearing, float heading)
        {
            // First throws if no enemy bot is present, so this needs EnterBattle to have filled
            // the room.
            var bot = Bots.First(b => b.isEnemy(Me.Team));
            // Every bot gets isZombie, not only the chosen one, so none of the others moves into
            // the line of fire.
            foreach (var other in Bots) other.GetComponent<BotBoatAvatar>().isZombie = true;
            // Vector3.forward is turned about the vertical axis by the local heading plus bearing,
            // then scaled by distance. Example: local heading 0 and bearing 90 give Euler(0, 90,
            // 0) * (0, 0, 1) = (1, 0, 0), so a distance of 200 puts the bot 200 units along +x,
            // abeam to starboard.
            var at = Me.transform.position + Quaternion.Euler(0, Me.transform.eulerAngles.y + bearing, 0) * Vector3.forward * distance;
            // heading is an absolute world yaw and not relative to the local ship: 0 faces +z and
            // 90 faces +x.
            bot.transform.SetPositionAndRotation(at, Quaternion.Euler(0, heading, 0));
            return bot;
        }

        static void FreezeBots()
        {
            // Freezes the bots in the same way Target does but moves none of them; used where the
            // test places the local ship itself.
            foreach (var bot in Bots) bot.GetComponent<BotBoatAvatar>().isZombie = true;
        }

        /// <summary>
        /// Hard currency balance read as an int; compared before and after a purchase to check its
        /// price.
        /// </summary>
        static int Hard => (int)CurrencyManager.Instance.GetCurrency(CurrencyType.Hard).value;

        [Fact]
        public void MatchStartsFillsTheRoomWithBotsAndCountsDown()
        {
            EnterBattle();
            Assert.Equal(BattleHudTypeEnum.StrategicMode, HudManager.Instance.CurrentHudMode);
            // Eight players: the local one plus the seven bots counted on the next line, each
            // alive, with a ship and a name starting with Bot_.
            Assert.Equal(8, NetworkManager.Instance.Players.Count);
            Assert.Equal(7, Bots.Count(b => b.isLife && b.CurrentShip != null && b.name.StartsWith("Bot_")));
            Assert.All(Bots, b => Assert.Equal(1500, b.GetComponent<BaseBotNetWork>().BotElo));
            // Once the match has started the room no longer shows to clients listing rooms.
            Assert.False(PhotonNetwork.room.IsVisible);
            Assert.True(NetworkObjectManager.instance.GameHasBegun);
            Assert.Equal("Start!", Text("Canvas/StartMatch/Time"));
        }

        [Fact]
        public void WonMatchShowsVictoryAndTheResultsInPort()
        {
            Sail();
            // EndGame gets the local team as the winner; the Victory panel and a WinCount of 1 are
            // checked at once, with no frames run in between.
            Run("call EndMatch.EndGame " + Me.Team);
            Assert.True(Find("Canvas/Scores/Victory").activeSelf);
            Assert.Equal(1, PlayerInfo.Instance.WinCount);
            Run("frames 110");
            Run("tap Canvas/Scores/Close");
            // Runs one frame at a time, at most 500 times, and stops as soon as Hangar is the
            // active scene; if the limit runs out, the Results assert fails.
            for (int i = 0; i < 500 && SceneManager.GetActiveScene().name != "Hangar"; i++) Run("frames 1");
            Run("frames 10");
            Assert.True(Find("Canvas/Windows/Results").activeSelf);
        }

        [Fact]
        public void SpawnsAtTheStartPointAndRespawnsFromTheMapAfterSinking()
        {
            // A second ship in the fleet, so each respawn passes on to the next ship; the third slot stays empty.
            EnterBattle("call MainMenuWindowsExample.OpenWindow Fleet", "tap Canvas/Windows/Fleet/Tabs/All", "tap Canvas/Windows/Fleet/Content/ship_cl1",
                "tap Canvas/Windows/Fleet/BuyButtons/SoftPrice", "tap Canvas/MessageBox/Window/Buttons/OkButton", "call MainMenuWindowsExample.GoMain");
            // The spawn point is read before the respawn, so the distance check compares with
            // where the ship was sent; anything within 150 units passes.
            var point = Me.CurrentSpawnPoint.transform.position;
            Run("tap Canvas/StrategicMap/RespawnButton");
            Assert.True(Me.isLife);
            Assert.True((Me.transform.position - point).magnitude < 150);
            Assert.Equal(BattleHudTypeEnum.Default, HudManager.Instance.CurrentHudMode);
            // On spawning, the ship's info is published in the Photon player's custom properties
            // under player.shipinfo.
            Assert.NotNull(PhotonNetwork.player.CustomProperties["player.shipinfo"]);

            // HP 0 sinks the ship at once, and the HUD is already in kill-cam mode on the next
            // line, with no frames run.
            Me.SetHP(0);
            Assert.Equal(BattleHudTypeEnum.KillCam, HudManager.Instance.CurrentHudMode);
            // The 260-frame waits come before the ToMap and Respawn taps, and the test expects
            // both buttons to work after them.
            Run("frames 260");
            Run("tap Canvas/KillCam/ToMap");
            Assert.Equal(BattleHudTypeEnum.StrategicMode, HudManager.Instance.CurrentHudMode);
            Run("frames 260");
            Run("tap Canvas/StrategicMap/RespawnButton");
            Assert.True(Me.isLife);
            // Deaths of 1 shows the sinking was counted once; a non-null CurrentSlot.Item shows a
            // ship from the fleet was taken for this respawn.
            Assert.Equal(1, Me.Deaths);
            Assert.NotNull(ShipSlotManager.Instance.CurrentSlot.Item);
            // The aft mount of a ship not yet upgraded stays locked and empty.
            Run("frames 2");
            // Counts MainCannon components including inactive ones; the count must equal the first
            // slot's weapon list, so a locked mount adds no cannon object.
            Assert.Equal(Me.equipmentController.slots[0].weapons.Count, Me.GetComponentsInChildren<MainCannon>(true).Length);
        }

        [Fact]
        public void AnIdleVipPlayerIsLaunchedOnceTheMatchHandsOutThePoints()
        {
            ToHangar();
            // Three days of premium; the wait of 12 keeps the match from starting while the checks
            // below run.
            Run("call CurrencyManager.ActivatePremium 3");
            Constants.Instance.battleStartWaitForOtherPlayers = 12;
            Run("tap Canvas/Windows/Main/PlayGame/BattleButton");
            Run("frames 300");
            // Runs 10 frames at a time, at most 200 times, until the local ship is alive;
            // GameHasBegun still being false shows that the launch came before the match start.
            for (int i = 0; i < 200 && !Me.isLife; i++) Run("frames 10");
            Assert.True(Me.isLife);
            Assert.False(NetworkObjectManager.instance.GameHasBegun);
            // The close-up before the start keeps looking at a ship heading due north.
            Me.transform.rotation = Quaternion.identity;
            Run("frames 100");
            var view = CameraControl.Instance.transform;
            Assert.True(Vector3.Angle(view.forward, Me.transform.position - view.position) < 30);
        }

        [Fact]
        public void ExitAsksFirstAndLeavingReturnsToPortWithTheQuitRecorded()
        {
            Sail();
            Run("tap Canvas/Controls/Exit");
            // Exit asks before leaving: No closes the box and keeps the player in battle, and only
            // the second Exit, confirmed with Ok, leaves.
            Assert.Equal("LEAVE BATTLE", Text(Box + "Caption"));
            Run("tap " + Box + "Buttons/NoButton");
            Assert.False(Shown(Box));
            Run("tap Canvas/Controls/Exit");
            Run("tap " + Box + "Buttons/OkButton");
            for (int i = 0; i < 500 && SceneManager.GetActiveScene().name != "Hangar"; i++) Run("frames 1");
            // The stats string compared here is the one recorded for a match left through the Exit
            // confirmation.
            Assert.Equal("Q0_0", PlayerInfo.Instance.LastMatchesStats);
        }

        [Fact]
        public void ALostConnectionShowsItsMessage()
        {
            EnterBattle();
            Run("call PhotonReconnector.EmulateDisconnect");
            Run("frames 600");
            Assert.Equal("Connection to the server was lost.", Text(Box + "Message/Text"));
        }

        [Fact]
        public void AimUpAndDownTiltTheViewTheOtherWayWithInvertY()
        {
            // Invert Y is switched on in port before sailing, so the battle camera starts with it.
            Sail("tap Canvas/Windows/Main/SettingsButton", "tap Canvas/Windows/Settings/ControlsTab", "tap Canvas/Windows/Settings/Controls/InvertYButton",
                "tap Canvas/Windows/Settings/BackButton");
            var view = CameraControl.Instance.transform;
            // In Unity a larger eulerAngles.x pitches the view down, so with Invert Y the AimUp
            // tap must raise x by more than 5 degrees and AimDown must bring it more than 5 below
            // that again.
            float pitch = view.eulerAngles.x;
            Run("tap Canvas/Controls/AimUp");
            Run("frames 30");
            float lowered = view.eulerAngles.x;
            Assert.True(lowered > pitch + 5);
            Run("tap Canvas/Controls/AimDown");
            Run("frames 30");
            Assert.True(view.eulerAngles.x < lowered - 5);
        }

        [Fact]
        public void ThrottleAndRudderSailTheShip()
        {
            Sail();
            var start = Me.transform.position;
            for (int i = 0; i < 3; i++) Run("tap Canvas/Controls/ThrottleUp");
            Run("frames 150");
            // The dot product with forward measures progress along the heading only, so sideways
            // drift does not count toward the 50 units.
            Assert.True(Vector3.Dot(Me.transform.position - start, Me.transform.forward) > 50);
            // The speedometer text is parsed as an int; 36 is also the base Speed that the buff
            // test multiplies.
            Assert.InRange(int.Parse(Text("Canvas/Controls/Speedometer/Speed")), 35, 36);
            var heading = Me.transform.eulerAngles.y;
            Run("tap Canvas/Controls/RudderRight");
            Run("frames 100");
            // Wraps the heading change into -180..180 before taking its size. Example: from 350 to
            // 20, the difference is -330; Repeat(-150, 360) = 210, and 210 - 180 = 30, a 30-degree
            // turn across north.
            Assert.True(Mathf.Abs(Mathf.Repeat(Me.transform.eulerAngles.y - heading + 180, 360) - 180) > 30);
        }

        [Fact]
        public void GunsHitAndSinkAnEnemyAndRefuseToFireWhileReloading()
        {
            Sail();
            // Target 250 units dead ahead of the local ship, facing world yaw 90.
            var target = Target(250, 0, 90);
            // hp is read after these 100 frames, so only the loss from the shot below is measured.
            Run("frames 100");
            int hp = target.CurrentHp;
            Run("tap Canvas/Controls/ShootButton1");
            Run("frames 50");
            Assert.True(target.CurrentHp < hp);
            var decal = HudManager.Instance.getPlayerDecal(target);
            // Waits up to 60 frames for the damage decal, whose text must equal the HP lost; for
            // example 1000 down to 820 shows 180.
            for (int i = 0; i < 60 && !decal.DamageDecal.activeSelf; i++) Run("frames 1");
            Assert.Equal((hp - target.CurrentHp).ToString(), decal.damageDecalText.text);

            // The second shot comes right after the first: LastShootTime and the target's HP must
            // both stay as they were, so the gun did not fire while reloading.
            var gun = Me.equipmentController.slots[0].weapons[0];
            float shot = gun.LastShootTime;
            hp = target.CurrentHp;
            Run("tap Canvas/Controls/ShootButton1");
            Run("frames 50");
            Assert.Equal(shot, gun.LastShootTime);
            Assert.Equal(hp, target.CurrentHp);

            // HP 50 makes the next hit fatal; the test expects the reload to be over after these
            // 60 frames.
            target.SetHP(50);
            Run("frames 60");
            Run("tap Canvas/Controls/ShootButton1");
            Run("frames 50");
            Assert.False(target.isLife);
            Assert.Equal(1, Me.Kills);
            Assert.Equal(1, target.Deaths);
        }

        [Fact]
        public void TorpedoesRunToATargetAbeam()
        {
            Sail();
            var target = Target(200, 90, 0);
            // The tubes look to starboard: the view turns there.
            Run("tap Canvas/Controls/AimRight");
            var view = CameraControl.Instance.transform;
            for (int i = 0; i < 100 && Mathf.Repeat(view.eulerAngles.y - Me.transform.eulerAngles.y, 360) < 80; i++) Run("frames 1");
            Run("tap Canvas/Controls/AimStop");
            Run("frames 120");
            int hp = target.CurrentHp;
            Run("tap Canvas/Controls/ShootButton2");
            // The first ShootButton2 tap only switches the main mode to torpedoes; the second one
            // launches, and three TorpedoBullet objects must exist at once.
            Assert.Equal(EquipmentTypes.Torpedo, Me.equipmentController.CurrentMainMode.inventoryItem.equipmentType);
            Run("tap Canvas/Controls/ShootButton2");
            Assert.Equal(3, Object.FindObjectsOfType<TorpedoBullet>().Length);
            Run("frames 250");
            // After 250 frames the target, 200 units abeam, must have lost at least 900 HP.
            Assert.True(target.CurrentHp <= hp - 900);
        }

        [Fact]
        public void RepairAbilityRestoresHitPoints()
        {
            Sail();
            // HP set to 500 leaves something to repair; the first weapon of slot 2 is cast to
            // Ability and must be active right after the tap.
            Me.SetHP(500);
            Run("frames 60");
            Run("tap Canvas/Controls/ShootButton3");
            Assert.True(((Ability)Me.equipmentController.slots[2].weapons[0]).active);
            Run("frames 100");
            Assert.True(Me.CurrentHp > 500);
        }

        [Fact]
        public void BoughtDiveTakesTheShipUnderOnItsOxygen()
        {
            const string Artillery = "tap Canvas/Windows/Artillery/";
            // The dive ability is bought in port for hard currency into slot 3, confirmed and the
            // window closed before sailing; ShootButton3 then uses it.
            Sail("call MainMenuWindowsExample.OpenWindow Artillery", Artillery + "Tabs/Slot3", Artillery + "Content/ability_dive",
                Artillery + "BuyButtons/HardPrice", "tap " + Box + "Buttons/OkButton", Artillery + "Close");
            Run("tap Canvas/Controls/ShootButton3");
            Run("frames 100");
            Assert.True(Me.IsUnderWater);
            Assert.True(Shown("Canvas/Oxygen/Bar"));
        }

        [Fact]
        public void BoughtBuffSpeedsUpTheNextShipAndFireBurns()
        {
            EnterBattle();
            int hard = Hard;
            Run("tap Canvas/StrategicMap/Buffs/BuffTemplate(Clone)/Buy");
            // The buff costs 5 hard, and its icon is the one child of BuffIcons.
            Assert.Equal(hard - 5, Hard);
            Assert.Equal(1, Find("Canvas/BuffIcons").transform.childCount);
            Run("tap Canvas/StrategicMap/RespawnButton");
            // The buff bought on the map applies to the ship taken at the next respawn: 36 * 1.2 =
            // 43.2, compared to 2 decimal places.
            Assert.Equal(36 * 1.2f, Me.CurrentShip.CachedCharacteristics[CharacteristicsEnum.Speed], 2);

            // Fire from an enemy adds a second icon; after 110 frames HP must be down by 2 * MaxHp
            // / 100 in integer arithmetic, e.g. MaxHp 1000 gives 1000 - 20 = 980, and MaxHp 1050
            // gives 2100 / 100 = 21.
            Me.AddDot(Bots.First(b => b.isEnemy(Me.Team)), BaseNetworkPlayer.DotStatus.fire);
            Assert.Equal(2, Find("Canvas/BuffIcons").transform.childCount);
            Run("frames 110");
            Assert.Equal(Me.MaxHp - 2 * Me.MaxHp / 100, Me.CurrentHp);
        }

        [Fact]
        public void HoldingAPointCapturesItAndScores()
        {
            Sail();
            FreezeBots();
            bool captured = false;
            // The listener is added before the ship moves onto the point, and captured turns true
            // when LocalPlayerCapture fires.
            GameEventManager.Instance.AddListener(GameEventTypeEnum.LocalPlayerCapture, p => captured = true);
            // First throws if the map has no point named A.
            var point = Object.FindObjectsOfType<CheckPoint>().First(c => c.PointName == "A");
            // Four unlettered points there too: they take the three marks in turn and the fourth finds none.
            for (int i = 1; i <= 4; i++)
            {
                // Each extra point has a PhotonView on its object, stands exactly on A and is
                // named 1 to 4.
                var extra = new GameObject("CheckPoint" + i, typeof(PhotonView));
                extra.transform.position = point.transform.position;
                extra.AddComponent<CheckPoint>().PointName = i.ToString();
            }
            // The local ship is moved onto A; with the bots frozen, no one contests it during the
            // 600 frames.
            Me.transform.position = point.transform.position;
            Run("frames 600");
            Assert.True(Shown("Canvas/Score/Capture"));
            // Status and Team are compared through ToString, so the point's status must carry the
            // same name as the team.
            Assert.Equal(Me.Team.ToString(), point.Status.ToString());
            Assert.True(captured);
            // The BlueScore text is parsed, so the test expects the local team to score on the
            // blue side.
            Assert.True(int.Parse(Text("Canvas/Score/BlueScore")) > 0);
        }

        [Fact]
        public void BotsSailFireAndComeBackAfterSinking()
        {
            Sail();
            var bot = Bots.First(b => b.isEnemy(Me.Team));
            var start = bot.transform.position;
            // The local ship is put 250 units ahead of the enemy bot; 300 frames later the bot
            // must have moved more than 50 units and fired at least once (LastShootTime > 0).
            Me.transform.position = start + bot.transform.forward * 250;
            Run("frames 300");
            Assert.True((bot.transform.position - start).magnitude > 50);
            Assert.True(bot.equipmentController.slots[0].weapons[0].LastShootTime > 0);

            bot.SetHP(0);
            Assert.False(bot.isLife);
            Run("frames 300");
            // Within 300 frames the sunk bot must be back, alive and at full HP.
            Assert.True(bot.isLife);
            Assert.Equal(bot.MaxHp, bot.CurrentHp);
        }

        [Fact]
        public void EnemiesAreSpottedOnlyWithinRadarRange()
        {
            Sail();
            var target = Target(800, 0, 0);
            Assert.False(VisionManager.Instance.GetVisible(target, Me));
            target.transform.position = Me.transform.position + Me.transform.forward * 300;
            Assert.True(VisionManager.Instance.GetVisible(target, Me));
            Run("frames 60");
            Assert.True(Find("Canvas/Vision/Spotted").activeSelf);
        }

        [Fact]
        public void SayingGGCostsHardCurrencyAndCounts()
        {
            Sail();
            int hard = Hard;
            Run("tap Canvas/Controls/GG/BuyButton");
            Assert.Equal(hard - ShopManager.Instance.priceGGHard, Hard);
            Assert.Equal(1, Me.GGcount);
            Assert.Equal(1, PhotonNetwork.player.CustomProperties["player.gg"]);
            Assert.Equal(1, Me.GetPlayerCashedInfo().GGcount);

            // Without the gold the button is off, and on again once the gold is there.
            var button = Find("Canvas/Controls/GG/BuyButton").GetComponent<Button>();
            Run("call CurrencyManager.SpendCurrencyValue Hard " + Hard + " true");
            Assert.False(button.interactable);
            Run("call CurrencyManager.AddCurrencyValue Hard 100 true");
            Assert.True(button.interactable);
        }

        [Fact]
        public void SinkingEveryShipOfATeamEndsTheMatch()
        {
            Sail();
            var enemies = Bots.Where(b => b.isEnemy(Me.Team)).ToArray();
            // Every enemy except the first gets Deaths equal to its BotEquip.LifeCount, using up
            // its lives; the check must still not end the match while enemies[0] has lives left.
            foreach (var bot in enemies.Skip(1)) bot.SetDeaths(bot.GetComponent<BotEquip>().LifeCount);
            EndMatch.instance.CheckEndGameByAllShipDestroyed();
            Assert.False(EndMatch.instance.isEndMatch);
            // A bot's lives are counted as it came, though each respawn takes one from BotEquip.
            enemies[0].SetHP(0);
            // The first sinking is followed by 300 frames for the respawn; only the second sinking
            // uses up the last life, and then the match ends with the local team as winner.
            Run("frames 300");
            enemies[0].SetHP(0);
            Assert.True(EndMatch.instance.isEndMatch);
            Assert.Equal(Me.Team, EndMatch.instance.TeamWinner);
        }

        [Fact]
        public void TheMatchEndingAfterThePlayersLastLossLeavesTheKillCamReady()
        {
            Sail();
            // Deaths of 1 before sinking makes this the last loss; after the match ends, the kill
            // cam's ToMap button must still read OBSERVE and be usable.
            Me.SetDeaths(1);
            Me.SetHP(0);
            Run("call EndMatch.EndGame " + Me.Team);
            Run("frames 300");
            Assert.Equal("OBSERVE", Text("Canvas/KillCam/ToMap/Text"));
            Assert.True(Find("Canvas/KillCam/ToMap").GetComponent<Button>().interactable);
        }

        [Fact]
        public void SinkingCreditsTheKillerAndAssistsTheOtherShooters()
        {
            Sail();
            FreezeBots();
            var enemy = Bots.First(b => b.isEnemy(Me.Team));
            var ally = Bots.First(b => !b.isEnemy(Me.Team));
            // AddSubHp with a negative amount deals damage from the given source: 100 from the
            // ally, then exactly the remaining HP from the local player, so Me gets the kill and
            // the ally only an assist.
            enemy.AddSubHp(-100, ally, null);
            enemy.AddSubHp(-enemy.CurrentHp, Me, null);
            Assert.Equal(1, Me.Kills);
            Assert.Equal(1, ally.Assists);
            Assert.Equal(0, ally.Kills);
            // A further hit on the sunk ship leaves HP at 0 and Deaths at 1, so damage after
            // sinking is not counted again.
            enemy.AddSubHp(-100, Me, null);
            Assert.Equal(0, enemy.CurrentHp);
            Assert.Equal(1, enemy.Deaths);
        }

        [Fact]
        public void TutorialGivesItsShipAndATargetWhoseSinkingReturnsToPort()
        {
            ToHangar();
            // After 300 frames the Tutorial scene must run with ship_dd1; Single throws unless
            // exactly one bot is there.
            Run("call WelcomeScreenViewer.StartTutorial");
            Run("frames 300");
            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
            Assert.Equal("ship_dd1", Me.CurrentShip.id);
            var target = Bots.Single();
            Run("tap Canvas/Controls/ThrottleUp");
            Run("frames 300");
            // After sailing for 300 frames, HP 50 lets one shot sink the target; the sinking must
            // bring back the Hangar scene within the 500 frames checked.
            target.SetHP(50);
            Run("tap Canvas/Controls/ShootButton1");
            Run("frames 100");
            Assert.False(target.isLife);
            for (int i = 0; i < 500 && SceneManager.GetActiveScene().name != "Hangar"; i++) Run("frames 1");
            Assert.Equal("Hangar", SceneManager.GetActiveScene().name);
        }
    }
}
