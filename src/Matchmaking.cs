using System;
using UnityEngine;
using XmlConfigData;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Finds the player's battle: joins a fitting room of the lobby or makes one, joins a room by
/// its name, makes the first battle's room against bots, readies the player of a friend room, and
/// loads the room's map. It goes into the battle with the player (TestMode is read there) and
/// gives way to the one of the next main menu.
/// </summary>
public class Matchmaking : SingletonObject<Matchmaking>
{
    [Header("Quick battle")]
    public GameModeEnum quickBattleMode = GameModeEnum.TeamDeathmatch;
    /// <summary>
    /// Rooms whose Elo (room property "C2") is within this range of the player's are joined.
    /// </summary>
    public int eloRange = 300;

    /// <summary>
    /// A test or tutorial room: the match end is skipped.
    /// </summary>
    public bool TestMode { get; set; }

    /// <summary>
    /// A search runs and the search window shows its timer.
    /// </summary>
    public bool ShowTimerFlag { get; set; }

    public bool MatchmakingIsProgress { get; set; }

    /// <summary>
    /// Playing with a friend: the players wait in the room for each other before the battle.
    /// </summary>
    public bool WithFriendMode { get; set; }

    /// <summary>
    /// The tier of the ship the player takes into battle.
    /// </summary>
    public int PlayerTier
    {
        get
        {
            var ship = SingletonObject<ShipSlotManager>.Instance.CurrentSlot.Item as ShipInventoryItem;
            return ship != null ? ship.tier : 1;
        }
    }

    private Action joinRoomFail;
    private bool sceneLoading;

