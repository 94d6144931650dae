// The network lobby through the hangar the start builds: the region, quick battle, the friend room,
// custom rooms with a password; in the battle, the reconnect. Rooms of other players are held on the
// in-process server by the test.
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
        static string Scene => SceneManager.GetActiveScene().name;

        static void ToHangar()
        {
            StartGame();
            for (int i = 0; i < 500 && Scene != "Hangar"; i++) Run("frames 1");
            Run("frames 5");
        }

        static void FramesUntil(System.Func<bool> done, int max = 300)
        {
            for (int i = 0; i < max && !done(); i++) Run("frames 1");
        }

        /// <summary>The first connection brings the daily reward's window; the tests go on from the main one.</summary>
        static void GoMain() => Run("call MainMenuWindowsExample.GoMain");

        /// <summary>
        /// Another player's room, left open on the server for a minute: the listed properties C0-C3, as
        /// ServerGameSettings lists them. The player's own Matchmaking is away meanwhile.
        /// </summary>
        static void HoldRoom(string name, GameModeEnum mode, int elo, string password, bool open = true, int waitForPlayers = 30)
        {
            Matchmaking.Instance.gameObject.SetActive(false);
            PhotonNetwork.ConnectUsingSettings(Application.version);
            FramesUntil(() => PhotonNetwork.connectedAndReady);
            var options = new RoomOptions { MaxPlayers = 10, EmptyRoomTtl = 60000, IsOpen = open };
            options.CustomRoomProperties = new Hashtable { { "C0", "Antilles" }, { "C1", (int)mode }, { "C2", elo }, { "C3", password }, { "P1", waitForPlayers }, { "P3", 0 } };
            options.CustomRoomPropertiesForLobby = new[] { "C0", "C1", "C2", "C3" };
            PhotonNetwork.CreateRoom(name, options, new TypedLobby(Constants.Instance.gameName, LobbyType.SqlLobby));
            FramesUntil(() => PhotonNetwork.inRoom);
            PhotonNetwork.Disconnect();
            FramesUntil(() => !PhotonNetwork.connected);
            Matchmaking.Instance.gameObject.SetActive(true);
            GoMain();
        }

        [Fact]
        public void TheChosenRegionIsKeptAndTheNextConnectionGoesThere()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/PlayGame/CustomGameButton");
            Run("frames 300");
            Assert.True(PhotonNetwork.insideLobby);
            Assert.True(Find("Canvas/RegionSwitcher/OpenButton").GetComponent<Button>().interactable);

            var us = Object.FindObjectsOfType<RegionDrawable>(true).First(r => r.CurrentRegion == CloudRegionCode.us);
            us.GetComponent<Button>().onClick.Invoke();
            FramesUntil(() => Scene == "Preloader");
            FramesUntil(() => Scene == "Hangar");
            Run("frames 5");
            Assert.Equal((int)CloudRegionCode.us, Constants.Instance.PreferenceRegion);

            GoMain();
            Run("tap Canvas/Windows/Main/PlayGame/CustomGameButton");
            Run("frames 300");
            Assert.Equal(CloudRegionCode.us, PhotonNetwork.networkingPeer.CloudRegion);
            Assert.Equal("US", Text("Canvas/RegionSwitcher/Code"));
        }

        [Fact]
        public void QuickBattleMakesARoomForThePlayerAndLoadsItsMap()
        {
            ToHangar();
            Run("tap Canvas/Windows/Main/PlayGame/BattleButton");
            Assert.True(Shown("Canvas/Matchmaking/Window"));

            FramesUntil(() => Scene == "Antilles");
            Assert.Equal("Antilles", Scene);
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
            ToHangar();
            HoldRoom("Far", GameModeEnum.TeamDeathmatch, 2500, "");
            HoldRoom("Locked", GameModeEnum.TeamDeathmatch, 1500, "sea");
            HoldRoom("Other mode", GameModeEnum.Epicenter, 1500, "");
            HoldRoom("Near", GameModeEnum.TeamDeathmatch, 1600, "");

            Run("tap Canvas/Windows/Main/PlayGame/BattleButton");
            FramesUntil(() => Scene == "Antilles");
            Assert.Equal("Near", PhotonNetwork.room.Name);
        }

        [Fact]
        public void TheFriendsRoomIsFoundByTheFriendsNameAndJoined()
        {
            ToHangar();
            HoldRoom("Bob417 room", GameModeEnum.WaitForFriend, 1500, "Bob");

            Run("tap Canvas/Windows/Main/PlayGame/FriendButton");
            Run("frames 5");
            GoMain();
            Assert.True(Find("Canvas/Windows/Main/FriendInvite/Panel/CreateButton").GetComponent<Button>().interactable);
            Run("type Canvas/Windows/Main/FriendInvite/Panel/FriendName bob");
            Run("call FriendInviteViewer.FindFrienRoom");
            Run("frames 2");
            Assert.False(Shown("Canvas/Windows/Main/FriendInvite/Panel/Spinner"));
            Assert.True(Find("Canvas/Windows/Main/FriendInvite/Panel/FindGameButton").GetComponent<Button>().interactable);

            Run("tap Canvas/Windows/Main/FriendInvite/Panel/FindGameButton");
            Run("frames 2");
            Assert.Equal("Bob417 room", PhotonNetwork.room.Name);
            Assert.Equal(1, PhotonNetwork.player.CustomProperties["Friend"]);
            Assert.Equal("bob,", PlayerInfo.Instance.FriendList);
            // The guest waits in the hangar until the host starts the battle.
            Assert.Equal("Hangar", Scene);
            Assert.True(Shown("Canvas/Matchmaking/Window"));
        }

        [Fact]
        public void ARoomsPasswordIsRefusedWhenWrongThenTheRoomIsJoined()
        {
            ToHangar();
            HoldRoom("Locked", GameModeEnum.TeamDeathmatch, 1500, "sea");

            Run("tap Canvas/Windows/Main/PlayGame/CustomGameButton");
            Run("frames 5");
            const string row = "Canvas/Windows/CustomGame/Rooms/RoomRow(Clone)";
            Assert.Equal("Locked", Text(row + "/Name"));
            Assert.True(Shown(row + "/Lock"));

            Run("tap " + row);
            Run("type Canvas/MessageBox/Window/InputField/Input wind");
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            Assert.True(Shown("Canvas/MessageBox/Window"));
            Assert.Equal("Wrong password.", Text("Canvas/MessageBox/Window/InputField/Input/Placeholder"));
            Assert.False(PhotonNetwork.inRoom);

            Run("type Canvas/MessageBox/Window/InputField/Input sea");
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            FramesUntil(() => Scene == "Antilles");
            Assert.Equal("Locked", PhotonNetwork.room.Name);
        }

        [Fact]
        public void ARoomThatRefusesTheJoinIsReportedAndTheListOpensAgain()
        {
            ToHangar();
            HoldRoom("Closed", GameModeEnum.TeamDeathmatch, 1500, "", open: false);

            Run("tap Canvas/Windows/Main/PlayGame/CustomGameButton");
            Run("frames 5");
            Run("tap Canvas/Windows/CustomGame/Rooms/RoomRow(Clone)");
            Run("frames 2");
            Assert.False(PhotonNetwork.inRoom);
            Assert.False(Shown("Canvas/Matchmaking/Window"));
            Assert.Contains("Closed", Text("Canvas/MessageBox/Window/Message/Text"));

            GoMain();
            Run("tap Canvas/MessageBox/Window/Buttons/OkButton");
            Assert.True(Shown("Canvas/Windows/CustomGame"));
        }

        [Fact]
        public void AfterADroppedConnectionThePlayerIsBackInTheRoomWithItsShipsState()
        {
            ToHangar();
            HoldRoom("Held", GameModeEnum.TeamDeathmatch, 1500, "", waitForPlayers: 1);
            Run("tap Canvas/Windows/Main/PlayGame/CustomGameButton");
            Run("frames 5");
            Run("tap Canvas/Windows/CustomGame/Rooms/RoomRow(Clone)");
            Run("frames 250");
            Run("tap Canvas/StrategicMap/RespawnButton");
            Run("frames 10");
            var guns = NetworkManager.Instance.LocalPlayer.GetComponent<EquipmentController>().slots[0];
            guns.LastShootTimes = guns.LastShootTimes.Select(t => 7.25f).ToArray();
            var at = NetworkManager.Instance.LocalPlayer.transform.position;

            Run("call PhotonReconnector.EmulateDisconnect");
            Assert.True(Shown("Canvas/ConnectionLost"));
            Assert.Equal("Connection lost", Text("Canvas/ConnectionLost/Status"));
            FramesUntil(() => PhotonNetwork.inRoom, 1000);
            Run("frames 2");

            Assert.False(Shown("Canvas/ConnectionLost"));
            var me = NetworkManager.Instance.LocalPlayer;
            Assert.Equal("Held", PhotonNetwork.room.Name);
            Assert.Equal(at, me.transform.position);
            Assert.All(me.GetComponent<EquipmentController>().slots[0].LastShootTimes, t => Assert.Equal(7.25f, t));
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
            Assert.Equal(PhotonNetwork.playerName + ": hello fleet", Text("Canvas/Chat/Messages/ChatLine(Clone)"));
            Assert.Equal("", Find("Canvas/Chat/Input").GetComponent<InputField>().text);
        }
}
}
