using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle scene's list of players, human and bot: the local player, the game mode of the room
/// and the scoreboard entries, which outlive the players that leave.
/// </summary>
public class NetworkManager : SingletonObject<NetworkManager>
{
    /// <summary>
    /// The human player of this client; never a bot. Null until its avatar is instantiated.
    /// </summary>
    public BaseNetworkPlayer LocalPlayer { get; private set; }

    /// <summary>
    /// Every player in the room, the local one included.
    /// </summary>
    public List<BaseNetworkPlayer> Players { get; private set; }

    public List<PlayerCachedInfo> PlayersCachedList { get; private set; }

    /// <summary>
    /// The mode the room was made for (room property "C1").
    /// </summary>
    public GameModeEnum CurrentMode
    {
        get
        {
            if (PhotonNetwork.room == null)
                return GameModeEnum.TeamDeathmatch;
            return (GameModeEnum)PhotonNetwork.room.CustomProperties.GetValue<int>(RoomProperty.Mode, (int)GameModeEnum.TeamDeathmatch);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Players = new List<BaseNetworkPlayer>();
        PlayersCachedList = new List<PlayerCachedInfo>();

        // The master sorts the room into teams ("Team") before the players take theirs: all on
        // one side against the bots, otherwise by rating with friends together.
        if (PhotonNetwork.isMasterClient && PhotonNetwork.inRoom && NetworkObjectManager.instance != null)
        {
            if (PhotonNetwork.room.CustomProperties.GetValue<bool>(RoomProperty.VSBot, false))
                NetworkObjectManager.instance.VSbotTeamBalanser();
            else
                NetworkObjectManager.instance.FriendTeamBalanser();
        }
    }

    protected virtual void Start()
    {
        // The room's waiting and countdown times, as the room was created with them.
        if (PhotonNetwork.room != null && NetworkObjectManager.instance != null)
        {
            var properties = PhotonNetwork.room.CustomProperties;
            if (properties.ContainsKey(RoomProperty.WaitPlayersTime))
                NetworkObjectManager.instance.WaitForOtherPlayers = System.Convert.ToSingle(properties[RoomProperty.WaitPlayersTime]);
            if (properties.ContainsKey(RoomProperty.WaitForBattleStart))
                NetworkObjectManager.instance.StartTime = System.Convert.ToSingle(properties[RoomProperty.WaitForBattleStart]);
        }

        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.player.SetCustomPropertieValue(PlayerProperty.PlayerName, PhotonNetwork.playerName);
            if (CurrencyManager.Instance != null)
                PhotonNetwork.player.SetCustomPropertieValue(PlayerProperty.PlayerRank, CurrencyManager.Instance.CurrentLevel);
        }
    }

    /// <summary>
    /// Adds a player as its avatar wakes; the human player of this client becomes LocalPlayer, and
    /// on the master its arrival starts the wait for the others.
    /// </summary>
    public void AddPlayer(BaseNetworkPlayer player)
    {
        if (!Players.Contains(player))
            Players.Add(player);
        if (!PlayersCachedList.Contains(player.PlayerCachedLink))
            PlayersCachedList.Add(player.PlayerCachedLink);

        if (player.photonView.isMine && !player.isBot())
        {
            LocalPlayer = player;
            if (PhotonNetwork.isMasterClient && NetworkObjectManager.instance != null && !NetworkObjectManager.instance.GameStart)
                NetworkObjectManager.instance.StartGameWaitingFlag = true;
        }
    }

    /// <summary>
    /// Drops a player whose avatar is gone; its scoreboard entry stays, and LocalPlayer reads as a
    /// missing reference until the next one wakes.
    /// </summary>
    public void RemovePlayer(BaseNetworkPlayer player)
    {
        Players.Remove(player);
    }

    /// <summary>
    /// The player that sent an RPC through its own view.
    /// </summary>
    public BaseNetworkPlayer GetPlayerFromPhoton(PhotonView view)
    {
        if (view == null)
            return null;
        return Players.FirstOrDefault(p => p != null && p.photonView == view);
    }

    /// <summary>
    /// The player whose view has this id.
    /// </summary>
    public BaseNetworkPlayer GetPlayerFromPhoton(int viewID)
    {
        return Players.FirstOrDefault(p => p != null && p.photonView.viewID == viewID);
    }

    /// <summary>
    /// The human player owned by this Photon player, or null.
    /// </summary>
    public BaseNetworkPlayer GetPlayerFromPhoton(PhotonPlayer photonPlayer)
    {
        if (photonPlayer == null)
            return null;
        return Players.FirstOrDefault(p => p != null && !p.isBot() && p.photonView.ownerId == photonPlayer.ID);
    }

    protected virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        var player = GetPlayerFromPhoton(otherPlayer);
        if (player != null)
            player.PlayerCachedLink.disconnected = true;
    }
}