    protected override void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(instance.gameObject);
        }
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The player's rating, as the rooms and the team balance take it (player property "ELo").
    /// </summary>
    public int GetLocalPlayerSummaryElo()
    {
        return SingletonObject<PlayerInfo>.Instance.Elo_v2;
    }

    /// <summary>
    /// "1.2.3" as 1002003, so that versions compare as numbers (room properties "CV" and "MV").
    /// </summary>
    public static int VersionToInt(string version)
    {
        int result = 0;
        string[] parts = (version ?? string.Empty).Split('.');
        for (int i = 0; i < 3; i++)
        {
            int part = 0;
            if (i < parts.Length)
            {
                string digits = parts[i].Trim();
                int length = 0;
                while (length < digits.Length && char.IsDigit(digits[length]))
                    length++;
                if (length > 0)
                    part = Math.Min(999, int.Parse(digits.Substring(0, length)));
            }
            result = result * 1000 + part;
        }
        return result;
    }

    /// <summary>
    /// Quick battle: joins a room of the mode near the player's Elo, or makes one on a random map
    /// the player's rank opens. byPlayer: started by the player's tap (not a search started again
    /// after the connection came back).
    /// </summary>
    public void StartFindGame(bool byPlayer = false)
    {
        Debug.Log("StartFindGame, by the player: " + byPlayer);
        TestMode = false;
        WithFriendMode = false;
        ShowTimerFlag = true;
        MatchmakingIsProgress = true;
        SingletonObject<MainMenuConnector>.Instance.ShowMatchmakingVisual();
        SingletonObject<MainMenuConnector>.Instance.JoinPhotonAndExecute(JoinRandomRoom, null);
    }

    private void JoinRandomRoom()
    {
        SetLocalPlayerProperties();
        int elo = GetLocalPlayerSummaryElo();
        string filter = string.Format("{0} = {1} AND {2} = '' AND {3} >= {4} AND {3} <= {5}",
            RoomProperty.Mode, (int)quickBattleMode, RoomProperty.RoomPasword, RoomProperty.RoomElo, elo - eloRange, elo + eloRange);
        Debug.Log("JoinRandomRoom: " + filter);
        PhotonNetwork.JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, Lobby, filter);
    }

    /// <summary>
    /// Joins a room of the lobby's list; onFail runs when the server refuses.
    /// </summary>
    public void JoinRoomByName(string name, Action onFail)
    {
        Debug.Log("JoinRoomByName " + name);
        WithFriendMode = false;
        ShowTimerFlag = true;
        MatchmakingIsProgress = true;
        joinRoomFail = onFail;
        SingletonObject<MainMenuConnector>.Instance.ShowMatchmakingVisual();
        SingletonObject<MainMenuConnector>.Instance.JoinPhotonAndExecute(() =>
        {
            SetLocalPlayerProperties();
            PhotonNetwork.JoinRoom(name);
        }, onFail);
    }

    /// <summary>
    /// The first battle: a hidden room where the player's team plays against bots.
    /// </summary>
    public void CreateGameForFirstBattle()
    {
        TestMode = false;
        WithFriendMode = false;
        SetLocalPlayerProperties();
        GameLevelInfo map = SingletonObject<Bralavik.SceneManager>.Instance.GetRandomMap(SingletonObject<CurrencyManager>.Instance.CurrentLevel, GameModeEnum.TeamDeathmatch);
        ServerGameSettings.CreateRoom(map, GameModeEnum.TeamDeathmatch, null, GetLocalPlayerSummaryElo(), string.Empty, false, true, "0", "0");
    }

    /// <summary>
    /// Readies the wait for a friend: the search window's timer runs until the friends meet.
    /// </summary>
    public void LoadWindowForFriendMode()
    {
        TestMode = false;
        WithFriendMode = true;
        ShowTimerFlag = true;
        SetLocalPlayerProperties();
    }

    /// <summary>
    /// Loads the map of the room (room property "C0"). Messages wait until the map's
    /// RespawnManager starts.
    /// </summary>
    public void StartLoadScene()
    {
        Room room = PhotonNetwork.room;
        string map = room.CustomProperties.GetValue(RoomProperty.Map, string.Empty);
        Debug.Log("StartLoadScene " + map);

        ShowTimerFlag = false;
        MatchmakingIsProgress = false;
        sceneLoading = true;

        PhotonNetwork.isMessageQueueRunning = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene(map);
    }

    /// <summary>
    /// What the rooms and the master's team balance read of the player: the rating, a friend
    /// game, the ships (lives) it brings; the team is the master's to set.
    /// </summary>
    private void SetLocalPlayerProperties()
    {
        PhotonNetwork.playerName = SingletonObject<PlayerInfo>.Instance.PlayerName;
        var properties = new Hashtable();
        properties[PlayerProperty.Elo] = GetLocalPlayerSummaryElo();
        properties[PlayerProperty.Friend] = WithFriendMode ? 1 : 0;
        properties[PlayerProperty.ShipCount] = SingletonObject<ShipSlotManager>.Instance.GetShipCount();
        properties[PlayerProperty.Team] = null;
        PhotonNetwork.SetPlayerCustomProperties(properties);
    }

    private void StopFindGame()
    {
        ShowTimerFlag = false;
        MatchmakingIsProgress = false;
    }

    private static TypedLobby Lobby
    {
        get { return new TypedLobby(SingletonDontDestroy<Constants>.Instance.gameName, LobbyType.SqlLobby); }
    }

    #region Photon callbacks

    /// <summary>
    /// In a room the battle starts at once; friends first wait for each other.
    /// </summary>
    private void OnJoinedRoom()
    {
        if (sceneLoading)
            return;
        Debug.Log("Joined room " + PhotonNetwork.room.Name);
        joinRoomFail = null;
        if (WithFriendMode)
            return;
        StartLoadScene();
    }

    /// <summary>
    /// The friend came to the host's room: the host goes into battle, and its map's
    /// RespawnManager calls the friend there (GoToRoom).
    /// </summary>
    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (sceneLoading || !WithFriendMode || !PhotonNetwork.isMasterClient)
            return;
        StartLoadScene();
    }

    /// <summary>
    /// No room fits the quick battle: one is made.
    /// </summary>
    private void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        if (sceneLoading || !ShowTimerFlag || WithFriendMode)
            return;
        Debug.Log("No room to join (" + codeAndMsg[1] + "), creating one");
        GameLevelInfo map = SingletonObject<Bralavik.SceneManager>.Instance.GetRandomMap(SingletonObject<CurrencyManager>.Instance.CurrentLevel, quickBattleMode);
        if (map == null || !ServerGameSettings.CreateRoom(map, quickBattleMode, null, GetLocalPlayerSummaryElo(), string.Empty, true, false, "0", "0"))
        {
            StopFindGame();
        }
    }

    /// <summary>
    /// A friend game lasts as long as the friend panel's connection.
    /// </summary>
    private void OnDisconnectedFromPhoton()
    {
        if (sceneLoading)
            return;
        WithFriendMode = false;
    }

    private void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        if (sceneLoading)
            return;
        Debug.Log("Create room failed: " + codeAndMsg[1]);
        StopFindGame();
    }

    private void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        if (sceneLoading)
            return;
        Debug.Log("Join room failed: " + codeAndMsg[1]);
        StopFindGame();
        Action fail = joinRoomFail;
        joinRoomFail = null;
        if (fail != null)
            fail();
    }

    #endregion
}
