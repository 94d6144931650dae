// The hangar's lobby part: Matchmaking and MainMenuConnector with the search window, the play panel
// (quick battle, play with a friend, custom games), the region picker, the friend panel with its
// friend list, and the CustomGame window with the room list; and the battle chat the map scenes take.
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        static partial void BuildHangarLobby(GameObject canvas)
        {
            // The match object rides with Matchmaking (kept across loads) into the battle, which BattleManager
            // destroys on leaving: the tutorial and the test battle set their flags on it here.
            var matchmaking = new GameObject("Matchmaking");
            matchmaking.AddComponent<Matchmaking>();
            matchmaking.AddComponent<PhotonView>();
            var match = matchmaking.AddComponent<NetworkObjectManager>();
            match.WaitForOtherPlayers = 30;
            match.StartTime = 10;
            new GameObject("PhotonStableConnection").AddComponent<PhotonStableConnection>();

            var connector = Ui.Child(canvas, "Matchmaking").AddComponent<MainMenuConnector>();
            connector.matchmakingWindow = Ui.Child(connector.gameObject, "Window", false);
            connector.timerText = Ui.Text(connector.matchmakingWindow, "Timer", "00:00");

            var main = HangarWindow("Main");
            var friends = BuildFriendInvite(main);
            BuildPlayGame(main, friends);
            BuildRegionSwitcher(canvas);
            BuildCustomGame(HangarWindow(FindGameViewer.WindowName));
        }

        /// <summary>The mode buttons: quick battle, the friend panel, the custom games window.</summary>
        static void BuildPlayGame(GameObject main, FriendInviteViewer friends)
        {
            var panel = Ui.Child(main, "PlayGame");
            var viewer = panel.AddComponent<PlayGameViewer>();
            viewer.connectionErrorText = Ui.Text(panel, "ConnectionError", "No connection");

            var battle = Ui.Button(panel, "BattleButton", "Battle");
            var checker = battle.gameObject.AddComponent<StartBattleChecker>();
            battle.onClick.AddListener(checker.StartBattle);

            var friend = Ui.Button(panel, "FriendButton", "Play with a friend");
            friend.onClick.AddListener(() => friends.OpenInvPanel(true));
            friends.FriendInviteButton = friend;

            var custom = Ui.Button(panel, "CustomGameButton", "Custom games");
            custom.onClick.AddListener(() => hangarWindows.OpenWindow(FindGameViewer.WindowName));

            viewer.modeButtons = new[] { battle, friend, custom };
            viewer.modeImages = new[] { battle.GetComponent<Image>(), friend.GetComponent<Image>(), custom.GetComponent<Image>() };
        }

        /// <summary>
        /// The region picker: the current region's code and a drop-down card per region. It stays
        /// over the windows, as its pings go on while the main menu is loaded.
        /// </summary>
        static void BuildRegionSwitcher(GameObject canvas)
        {
            var root = Ui.Child(canvas, "RegionSwitcher");
            var viewer = root.AddComponent<RegionSwitcherViewer>();
            viewer.regionCodeText = Ui.Text(root, "Code");

            var menu = Ui.Child(root, "Menu", false);
            var drop = root.AddComponent<DropDownMenuViewer>();
            drop.menuObject = menu;
            drop.menuCanvas = menu.AddComponent<CanvasGroup>();
            drop.panelTransform = (RectTransform)menu.transform;
            viewer.dropRegionMenu = drop;
            viewer.regionPanel = Ui.Child(menu, "Regions").transform;

            viewer.regionSelectOpen = Ui.Button(root, "OpenButton", "Region");
            viewer.regionSelectOpen.onClick.AddListener(drop.OpenOrClose);
            viewer.regionPrefab = LobbyPrefab("Lobby/Region", go =>
            {
                var button = go.AddComponent<Button>();
                var region = go.AddComponent<RegionDrawable>();
                region.lowPingColor = Color.green;
                region.mediumPingColor = Color.yellow;
                region.badPingColor = Color.red;
                region.regionImage = go.AddComponent<Image>();
                region.regionText = Ui.Text(go, "Text");
                region.selectImage = Ui.Image(go, "Selected");
                button.onClick.AddListener(region.SelectRegion);
            });
        }

        /// <summary>The friend panel: the friend's name, the search, the own room, the friend list.</summary>
        static FriendInviteViewer BuildFriendInvite(GameObject main)
        {
            var root = Ui.Child(main, "FriendInvite");
            var viewer = root.AddComponent<FriendInviteViewer>();
            var panel = Ui.Child(root, "Panel", false);
            viewer.InvPanel = panel;

            viewer.InputField = Ui.Input(panel, "FriendName");
            viewer.InputFieldText = Ui.Text(viewer.InputField.gameObject, "Text");
            viewer.InputField.onEndEdit.AddListener(_ => viewer.FindFrienRoom());
            viewer.Spinner = Ui.Image(panel, "Spinner");
            viewer.Spinner.gameObject.SetActive(false);
            viewer.NotFoundText = Ui.Text(panel, "NotFound", "Not found");
            viewer.NotFoundText.gameObject.SetActive(false);

            viewer.FindGameButton = Ui.Button(panel, "FindGameButton", "Join");
            viewer.FindGameButton.interactable = false;
            viewer.FindGameButton.onClick.AddListener(viewer.FindGame);
            viewer.FindGameButtonBlinkingOverlay = Ui.Child(viewer.FindGameButton.gameObject, "Blinking", false);
            viewer.CreateButton = Ui.Button(panel, "CreateButton", "Create room");
            viewer.CreateButton.interactable = false;
            viewer.CreateButton.onClick.AddListener(viewer.CreateGame);
            Ui.Button(panel, "CloseButton", "X").onClick.AddListener(viewer.CloseWindow);

            viewer.friendListInfo = Ui.Text(panel, "FriendListInfo", "Your friends will be here").gameObject;
            viewer.FriendPanel = Ui.Child(panel, "Friends").transform;
            viewer.FriendListStringPref = LobbyPrefab("Lobby/FriendListString", go =>
            {
                var nick = go.AddComponent<Button>();
                go.AddComponent<Image>();
                var row = go.AddComponent<FriendListString>();
                row.NameText = Ui.Text(go, "Name");
                row.DeleteButton = Ui.Button(go, "DeleteButton", "X");
                nick.onClick.AddListener(row.ClickToNick);
                row.DeleteButton.onClick.AddListener(row.ClickToDelete);
            });
            return viewer;
        }

        /// <summary>The CustomGame window: the lobby's rooms, a row each.</summary>
        static void BuildCustomGame(GameObject window)
        {
            var viewer = window.AddComponent<FindGameViewer>();
            viewer.roomsPanel = Ui.Child(window, "Rooms").transform;
            viewer.emptyListText = Ui.Text(window, "Empty", "No rooms").gameObject;
            viewer.spinner = Ui.Child(window, "Spinner", false);
            viewer.roomRowPrefab = LobbyPrefab("Lobby/RoomRow", go =>
            {
                var button = go.AddComponent<Button>();
                go.AddComponent<Image>();
                var row = go.AddComponent<RoomRowDrawable>();
                row.numberText = Ui.Text(go, "Number");
                row.roomNameText = Ui.Text(go, "Name");
                row.gameTypeText = Ui.Text(go, "Mode");
                row.mapText = Ui.Text(go, "Map");
                row.playersText = Ui.Text(go, "Players");
                row.passwordIcon = Ui.Image(go, "Lock");
                row.customText = Ui.Text(go, "Elo");
                button.onClick.AddListener(row.JoinRoom);
            });
        }

        /// <summary>
        /// The battle chat of a map scene: the lines that come in, the line to send and its button.
        /// The battle scene's builder calls it with its canvas.
        /// </summary>
        public static ChatController BuildChat(GameObject canvas)
        {
            var root = Ui.Child(canvas, "Chat");
            var chat = root.AddComponent<ChatController>();
            chat.MessageSound = Clip("ChatMessage");
            chat.messagesPanel = Ui.Child(root, "Messages").transform;
            chat.messagePrefab = LobbyPrefab("Lobby/ChatLine", go => go.AddComponent<Text>()).GetComponent<Text>();
            chat.messageInput = Ui.Input(root, "Input");
            Ui.Button(root, "SendButton", "Send").onClick.AddListener(chat.SendChatMessage);
            return chat;
        }

        /// <summary>A prefab asset of the lobby's lists, made once and registered at that path.</summary>
        static GameObject LobbyPrefab(string path, System.Action<GameObject> fill)
        {
            var prefab = Resources.Load<GameObject>(path);
            if (prefab != null) return prefab;
            prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
            EngineLoop.MakeAsset(prefab);
            fill(prefab);
            Resources.Register(path, prefab);
            return prefab;
        }
    }
}
