using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's way to the game server: connects when an action needs it, finds and joins a
/// friend's room, and shows the search window with its timer.
/// </summary>
public class MainMenuConnector : SingletonObject<MainMenuConnector>
{
    [Header("Matchmaking visual")]
    public GameObject matchmakingWindow;
    public Text timerText;

    /// <summary>
    /// The friend's room last found by FindFriendRoom.
    /// </summary>
    private string friendRoomName;
    private float searchTime;

    /// <summary>
    /// The hangar connects as it starts: the server clock, the region and the lobby's rooms are
    /// there before an action needs them.
    /// </summary>
    private void Start()
    {
        JoinPhotonAndExecute(delegate { }, null);
    }

    /// <summary>
    /// Runs the action once the client is in the game's lobby, connecting first if needed. On a
    /// failed connection the search window closes and onFail runs (when given).
    /// </summary>
    public void JoinPhotonAndExecute(Action onConnected, Action onFail)
    {
        Action fail = () =>
        {
            SingletonObject<Matchmaking>.Instance.ShowTimerFlag = false;
            SingletonObject<Matchmaking>.Instance.MatchmakingIsProgress = false;
            if (onFail != null)
                onFail();
        };

        if (PhotonNetwork.insideLobby)
        {
            onConnected();
        }
        else if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            PhotonConnector.Connect(onConnected, fail);
        }
        else
        {
            // Already on the master server (or on the way): the lobby is the step left.
            if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
                PhotonNetwork.JoinLobby(Lobby);
            PhotonConnector.ConnectPeerStateAction(ClientState.JoinedLobby, onConnected, fail);
        }
    }

    /// <summary>
    /// Looks for the room a friend made (a friend room whose password is the friend's name) in
    /// the lobby's room list, and lets the friend panel offer it.
    /// </summary>
    public void FindFriendRoom(string friendName)
    {
        StopAllCoroutines();
        StartCoroutine(FindFriendRoomProcess(friendName));
    }

    private IEnumerator FindFriendRoomProcess(string friendName)
    {
        // The panel shows its spinner until the answer.
        yield return null;

        RoomInfo room = PhotonNetwork.GetRoomList().FirstOrDefault(r =>
            r.CustomProperties.GetValue(RoomProperty.Mode, -1) == (int)GameModeEnum.WaitForFriend &&
            string.Equals(r.CustomProperties.GetValue(RoomProperty.RoomPasword, string.Empty), friendName, StringComparison.OrdinalIgnoreCase));
        friendRoomName = room != null ? room.Name : null;
        Debug.Log("FindFriendRoom " + friendName + ": " + (friendRoomName ?? "not found"));

        FriendInviteViewer.Instance.Spinner.gameObject.SetActive(false);
        FriendInviteViewer.Instance.SetFindButtonActive(room != null);
    }

    /// <summary>
    /// Joins the friend's room found last; false when there is none to join.
    /// </summary>
    public bool JoinFrienRoom()
    {
        if (string.IsNullOrEmpty(friendRoomName))
            return false;
        return PhotonNetwork.JoinRoom(friendRoomName);
    }

    /// <summary>
    /// Opens the search window; its timer starts from zero.
    /// </summary>
    public void ShowMatchmakingVisual()
    {
        searchTime = 0f;
        matchmakingWindow.SwitchActive(true);
        UpdateTimer();
    }

    /// <summary>
    /// The search window follows the search: it closes when the search stops. The friend panel,
    /// open in the lobby, can make a room and start looking for the friend's.
    /// </summary>
    private void Update()
    {
        FriendInviteViewer friends = FriendInviteViewer.Instance;
        if (friends != null && friends.InvPanel.activeSelf && PhotonNetwork.insideLobby && !friends.CreateButton.interactable)
        {
            friends.FindRoomFlag = true;
            friends.CreateButton.interactable = true;
        }
        if (!matchmakingWindow.activeSelf)
            return;
        if (!SingletonObject<Matchmaking>.Instance.ShowTimerFlag)
        {
            matchmakingWindow.SwitchActive(false);
            return;
        }
        searchTime += Time.deltaTime;
        UpdateTimer();
    }

    private void UpdateTimer()
    {
        TimeSpan time = TimeSpan.FromSeconds(searchTime);
        timerText.UpdateText(string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds));
    }

    private static TypedLobby Lobby
    {
        get { return new TypedLobby(SingletonDontDestroy<Constants>.Instance.gameName, LobbyType.SqlLobby); }
    }

    #region Photon callbacks

    /// <summary>
    /// The friend panel connects without the lobby; the lobby's room list is where friend rooms
    /// are found.
    /// </summary>
    private void OnConnectedToMaster()
    {
        if (FriendPanelOpen())
            PhotonNetwork.JoinLobby(Lobby);
    }

    private static bool FriendPanelOpen()
    {
        return SingletonObject<Matchmaking>.Instance.WithFriendMode && FriendInviteViewer.Instance != null && FriendInviteViewer.Instance.InvPanel.activeSelf;
    }

    #endregion
}
