// The network lobby through the hangar the start builds: the region, quick battle, the friend room,
// custom rooms with a password; in the battle, the reconnect. Rooms of other players come from the
// rooms file the start reads (GAME_PHOTON_ROOMS).
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Game.Tests
{
    public class LobbyTests : GameTest
    {
        /// <summary>
        /// The name of the active scene, read again on each access so FramesUntil can poll it.
        /// </summary>
        static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Runs one frame at a time until done returns true or max frames have run, and checks done
        /// before each frame; it gives no error on timeout, so the caller checks the outcome
        /// afterwards.
        /// </summary>
        static void FramesUntil(System.Func<bool> done, int max = 300)
        {
            for (int i = 0; i < max && !done(); i++) Run("frames 1");
        }

        /// <summary>
        /// The hangar with other players' rooms in the rooms file: the listed properties C0-C3 as
        /// ServerGameSettings lists them, and the players already in each room.
        /// </summary>
        static void ToHangarWithRooms(params string[] rooms)
        {
            // A new GUID in the file name keeps each test's rooms file separate in the shared temp
            // folder.
            string path = Path.Combine(Path.GetTempPath(), "rooms-" + System.Guid.NewGuid().ToString("N") + ".json");
            // The rooms are joined into one JSON array, so two rooms give [room1,room2] and no
            // rooms give [].
            File.WriteAllText(path, "[" + string.Join(",", rooms) + "]");
            // The variable must be set before ToHangar so the start can read the file; the finally
            // clears it and deletes the file even if ToHangar throws, so later tests start without
            // these rooms.
            System.Environment.SetEnvironmentVariable("GAME_PHOTON_ROOMS", path);
            try { ToHangar(); }
            finally { System.Environment.SetEnvironmentVariable("GAME_PHOTON_ROOMS", null); File.Delete(path); }
        }

        /// <summary>
        /// Builds one room as JSON text without escaping, so name and password must not contain
        /// quotes or backslashes; each room holds 10 with 3 players already in, C0 is the map, C1
        /// the mode as its enum number, C2 the Elo and C3 the password, where an empty string means
        /// no password.
        /// </summary>
        static string Room(string name, GameModeEnum mode, int elo, string password, bool open = true) =>
            "{\"name\":\"" + name + "\",\"lobby\":\"naval\",\"lobbyType\":2,\"maxPlayers\":10,\"players\":3,\"open\":" + (open ? "true" : "false")
            + ",\"properties\":{\"C0\":\"Antilles\",\"C1\":" + (int)mode + ",\"C2\":" + elo + ",\"C3\":\"" + password + "\",\"P1\":1,\"P3\":0}}";

        [Fact]
        public void ANewPlayerConnectsToTheBestRegionAndTheChosenOneIsNext()
        {
            ToHangar();
            // 300 frames let the first connection pick a region; the checks expect eu, shown as
            // EU.
            Run("frames 300");
            Assert.Equal(CloudRegionCode.eu, PhotonNetwork.networkingPeer.CloudRegion);
            Assert.Equal("EU", Text("Canvas/RegionSwitcher/Code"));
            Assert.True(Find("Canvas/RegionSwitcher/OpenButton").GetComponent<Button>().interactable);

            // Passing true to FindObjectsOfType includes inactive objects, so the us entry is
            // found even while the region list is closed.
            var us = Object.FindObjectsOfType<RegionDrawable>(true).First(r => r.CurrentRegion == CloudRegionCode.us);
            // Invoking onClick directly selects us without opening the list; the game then goes
            // back through the Preloader scene and reconnects.
            us.GetComponent<Button>().onClick.Invoke();
            FramesUntil(() => Scene == "Preloader");
            // The test waits first for Preloader and then for Hangar with insideLobby, so the
            // check below reads the region of the new connection and not the old one.
            FramesUntil(() => Scene == "Hangar" && PhotonNetwork.insideLobby);
            Assert.Equal(CloudRegionCode.us, PhotonNetwork.networkingPeer.CloudRegion);
        }

        [Fact]
        public void TheRegionChosenInTheSettingsIsTheNextOneConnectedTo()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/SettingsButton");
            // Three RegionPlus taps step the setting to ASIA.
            for (int i = 0; i < 3; i++) Run("tap Canvas/Windows/Settings/General/RegionPlus");
            Assert.Equal("ASIA", Text("Canvas/Windows/Settings/General/Region"));

            // Disconnecting before the second ToHangar makes the next connection use the region
            // that was chosen.
            PhotonNetwork.Disconnect();
            ToHangar();
            Assert.Equal(CloudRegionCode.asia, PhotonNetwork.networkingPeer.CloudRegion);
        }

        [Fact]
        public void QuickBattleMakesARoomForThePlayerAndLoadsItsMap()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/PlayGame/BattleButton");
            // The matchmaking window shows as soon as the button is tapped, before any frame runs.
            Assert.True(Shown("Canvas/Matchmaking/Window"));

            FramesUntil(() => Scene == "Antilles");
            Assert.Equal("Antilles", Scene);
            // With no rooms listed, quick battle creates its own: TeamDeathmatch, Elo 1500 equal
            // to the player's ELo property, and an empty C3, so no password.
            var room = PhotonNetwork.room.CustomProperties;
            Assert.Equal((int)GameModeEnum.TeamDeathmatch, room["C1"]);
            Assert.Equal(1500, room["C2"]);
            Assert.Equal("", room["C3"]);
            Assert.Equal(1500, PhotonNetwork.player.CustomProperties["ELo"]);
            Assert.False(Matchmaking.Instance.ShowTimerFlag);
        }

        [Fact]
        public void QuickBattleJoinsARoomNearThePlayersEloOfTheModeWithoutPassword()
        {
            // Far is 1000 Elo away from 1500, Locked has a password and Other mode is Epicenter,
            // so only Near, 100 above, fits the mode, Elo and password rules.
            ToHangarWithRooms(Room("Far", GameModeEnum.TeamDeathmatch, 2500, ""), Room("Locked", GameModeEnum.TeamDeathmatch, 1500, "sea"),
                Room("Other mode", GameModeEnum.Epicenter, 1500, ""), Room("Near", GameModeEnum.TeamDeathmatch, 1600, ""));

            Run("tap Canvas/Windows/Main/PlayGame/BattleButton");
            FramesUntil(() => Scene == "Antilles");
            Assert.Equal("Near", PhotonNetwork.room.Name);
        }

        [Fact]
        public void TheFriendsRoomIsFoundByTheFriendsNameAndJoined()
        {
            // A single WaitForFriend room whose C3 password is the friend's name with a capital
            // letter.
            ToHangarWithRooms(Room("Bob417 room", GameModeEnum.WaitForFriend, 1500, "Bob"));

            Run("tap Canvas/Windows/Main/PlayGame/FriendButton");
            Run("frames 2");
            Assert.True(Find("Canvas/Windows/Main/FriendInvite/Panel/CreateButton").GetComponent<Button>().interactable);
            // The name is typed in lower case and the room is still found, so the match ignores
            // case.
            Run("type Canvas/Windows/Main/FriendInvite/Panel/FriendName bob");
            Run("frames 2");
            // Two frames after typing, the spinner is gone and FindGameButton is enabled.
            Assert.False(Shown("Canvas/Windows/Main/FriendInvite/Panel/Spinner"));
            Assert.True(Find("Canvas/Windows/Main/FriendInvite/Panel/FindGameButton").GetComponent<Button>().interactable);

            Run("tap Canvas/Windows/Main/FriendInvite/Panel/FindGameButton");
            Run("frames 2");
            Assert.Equal("Bob417 room", PhotonNetwork.room.Name);
            // Joining as a friend sets the player's Friend property to 1 and adds the typed name,
            // followed by a comma, to FriendList.
            Assert.Equal(1, PhotonNetwork.player.CustomProperties["Friend"]);
            Assert.Equal("bob,", PlayerInfo.Instance.FriendList);
            // The guest waits in the hangar until the host starts the battle.
            Assert.Equal("Hangar", Scene);
            Assert.True(Shown("Canvas/Matchmaking/Window"));
        }

        [Fact]
        public void TheRoomsAreListedAClosedOneAndAWrongPasswordAreRefusedThenTheRoomIsJoined()
        {
            ToHangarWithRooms(Room("Closed", GameModeEnum.TeamDeathmatch, 1500, "", open: false), Room("Locked", GameModeEnum.TeamDeathmatch, 1500, "sea"));

            Run("tap Canvas/Windows/Main/PlayGame/CustomGameButton");
            Run("frames 5");
            // Every row is an instance of a RoomRow prefab named RoomRow(Clone); the plain path
            // finds the first and [1] the second, in the order of the rooms file.
            const string row = "Canvas/Windows/CustomGame/Rooms/RoomRow(Clone)";
            Assert.Equal("Closed", Text(row + "/Name"));
            // 3/10 is the number of players already in over maxPlayers, both taken from Room.
            Assert.Equal("3/10", Text(row + "/Players"));
            Assert.Equal("Locked", Text(row + "[1]/Name"));
            Assert.True(Shown(row + "[1]/Lock"));

            // Tapping the closed room does not join it; a message box naming the room appears, and
            // OK returns to the room list.
            Run("tap " + row);
            Run("frames 2");
            Assert.False(PhotonNetwork.inRoom);
            Assert.Contains("Closed", Text("Canvas/MessageBox/Window/Message/Text"));
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            Assert.True(Shown("Canvas/Windows/CustomGame"));

            Run("tap " + row + "[1]");
            // After a wrong password the box stays open, with Wrong password. as the field's
            // placeholder, so the right one can be typed into the same box.
            Run("type Canvas/MessageBox/Window/InputField/Input wind");
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            Assert.Equal("Wrong password.", Text("Canvas/MessageBox/Window/InputField/Input/Placeholder"));
            Assert.False(PhotonNetwork.inRoom);

            Run("type Canvas/MessageBox/Window/InputField/Input sea");
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            FramesUntil(() => Scene == "Antilles");
            Assert.Equal("Locked", PhotonNetwork.room.Name);
        }

        [Fact]
        public void AfterADroppedConnectionThePlayerIsBackInTheRoomWithItsShipsStateTheScoresAndTheBots()
        {
            ToHangarWithRooms(Room("Held", GameModeEnum.TeamDeathmatch, 1500, ""));
            Run("tap Canvas/Windows/Main/PlayGame/CustomGameButton");
            Run("frames 5");
            Run("tap Canvas/Windows/CustomGame/Rooms/RoomRow(Clone)");
            // The row's room has an empty C3, so the tap joins it without a password; 250 frames
            // let the battle load before the respawn.
            Run("frames 250");
            Run("tap Canvas/StrategicMap/RespawnButton");
            Run("frames 10");
            // Slot 0's shot times are all set to 7.25, a value easy to tell apart from new ones
            // after the reconnect.
            var guns = NetworkManager.Instance.LocalPlayer.GetComponent<EquipmentController>().slots[0];
            guns.LastShootTimes = guns.LastShootTimes.Select(t => 7.25f).ToArray();
            var at = NetworkManager.Instance.LocalPlayer.transform.position;
            // The team points 34 and 61 are set by hand and must come back unchanged as a pair.
            CheckPointManager.instance.BluePointCount = 34;
            CheckPointManager.instance.RedPointCount = 61;
            // The bot count is taken before the drop so it can be compared afterwards.
            int bots = Object.FindObjectsOfType<BaseBotNetWork>().Length;
            // A bot may come back on another ship; the repair ability it shares keeps its state.
            foreach (var b in Object.FindObjectsOfType<BaseBotNetWork>())
                b.equipmentController.slots[2].LastShootTimes = b.equipmentController.slots[2].LastShootTimes.Select(t => 7.25f).ToArray();

            // EmulateDisconnect shows the ConnectionLost panel at once; the test then allows up to
            // 1000 frames to get back into the room and 2 more for things to settle.
            Run("call PhotonReconnector.EmulateDisconnect");
            Assert.True(Shown("Canvas/ConnectionLost"));
            Assert.Equal("Connection lost", Text("Canvas/ConnectionLost/Status"));
            FramesUntil(() => PhotonNetwork.inRoom, 1000);
            Run("frames 2");

            Assert.False(Shown("Canvas/ConnectionLost"));
            var me = NetworkManager.Instance.LocalPlayer;
            Assert.Equal("Held", PhotonNetwork.room.Name);
            // The ship must be at exactly the position saved before the drop, with no tolerance.
            Assert.Equal(at, me.transform.position);
            Assert.All(me.GetComponent<EquipmentController>().slots[0].LastShootTimes, t => Assert.Equal(7.25f, t));
            Assert.Equal((34, 61), (CheckPointManager.instance.BluePointCount, CheckPointManager.instance.RedPointCount));
            var bot = Object.FindObjectsOfType<BaseBotNetWork>();
            // bots > 0 keeps the test from passing with no bots at all, where the count check
            // alone would compare two empty lists.
            Assert.True(bots > 0 && bot.Length == bots);
            Assert.All(bot, b => Assert.All(b.equipmentController.slots[2].LastShootTimes, t => Assert.Equal(7.25f, t)));
            var botAt = bot[0].transform.position;
            // ThrottleUp and 100 frames must move both the player and the first bot, so both are
            // still moving after the reconnect.
            Run("tap Canvas/Controls/ThrottleUp");
            Run("frames 100");
            Assert.NotEqual(at, me.transform.position);
            Assert.NotEqual(botAt, bot[0].transform.position);
        }

        [Fact]
        public void AChatLineSentInBattleIsShownWithTheSendersName()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/PlayGame/BattleButton");
            FramesUntil(() => Scene == "Antilles");
            Run("frames 5");

            Run("type Canvas/Chat/Input hello fleet");
            Run("tap Canvas/Chat/SendButton");
            // The sent line shows the sender's playerName, a colon and the text, and the input is
            // cleared after sending.
            Assert.Equal(PhotonNetwork.playerName + ": hello fleet", Text("Canvas/Chat/Messages/ChatLine(Clone)"));
            Assert.Equal("", Find("Canvas/Chat/Input").GetComponent<InputField>().text);
        }
}
}
