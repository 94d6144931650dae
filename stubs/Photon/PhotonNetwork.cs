// Stand-in for Photon PUN classic's PhotonNetwork and NetworkingPeer (server not rebuilt): the server is
// played inside the process, as PUN's offline mode does; no address is dialled. Operations answer on the
// next frame: their callbacks are queued and raised from EngineLoop.OnFrame, by name, on every active
// MonoBehaviour that declares them (private or not, with or without the parameter), as PUN classic does.
// Other players' rooms are read, when the server first answers, from the JSON file that the setting
// GAME_PHOTON_ROOMS names (README): they are listed, joined or refused, and their players stay in them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkingPeer : ExitGames.Client.Photon.PhotonPeer
{
    public ClientState State { get; internal set; } = ClientState.PeerCreated;
    public CloudRegionCode CloudRegion { get; internal set; } = CloudRegionCode.none;
    public List<Region> AvailableRegions { get; internal set; }
    public bool IsInitialConnect;
    public string AppId { get; private set; }
    internal TypedLobby lobby = TypedLobby.Default;
    internal Room currentRoom;
    internal string lastRoomName;

    public void SetApp(string appId, string gameVersion)
    {
        AppId = appId == null ? null : appId.Trim();
        if (!string.IsNullOrEmpty(gameVersion)) PhotonNetwork.gameVersion = gameVersion.Trim();
    }
    public bool ConnectToNameServer() { return PhotonNetwork.Connect(false, CloudRegionCode.none); }
    public bool ConnectToRegionMaster(CloudRegionCode region) { return PhotonNetwork.Connect(true, region); }
}

