// Stand-in for Photon PUN classic's small value types (engine and server not rebuilt): the enums and
// constants, [PunRPC], Region, TypedLobby, RoomOptions, PhotonMessageInfo, PhotonStream, and ExitGames'
// Hashtable / PhotonPeer. The in-process "server" lives in PhotonNetwork.cs.
using System;
using System.Collections;
using System.Collections.Generic;

public enum ClientState
{
    Uninitialized, PeerCreated, Queued, Authenticated, JoinedLobby, DisconnectingFromMasterserver,
    ConnectingToGameserver, ConnectedToGameserver, Joining, Joined, Leaving, DisconnectingFromGameserver,
    ConnectingToMasterserver, QueuedComingFromGameserver, Disconnecting, Disconnected, ConnectedToMaster,
    ConnectingToNameServer, ConnectedToNameServer, DisconnectingFromNameServer, Authenticating
}

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum DisconnectCause
{
    DisconnectByServerUserLimit, ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByServerLogic,
    Exception, InvalidAuthentication, MaxCcuReached, InvalidRegion, SecurityExceptionOnConnect,
    DisconnectByClientTimeout, InternalReceiveException, AuthenticationTicketExpired
}

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, rue = 12, none = 4 }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

public static class ErrorCode
{
    public const int Ok = 0;
    public const int OperationNotAllowedInCurrentState = -3;
    public const int InvalidOperation = -2;
    public const int GameDoesNotExist = 32758;
    public const int NoRandomMatchFound = 32760;
    public const int GameClosed = 32764;
    public const int GameFull = 32765;
    public const int GameIdAlreadyExists = 32766;
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class Region
{
    public CloudRegionCode Code;
    public string HostAndPort;
    public int Ping;
    public override string ToString() { return string.Format("'{0}' \t{1}ms \t{2}", Code, Ping, HostAndPort); }
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
    public static readonly TypedLobby Default = new TypedLobby();
    public TypedLobby() { Name = string.Empty; Type = LobbyType.Default; }
    public TypedLobby(string name, LobbyType type) { Name = name ?? string.Empty; Type = type; }
    public bool IsDefault { get { return Type == LobbyType.Default && string.IsNullOrEmpty(Name); } }
    internal bool SameAs(TypedLobby other)
    {
        other = other ?? Default;
        return Type == other.Type && (Name ?? string.Empty) == (other.Name ?? string.Empty);
    }
    public override string ToString() { return string.Format("lobby '{0}'[{1}]", Name, Type); }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public int PlayerTtl;
    public int EmptyRoomTtl;
    public bool IsVisible { get; set; } = true;
    public bool IsOpen { get; set; } = true;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    private readonly double time;
    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view) { sender = player; time = timestamp; photonView = view; }
    public double timestamp { get { return time; } }
    public override string ToString() { return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", time, sender); }
}

public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> data;
    private int currentItem;
    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }
    public bool isWriting { get { return write; } }
    public bool isReading { get { return !write; } }
    public int Count { get { return data.Count; } }
    public void SendNext(object obj)
    {
        if (!write) { UnityEngine.Debug.LogError("Error: you cannot write/send to a stream that is being read!"); return; }
        data.Add(obj);
    }
    public object ReceiveNext()
    {
        if (write) { UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
        return currentItem < data.Count ? data[currentItem++] : null;
    }
}

namespace ExitGames.Client.Photon
{
    // Photon's Hashtable: a missing key reads as null, and foreach yields DictionaryEntry.
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }
        public new object this[object key]
        {
            // A null key reads as null in this stub, while ExitGames' Hashtable passes it to
            // Dictionary.TryGetValue, which throws ArgumentNullException.
            get { object v; return key != null && TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> kv in (Dictionary<object, object>)this) yield return new DictionaryEntry(kv.Key, kv.Value);
        }
        public object Clone() { var h = new Hashtable(Count); foreach (KeyValuePair<object, object> kv in (Dictionary<object, object>)this) h.Add(kv.Key, kv.Value); return h; }
        public override string ToString()
        {
            var parts = new List<string>();
            foreach (KeyValuePair<object, object> kv in (Dictionary<object, object>)this) parts.Add("(" + kv.Key + ")=(" + kv.Value + ")");
            return "{" + string.Join(", ", parts) + "}";
        }
    }

    public class PhotonPeer
    {
        internal bool threadStopped;
        // Stops the (here imaginary) send/receive thread: the connection then times out (on the next frame).
        public void StopThread() { threadStopped = true; PhotonNetwork.EnsurePump(); }
    }
}
