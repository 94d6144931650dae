// Stand-in for Photon PUN classic's PhotonPlayer, RoomInfo and Room (server not rebuilt): the rooms live in
// the in-process server of PhotonNetwork; property changes merge at once and raise their callback next frame.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
    public readonly bool IsLocal;
    private string nickName = string.Empty;
    public int ID { get; internal set; }
    public string UserId { get; internal set; }
    public bool IsInactive { get; internal set; }
    public Hashtable CustomProperties { get; internal set; }

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        IsLocal = isLocal; ID = actorID; nickName = name ?? string.Empty; CustomProperties = new Hashtable();
    }

    public string NickName { get { return nickName; } set { nickName = value ?? string.Empty; } }
    public string name { get { return NickName; } set { NickName = value; } }
    public bool isLocal { get { return IsLocal; } }
    public bool IsMasterClient { get { return PhotonNetwork.masterClient == this; } }
    public bool isMasterClient { get { return IsMasterClient; } }
    public Hashtable customProperties { get { return CustomProperties; } }

    /// <summary>
    /// The webForward argument is ignored in this stub, while PUN asks the server to pass the
    /// change on to the application's web hooks.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        Hashtable changed = PhotonNetwork.MergeProperties(CustomProperties, propertiesToSet, expectedValues);
        if (changed != null)
            PhotonNetwork.QueueMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, changed });
    }

    public static PhotonPlayer Find(int ID)
    {
        foreach (PhotonPlayer p in PhotonNetwork.playerList) if (p.ID == ID) return p;
        return null;
    }
    public PhotonPlayer Get(int id) { return Find(id); }

    public override string ToString()
    {
        return string.IsNullOrEmpty(NickName) ? string.Format("#{0:00}{1}", ID, IsMasterClient ? "(master)" : "")
            : string.Format("'{0}'{1}", NickName, IsMasterClient ? "(master)" : "");
    }
}

public class RoomInfo
{
    public string Name { get; internal set; }
    public int PlayerCount { get; set; }
    public byte MaxPlayers { get; set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();
    public bool IsLocalClientInside { get; set; }
    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", Name, IsVisible ? "visible" : "hidden",
            IsOpen ? "open" : "closed", MaxPlayers, PlayerCount);
    }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    // Players of other clients, counted only (rooms of the rooms file).
    internal int others;
    internal TypedLobby lobby = TypedLobby.Default;
    internal int nextActorNr = 1;
    internal float emptySince = -1f;
    internal readonly List<PhotonNetwork.RoomObject> roomObjects = new List<PhotonNetwork.RoomObject>();
    public string[] PropertiesListedInLobby { get; internal set; } = new string[0];
    public int PlayerTtl { get; internal set; }
    public int EmptyRoomTtl { get; internal set; }
    public string[] expectedUsers { get; internal set; }

    internal Room(string roomName, RoomOptions options, TypedLobby typedLobby)
    {
        options = options ?? new RoomOptions();
        Name = roomName;
        lobby = typedLobby ?? TypedLobby.Default;
        MaxPlayers = options.MaxPlayers;
        IsOpen = options.IsOpen;
        IsVisible = options.IsVisible;
        PlayerTtl = options.PlayerTtl;
        EmptyRoomTtl = options.EmptyRoomTtl;
        PropertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
        if (options.CustomRoomProperties != null) PhotonNetwork.MergeProperties(CustomProperties, options.CustomRoomProperties, null);
    }

    /// <summary>
    /// The webForward argument is ignored here as well, unlike PUN.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        Hashtable changed = PhotonNetwork.MergeProperties(CustomProperties, propertiesToSet, expectedValues);
        if (changed != null && PhotonNetwork.room == this) PhotonNetwork.QueueMessage("OnPhotonCustomRoomPropertiesChanged", changed);
    }

    // What a lobby member sees: a copy with only the properties listed for the lobby.
    internal RoomInfo LobbyView()
    {
        var info = new RoomInfo { Name = Name, PlayerCount = PlayerCount, MaxPlayers = MaxPlayers, IsOpen = IsOpen, IsVisible = IsVisible };
        foreach (string key in PropertiesListedInLobby)
            if (key != null && CustomProperties.ContainsKey(key)) info.CustomProperties[key] = CustomProperties[key];
        return info;
    }
}