public static class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;
    public static NetworkingPeer networkingPeer;
    public static PhotonPlayer player { get; private set; }
    public static string gameVersion { get; set; }
    public static bool autoJoinLobby { get; set; }
    /// <summary>
    /// Only stored here; in PUN, when true, the clients in a room load whatever level the master
    /// client loads with PhotonNetwork.LoadLevel.
    /// </summary>
    public static bool automaticallySyncScene { get; set; }
    public static bool isMessageQueueRunning { get; set; }
    public static bool autoCleanUpPlayerObjects { get; set; }
    /// <summary>
    /// Only stored here; in PUN it sets how many times per second outgoing data is sent.
    /// </summary>
    public static int sendRate { get; set; }
    public static int sendRateOnSerialize { get; set; }

    // The in-process server's state.
    private static readonly List<Room> rooms = new List<Room>();
    private static readonly List<Action> pending = new List<Action>();
    private static readonly List<GameObject> instantiated = new List<GameObject>();
    private static readonly Dictionary<int, int> lastSubId = new Dictionary<int, int>();
    private static readonly Dictionary<(Type, string, int), MethodInfo> callbackCache = new Dictionary<(Type, string, int), MethodInfo>();
    private static bool offline, roomsFileRead;
    private static int generatedRoomNames;
    private static float lastSerialize;
    internal static bool instantiating;

    static PhotonNetwork() { ResetStandIn(); }

    // Stand-in only: forget every room, player, view and queued callback, and reset the settings
    // (tests call it between runs; EngineLoop.Reset does not need to know about it).
    public static void ResetStandIn()
    {
        pending.Clear(); rooms.Clear(); instantiated.Clear(); lastSubId.Clear(); PhotonView.views.Clear();
        networkingPeer = new NetworkingPeer();
        player = new PhotonPlayer(true, -1, string.Empty);
        gameVersion = null; offline = false; roomsFileRead = false; instantiating = false; generatedRoomNames = 0; lastSerialize = -1f;
        autoJoinLobby = true; automaticallySyncScene = false; isMessageQueueRunning = true; autoCleanUpPlayerObjects = true;
        sendRate = 20; sendRateOnSerialize = 10;
        EnsurePump();
    }

    internal static void EnsurePump() { EngineLoop.OnFrame -= Pump; EngineLoop.OnFrame += Pump; }

    private static ClientState State { get { return networkingPeer.State; } set { networkingPeer.State = value; } }
    private static bool IsDisconnected { get { return State == ClientState.PeerCreated || State == ClientState.Disconnected || State == ClientState.Uninitialized; } }
    private static bool OnMaster { get { return State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby; } }

    // ---- state ----
    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (value && !IsDisconnected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            offline = value;
            if (value) { State = ClientState.ConnectedToMaster; networkingPeer.IsInitialConnect = false; QueueMessage("OnConnectedToMaster"); }
            else { LeaveRoomOnServer(); State = ClientState.Disconnected; }
        }
    }
    public static bool connected
    {
        get
        {
            if (offline) return true;
            ClientState s = State;
            return !networkingPeer.IsInitialConnect && !IsDisconnected && s != ClientState.Disconnecting && s != ClientState.ConnectingToNameServer;
        }
    }
    public static bool connecting { get { return networkingPeer.IsInitialConnect && !offline; } }
    public static bool connectedAndReady
    {
        get
        {
            if (!connected) return false;
            if (offline) return true;
            switch (State)
            {
                case ClientState.Disconnecting: case ClientState.Authenticating: case ClientState.ConnectingToGameserver:
                case ClientState.ConnectingToMasterserver: case ClientState.ConnectingToNameServer: case ClientState.Joining:
                case ClientState.Leaving: return false;
            }
            return true;
        }
    }
    public static ClientState connectionStateDetailed { get { return State; } }
    public static ConnectionState connectionState
    {
        get
        {
            if (offline) return ConnectionState.Connected;
            if (IsDisconnected) return ConnectionState.Disconnected;
            switch (State)
            {
                case ClientState.Disconnecting: return ConnectionState.Disconnecting;
                case ClientState.ConnectingToNameServer: case ClientState.ConnectingToMasterserver: case ClientState.ConnectingToGameserver: return ConnectionState.Connecting;
            }
            return ConnectionState.Connected;
        }
    }
    public static bool insideLobby { get { return State == ClientState.JoinedLobby; } }
    public static bool inRoom { get { return State == ClientState.Joined; } }
    public static Room room { get { return networkingPeer.currentRoom; } }
    // The only player in the process is the master client of its room (of none outside a room, as in PUN).
    public static bool isMasterClient { get { return offline || room != null; } }
    public static PhotonPlayer masterClient { get { return room != null ? player : null; } }
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static PhotonPlayer[] playerList { get { return room != null ? room.players.ToArray() : new[] { player }; } }
    /// <summary>
    /// Always empty in this stub, even in a room from the rooms file whose players are only
    /// counted; PUN lists every other player in the room.
    /// </summary>
    public static PhotonPlayer[] otherPlayers { get { return new PhotonPlayer[0]; } }
    public static int countOfRooms { get { return rooms.Count; } }
    public static int countOfPlayersInRooms { get { return rooms.Sum(r => r.PlayerCount); } }
    public static int countOfPlayersOnMaster { get { return connected && room == null ? 1 : 0; } }
    public static int countOfPlayers { get { return countOfPlayersOnMaster + countOfPlayersInRooms; } }
    // The "server clock": the engine loop's clock, in seconds.
    public static double time { get { return Time.realtimeSinceStartup; } }
    // Client and server share the process: no round trip worth a millisecond.
    public static int GetPing() { return 0; }

    public static RoomInfo[] GetRoomList()
    {
        if (!insideLobby) return new RoomInfo[0];
        // Built afresh from the server's rooms at each call; PUN returns its cached list, which
        // only changes when a room list update arrives.
        return rooms.Where(r => r.IsVisible && r.lobby.SameAs(networkingPeer.lobby)).Select(r => r.LobbyView()).ToArray();
    }

    // ---- connection ----
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (!IsDisconnected) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + State); return false; }
        // The version is only stored and keeps no rooms apart. Photon lets only clients with the
        // same app version, to which PUN appends its own version, see and join each other's rooms.
        networkingPeer.SetApp(networkingPeer.AppId, gameVersion);
        // No PhotonServerSettings asset is read: the region is the one last set, else eu, and the
        // AppId stays as it is. PUN takes the AppId, hosting type and region from that asset.
        CloudRegionCode region = networkingPeer.CloudRegion == CloudRegionCode.none ? CloudRegionCode.eu : networkingPeer.CloudRegion;
        return Connect(true, region);
    }
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        if (!IsDisconnected) { Debug.LogWarning("ConnectToRegion() failed. Can only connect while in state 'Disconnected'. Current state: " + State); return false; }
        networkingPeer.SetApp(networkingPeer.AppId, gameVersion);
        return Connect(true, region);
    }
    /// <summary>
    /// PUN pings the regions, connects to the fastest and remembers it for later runs; here it is
    /// ConnectUsingSettings, so the last set region or eu.
    /// </summary>
    public static bool ConnectToBestCloudServer(string gameVersion) { return ConnectUsingSettings(gameVersion); }

    // toMaster false: to the name server only; true: on to the region's master server (from the name
    // server or from disconnected). Answered on the next frame.
    internal static bool Connect(bool toMaster, CloudRegionCode region)
    {
        bool fresh = IsDisconnected;
        if (offline || !(fresh || (toMaster && State == ClientState.ConnectedToNameServer)))
        {
            Debug.LogWarning("Connect failed: can't connect in state " + State + ".");
            return false;
        }
        if (fresh) { networkingPeer.IsInitialConnect = true; networkingPeer.threadStopped = false; player.ID = -1; }
        if (toMaster) networkingPeer.CloudRegion = region;
        ClientState step = fresh ? ClientState.ConnectingToNameServer : ClientState.Authenticating;
        State = step;
        Enqueue(() =>
        {
            if (State != step) return;
            networkingPeer.IsInitialConnect = false;
            if (fresh)
            {
                ReadRoomsFile();
                // Every region gets the same loopback address here; PUN fills this list from the
                // regions and addresses the name server sends.
                networkingPeer.AvailableRegions = Enum.GetValues(typeof(CloudRegionCode)).Cast<CloudRegionCode>()
                    .Where(c => c != CloudRegionCode.none).Select(c => new Region { Code = c, HostAndPort = "127.0.0.1:5055" }).ToList();
                State = ClientState.ConnectedToNameServer;
                SendMonoMessage("OnConnectedToPhoton");
            }
            if (toMaster) ArriveOnMaster();
        });
        return true;
    }

    // Other players' rooms, once: [{"name", "lobby", "lobbyType", "properties": {key: string, number or
    // bool}, "open", "visible", "maxPlayers", "players"}]; every property is listed in the lobby.
    private static void ReadRoomsFile()
    {
        string path = Environment.GetEnvironmentVariable("GAME_PHOTON_ROOMS");
        if (roomsFileRead || string.IsNullOrEmpty(path) || !File.Exists(path)) return;
        roomsFileRead = true;
        foreach (HeldRoom h in JsonSerializer.Deserialize<List<HeldRoom>>(File.ReadAllText(path)))
        {
            var options = new RoomOptions { MaxPlayers = h.maxPlayers, IsOpen = h.open, IsVisible = h.visible, CustomRoomProperties = new Hashtable() };
            foreach (KeyValuePair<string, JsonElement> p in h.properties ?? new Dictionary<string, JsonElement>())
                options.CustomRoomProperties[p.Key] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                    : p.Value.ValueKind == JsonValueKind.Number ? (p.Value.TryGetInt32(out int i) ? i : (object)p.Value.GetDouble())
                    : p.Value.ValueKind == JsonValueKind.True ? true : p.Value.ValueKind == JsonValueKind.False ? false : (object)null;
            options.CustomRoomPropertiesForLobby = options.CustomRoomProperties.Keys.Cast<string>().ToArray();
            rooms.Add(new Room(h.name, options, new TypedLobby(h.lobby, (LobbyType)h.lobbyType)) { others = h.players, PlayerCount = h.players });
        }
    }

    private sealed class HeldRoom
    {
        public string name { get; set; }
        public string lobby { get; set; }
        public byte lobbyType { get; set; }
        public Dictionary<string, JsonElement> properties { get; set; }
        public bool open { get; set; } = true;
        public bool visible { get; set; } = true;
        public byte maxPlayers { get; set; }
        public int players { get; set; }
    }

    private static void ArriveOnMaster()
    {
        if (autoJoinLobby) EnterLobby(networkingPeer.lobby);
        else { State = ClientState.ConnectedToMaster; SendMonoMessage("OnConnectedToMaster"); }
    }

    private static void EnterLobby(TypedLobby lobby)
    {
        networkingPeer.lobby = lobby ?? TypedLobby.Default;
        State = ClientState.JoinedLobby;
        SendMonoMessage("OnJoinedLobby");
        SendMonoMessage("OnReceivedRoomListUpdate");
    }

    private static void ReturnToMaster()
    {
        State = ClientState.ConnectingToMasterserver;
        Enqueue(() => { if (State == ClientState.ConnectingToMasterserver) ArriveOnMaster(); });
    }

    public static void Disconnect()
    {
        if (offline) { offline = false; LeaveRoomOnServer(); State = ClientState.Disconnecting; }
        else if (IsDisconnected || State == ClientState.Disconnecting) return;
        State = ClientState.Disconnecting;
        Enqueue(() =>
        {
            if (State != ClientState.Disconnecting) return;
            LeaveRoomOnServer();
            State = ClientState.Disconnected;
            networkingPeer.IsInitialConnect = false;
            SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    // The connection is lost (after PhotonPeer.StopThread): PUN reports a client timeout.
    private static void DropConnection(DisconnectCause cause)
    {
        if (IsDisconnected || offline) return;
        bool initial = networkingPeer.IsInitialConnect;
        LeaveRoomOnServer();
        State = ClientState.Disconnected;
        networkingPeer.IsInitialConnect = false;
        SendMonoMessage(initial ? "OnFailedToConnectToPhoton" : "OnConnectionFail", cause);
        SendMonoMessage("OnDisconnectedFromPhoton");
    }

    public static bool ReconnectAndRejoin()
    {
        string roomName = networkingPeer.lastRoomName;
        if (!IsDisconnected || offline || string.IsNullOrEmpty(roomName)) return false;
        networkingPeer.IsInitialConnect = true; networkingPeer.threadStopped = false;
        State = ClientState.ConnectingToGameserver;
        Enqueue(() =>
        {
            if (State != ClientState.ConnectingToGameserver) return;
            networkingPeer.IsInitialConnect = false;
            SendMonoMessage("OnConnectedToPhoton");
            Room r = FindRoom(roomName);
            // The rejoin takes a fresh actor number through EnterRoom and needs no inactive slot.
            // In Photon only a player kept inactive in the room within its PlayerTtl can rejoin,
            // and that player keeps its old actor number.
            if (r != null && !IsFull(r)) { EnterRoom(r, false); return; }
            SendMonoMessage("OnPhotonJoinRoomFailed", new object[] { (short)(r == null ? ErrorCode.GameDoesNotExist : ErrorCode.GameFull), r == null ? "Game does not exist" : "Game full" });
            ReturnToMaster();
        });
        return true;
    }

    // ---- lobby and rooms ----
    public static bool JoinLobby() { return JoinLobby(null); }
    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!OnMaster) { Debug.LogError("JoinLobby() failed. Client is not connected to the master server (state " + State + ")."); return false; }
        Enqueue(() => { if (OnMaster) EnterLobby(typedLobby); });
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!insideLobby) return false;
        Enqueue(() => { if (!insideLobby) return; State = ClientState.ConnectedToMaster; SendMonoMessage("OnLeftLobby"); });
        return true;
    }

    private static bool CanEnterRoom(string op)
    {
        if (OnMaster) return true;
        Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
        return false;
    }

    private static Room FindRoom(string name) { return rooms.FirstOrDefault(r => r.Name == name); }
    /// <summary>
    /// Expected users take no slot here; Photon reserves a slot for each expected user who has not
    /// joined yet.
    /// </summary>
    private static bool IsFull(Room r) { return r.MaxPlayers > 0 && r.players.Count + r.others >= r.MaxPlayers; }
    private static TypedLobby LobbyFor(TypedLobby given) { return given ?? (insideLobby ? networkingPeer.lobby : TypedLobby.Default); }

    public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null, null); }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("CreateRoom")) return false;
        TypedLobby lobby = LobbyFor(typedLobby);
        ClientState back = State;
        State = ClientState.Joining;
        Enqueue(() =>
        {
            if (State != ClientState.Joining) return;
            // An empty name gets a counter name, the first being room-00000001; Photon's server
            // gives such a room a GUID as its name.
            string name = string.IsNullOrEmpty(roomName) ? "room-" + (++generatedRoomNames).ToString("x8") : roomName;
            if (FindRoom(name) != null)
            {
                State = back;
                SendMonoMessage("OnPhotonCreateRoomFailed", new object[] { (short)ErrorCode.GameIdAlreadyExists, "A game with the specified id already exist." });
                return;
            }
            var r = new Room(name, roomOptions, lobby) { expectedUsers = expectedUsers };
            rooms.Add(r);
            EnterRoom(r, true);
        });
        return true;
    }

    public static bool JoinRoom(string roomName, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("JoinRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required."); return false; }
        ClientState back = State;
        State = ClientState.Joining;
        Enqueue(() =>
        {
            if (State != ClientState.Joining) return;
            Room r = FindRoom(roomName);
            if (TryJoinFailed(r, back)) return;
            EnterRoom(r, false);
        });
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("JoinOrCreateRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinOrCreateRoom failed. A roomname is required."); return false; }
        TypedLobby lobby = LobbyFor(typedLobby);
        ClientState back = State;
        State = ClientState.Joining;
        Enqueue(() =>
        {
            if (State != ClientState.Joining) return;
            Room r = FindRoom(roomName);
            if (r == null)
            {
                r = new Room(roomName, roomOptions, lobby) { expectedUsers = expectedUsers };
                rooms.Add(r);
                EnterRoom(r, true);
            }
            else if (!TryJoinFailed(r, back)) EnterRoom(r, false);
        });
        return true;
    }

    private static bool TryJoinFailed(Room r, ClientState back)
    {
        int code = r == null ? ErrorCode.GameDoesNotExist : !r.IsOpen ? ErrorCode.GameClosed : IsFull(r) ? ErrorCode.GameFull : ErrorCode.Ok;
        if (code == ErrorCode.Ok) return false;
        State = back;
        string msg = code == ErrorCode.GameDoesNotExist ? "Game does not exist" : code == ErrorCode.GameClosed ? "Game closed" : "Game full";
        SendMonoMessage("OnPhotonJoinRoomFailed", new object[] { (short)code, msg });
        return true;
    }

    public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, null, null); }
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        return JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, MatchmakingMode.FillRoom, null, null);
    }
    // Matches open, visible, not full rooms of the lobby on the properties listed for the lobby; in an
    // SqlLobby, sqlLobbyFilter is evaluated too (comparisons = <> != < > <= >= on properties, numbers and
    // 'strings', joined by AND / OR / NOT and parentheses). The oldest match is joined.
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType,
        TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        if (!CanEnterRoom("JoinRandomRoom")) return false;
        TypedLobby lobby = LobbyFor(typedLobby);
        ClientState back = State;
        State = ClientState.Joining;
        Enqueue(() =>
        {
            if (State != ClientState.Joining) return;
            Room match = null;
            try
            {
                // matchingType is not read, so every mode joins the oldest match. PUN's
                // RandomMatching instead picks a random match, and SerialMatching goes through the
                // matches in turn.
                foreach (Room r in rooms)
                {
                    if (!r.IsOpen || !r.IsVisible || IsFull(r) || !r.lobby.SameAs(lobby)) continue;
                    if (expectedMaxPlayers > 0 && r.MaxPlayers != expectedMaxPlayers) continue;
                    Hashtable listed = r.LobbyView().CustomProperties;
                    bool ok = true;
                    if (expectedCustomRoomProperties != null)
                        foreach (DictionaryEntry e in expectedCustomRoomProperties) if (!Equals(listed[e.Key], e.Value)) { ok = false; break; }
                    // Any listed property may be named in the filter here; Photon's SQL lobby
                    // filters only on the ten properties C0 to C9.
                    if (ok && lobby.Type == LobbyType.SqlLobby && !string.IsNullOrEmpty(sqlLobbyFilter)) ok = SqlFilter.Matches(sqlLobbyFilter, listed);
                    if (ok) { match = r; break; }
                }
            }
            catch (FormatException ex)
            {
                State = back;
                SendMonoMessage("OnPhotonRandomJoinFailed", new object[] { (short)ErrorCode.InvalidOperation, "SQL filter error: " + ex.Message });
                return;
            }
            if (match == null)
            {
                State = back;
                SendMonoMessage("OnPhotonRandomJoinFailed", new object[] { (short)ErrorCode.NoRandomMatchFound, "No match found" });
                return;
            }
            EnterRoom(match, false);
        });
        return true;
    }

    private static void EnterRoom(Room r, bool created)
    {
        r.players.Add(player);
        player.ID = r.nextActorNr++;
        r.PlayerCount = r.players.Count + r.others;
        r.emptySince = -1f;
        r.IsLocalClientInside = true;
        networkingPeer.currentRoom = r;
        networkingPeer.lastRoomName = r.Name;
        State = ClientState.Joined;
        if (created) SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
        // The room's own objects outlive the clients that left it: one who joins gets them made again.
        foreach (RoomObject o in r.roomObjects.ToArray())
            o.go = DoInstantiate(o.prefab, o.position, o.rotation, o.group, o.data, 0, o.ids);
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null || State != ClientState.Joined)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + State);
            return false;
        }
        // becomeInactive is not read, and the player always leaves for good. In PUN, with a
        // PlayerTtl on the room, true leaves the player inactive in it and free to rejoin.
        State = ClientState.Leaving;
        Enqueue(() =>
        {
            if (State != ClientState.Leaving) return;
            LeaveRoomOnServer();
            SendMonoMessage("OnLeftRoom");
            ReturnToMaster();
        });
        return true;
    }

    // The local player leaves its room on the server; PUN then destroys what it instantiated (the
    // room keeps its own objects, see EnterRoom).
    private static void LeaveRoomOnServer()
    {
        Room r = networkingPeer.currentRoom;
        if (r == null) return;
        r.players.Remove(player);
        r.PlayerCount = r.players.Count + r.others;
        r.IsLocalClientInside = false;
        if (r.PlayerCount == 0) r.emptySince = Time.realtimeSinceStartup;
        networkingPeer.currentRoom = null;
        player.ID = -1;
        if (autoCleanUpPlayerObjects)
            foreach (GameObject go in instantiated.ToArray()) if (go != null) UnityEngine.Object.Destroy(go);
        instantiated.Clear();
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null)
        {
            customProperties = new Hashtable();
            foreach (object key in player.CustomProperties.Keys) customProperties[key] = null;
        }
        player.SetCustomProperties(customProperties);
    }

    // ---- instantiation ----
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || !inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        // Made only in this process; PUN also sends an instantiation event so that every other
        // client of the room makes the object too.
        return DoInstantiate(prefabName, position, rotation, group, data, player.ID);
    }
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || !inRoom)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        return DoInstantiate(prefabName, position, rotation, group, data, 0);
    }

    // What the room keeps of one of its own objects, to make it again for a client who joins.
    internal class RoomObject { public string prefab; public Vector3 position; public Quaternion rotation; public byte group; public object[] data; public int[] ids; public GameObject go; }

    private static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data, int ownerId, int[] givenIds = null)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)"); return null; }
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        if (prefabViews.Length == 0) { Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: " + prefabName); return null; }
        var ids = givenIds ?? new int[prefabViews.Length];
        for (int i = 0; givenIds == null && i < ids.Length; i++) ids[i] = AllocateViewID(ownerId);
        // Set on the prefab's views while it is copied, so that Awake of the copy already sees them.
        for (int i = 0; i < ids.Length; i++) { prefabViews[i].SetIdQuietly(ids[i]); prefabViews[i].instantiationData = data; }
        GameObject go;
        instantiating = true;
        try { go = UnityEngine.Object.Instantiate(prefab, position, rotation); }
        finally
        {
            instantiating = false;
            foreach (PhotonView pv in prefabViews) { pv.SetIdQuietly(0); pv.instantiationData = null; }
        }
        PhotonView[] goViews = go.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < goViews.Length && i < ids.Length; i++)
        {
            goViews[i].viewID = ids[i];
            goViews[i].instantiationData = data;
            goViews[i].group = group;
            goViews[i].isRuntimeInstantiated = true;
        }
        instantiated.Add(go);
        if (ownerId == 0 && givenIds == null && room != null) room.roomObjects.Add(new RoomObject { prefab = prefabName, position = position, rotation = rotation, group = group, data = data, ids = ids, go = go });
        var info = new PhotonMessageInfo(player, time, goViews.Length > 0 ? goViews[0] : null);
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Deliver(mb, "OnPhotonInstantiate", new object[] { info });
        return go;
    }

    internal static int AllocateViewID(int ownerId)
    {
        int last;
        lastSubId.TryGetValue(ownerId, out last);
        for (int k = 1; k < MAX_VIEW_IDS; k++)
        {
            int sub = (last + k) % MAX_VIEW_IDS;
            if (sub == 0) continue;
            int id = ownerId * MAX_VIEW_IDS + sub;
            PhotonView used;
            if (!PhotonView.views.TryGetValue(id, out used) || used == null) { lastSubId[ownerId] = sub; return id; }
        }
        throw new Exception("AllocateViewID() failed. User " + ownerId + " is out of view ids, as all are used.");
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView != null) Destroy(targetView.gameObject);
    }
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        if (!instantiated.Contains(targetGo))
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it was not instantiated through PhotonNetwork: " + targetGo.name);
            return;
        }
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view != null && !view.isMine) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient: " + view); return; }
        instantiated.Remove(targetGo);
        if (room != null) room.roomObjects.RemoveAll(o => o.go == targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    // ---- properties ----
    // Merges string-keyed properties (null removes a key); returns what changed, or null when nothing
    // changed or expectedValues (check-and-swap) do not match.
    internal static Hashtable MergeProperties(Hashtable target, Hashtable props, Hashtable expected)
    {
        if (props == null || props.Count == 0) return null;
        if (expected != null && expected.Count > 0)
            foreach (DictionaryEntry e in expected)
                if (!Equals(target[e.Key], e.Value)) { Debug.LogWarning("SetCustomProperties: expected values do not match; nothing changed."); return null; }
        var changed = new Hashtable();
        foreach (DictionaryEntry e in props)
        {
            if (!(e.Key is string)) continue;
            changed[e.Key] = e.Value;
            if (e.Value == null) target.Remove(e.Key); else target[e.Key] = e.Value;
        }
        return changed.Count > 0 ? changed : null;
    }

    // ---- the frame pump ----
    private static void Enqueue(Action a) { pending.Add(a); EnsurePump(); }
    internal static void QueueMessage(string name) { Enqueue(() => SendMonoMessage(name)); }
    internal static void QueueMessage(string name, object arg) { Enqueue(() => SendMonoMessage(name, arg)); }

    private static void Pump()
    {
        if (networkingPeer.threadStopped) { networkingPeer.threadStopped = false; DropConnection(DisconnectCause.DisconnectByClientTimeout); }
        // Only what was queued before this frame; a callback may pause the queue (isMessageQueueRunning).
        int n = pending.Count;
        while (n-- > 0 && isMessageQueueRunning && pending.Count > 0)
        {
            Action a = pending[0];
            pending.RemoveAt(0);
            a();
        }
        instantiated.RemoveAll(g => g == null);
        ExpireEmptyRooms();
        SerializeViews();
    }

    private static void ExpireEmptyRooms()
    {
        float now = Time.realtimeSinceStartup;
        int removed = rooms.RemoveAll(r => r.players.Count == 0 && r.emptySince >= 0f
            && (now < r.emptySince || (now - r.emptySince) * 1000f >= r.EmptyRoomTtl));
        if (removed > 0 && insideLobby) SendMonoMessage("OnReceivedRoomListUpdate");
    }

    private static void SerializeViews()
    {
        if (!inRoom) return;
        float now = Time.realtimeSinceStartup;
        float interval = sendRateOnSerialize > 0 ? 1f / sendRateOnSerialize : 0f;
        if (lastSerialize >= 0f && now >= lastSerialize && now - lastSerialize < interval - 0.0001f) return;
        lastSerialize = now;
        foreach (PhotonView v in PhotonView.views.Values.Where(x => x != null).OrderBy(x => x.viewID).ToArray())
            if (v != null && v.isMine && v.gameObject.activeInHierarchy) v.SerializeView();
    }

    // PUN classic's SendMonoMessage: every MonoBehaviour of every active GameObject that has the method.
    private static void SendMonoMessage(string name) { SendMonoMessage(name, new object[0], true); }
    private static void SendMonoMessage(string name, object arg) { SendMonoMessage(name, new[] { arg }, true); }
    private static void SendMonoMessage(string name, object[] args, bool _)
    {
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            if (mb != null) Deliver(mb, name, args);
    }

    private static void Deliver(MonoBehaviour mb, string name, object[] args)
    {
        MethodInfo m = FindCallback(mb.GetType(), name, args.Length);
        if (m == null) return;
        ParameterInfo[] ps = m.GetParameters();
        if (ps.Length > 0)
            for (int i = 0; i < ps.Length; i++)
                if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]))
                {
                    Debug.LogError("Failed to call " + name + " on " + mb.GetType().Name + ": parameter " + ps[i].ParameterType.Name + " does not take " + args[i].GetType().Name + ".");
                    return;
                }
        try { m.Invoke(mb, ps.Length == 0 ? null : args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
    }

    // The most derived method of that name taking argCount parameters, or else none.
    internal static MethodInfo FindCallback(Type type, string name, int argCount)
    {
        var key = (type, name, argCount);
        if (callbackCache.TryGetValue(key, out MethodInfo found)) return found;
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                int n = m.GetParameters().Length;
                if (n == argCount) { found = m; break; }
                if (n == 0) none = m;
            }
            found = found ?? none;
        }
        callbackCache[key] = found;
        return found;
    }

    // SQL-like filter of an SqlLobby's JoinRandomRoom, evaluated against a room's listed properties.
    private sealed class SqlFilter
    {
        private readonly string s; private readonly Hashtable props; private int p;
        private SqlFilter(string s, Hashtable props) { this.s = s; this.props = props; }

        public static bool Matches(string filter, Hashtable props)
        {
            var f = new SqlFilter(filter, props);
            bool v = f.Or();
            f.Ws();
            if (f.p < f.s.Length) throw new FormatException("unexpected '" + f.s.Substring(f.p) + "'");
            return v;
        }
        private void Ws() { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }
        private bool Word(string w)
        {
            Ws();
            if (string.Compare(s, p, w, 0, w.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
            int e = p + w.Length;
            if (e < s.Length && (char.IsLetterOrDigit(s[e]) || s[e] == '_')) return false;
            p = e; return true;
        }
        private bool Sym(string x) { Ws(); if (string.CompareOrdinal(s, p, x, 0, x.Length) != 0) return false; p += x.Length; return true; }
        private bool Or() { bool v = And(); while (Word("OR")) { bool r = And(); v = v || r; } return v; }
        private bool And() { bool v = Not(); while (Word("AND")) { bool r = Not(); v = v && r; } return v; }
        private bool Not()
        {
            if (Word("NOT")) return !Not();
            if (Sym("(")) { bool v = Or(); if (!Sym(")")) throw new FormatException("missing ')'"); return v; }
            object a = Operand();
            string op = new[] { "<=", ">=", "<>", "!=", "=", "<", ">" }.FirstOrDefault(Sym);
            if (op == null) throw new FormatException("comparison expected at " + p);
            return Compare(a, op, Operand());
        }
        private object Operand()
        {
            Ws();
            if (p >= s.Length) throw new FormatException("operand expected");
            int start = p;
            if (s[p] == '\'')
            {
                var sb = new System.Text.StringBuilder();
                for (p++; ; p++)
                {
                    if (p >= s.Length) throw new FormatException("unterminated string");
                    if (s[p] == '\'') { if (p + 1 < s.Length && s[p + 1] == '\'') { sb.Append('\''); p++; } else { p++; break; } }
                    else sb.Append(s[p]);
                }
                return sb.ToString();
            }
            if (char.IsDigit(s[p]) || s[p] == '-' || s[p] == '.')
            {
                p++;
                while (p < s.Length && (char.IsDigit(s[p]) || s[p] == '.')) p++;
                return double.Parse(s.Substring(start, p - start), CultureInfo.InvariantCulture);
            }
            while (p < s.Length && (char.IsLetterOrDigit(s[p]) || s[p] == '_')) p++;
            if (p == start) throw new FormatException("unexpected '" + s[p] + "'");
            string id = s.Substring(start, p - start);
            if (id.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (id.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            return props[id];
        }
        private static bool Compare(object a, string op, object b)
        {
            if (a == null || b == null) return false;
            int c;
            if (IsNumber(a) && IsNumber(b)) c = Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            else c = string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
            switch (op)
            {
                case "=": return c == 0;
                case "<>": case "!=": return c != 0;
                case "<": return c < 0;
                case ">": return c > 0;
                case "<=": return c <= 0;
                default: return c >= 0;
            }
        }
        private static bool IsNumber(object o) { return o is byte || o is short || o is int || o is long || o is float || o is double || o is bool; }
    }
}
