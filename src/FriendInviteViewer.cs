/*
 * Drives the play-with-a-friend panel. Opening it connects to Photon in friend mode without
 * joining the lobby. CreateGame hosts a WaitForFriend room, while FindGame joins the room of the
 * typed friend name. Room-list updates start a search only once FindRoomFlag is set. Known friends
 * persist in PlayerInfo.FriendList as a comma-terminated string such as "ann,bob,", mirrored by
 * rows instantiated under FriendPanel.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class FriendInviteViewer : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one reachable here.
    /// </summary>
    public static FriendInviteViewer Instance;

    public GameObject InvPanel;
    public Button FriendInviteButton;
    public Button FindGameButton;
    public GameObject FindGameButtonBlinkingOverlay;
    public Button CreateButton;
    public GameObject friendListInfo;
    public InputField InputField;
    public Text InputFieldText;
    public string FriendName = string.Empty;
    public Image Spinner;
    public Text NotFoundText;
    bool WaitForFriendFlag;
    public bool isMasterFriendGame;
    public bool FindRoomFlag = false; // Указывает, что мы создали комнату и пора начинать поиск друзей

    /// <summary>
    /// Kept in ObscuredPrefs under a fixed key. It is overwritten on every search, including with
    /// an empty name.
    /// </summary>
    public static string LastFriendNickname {
        get { return ObscuredPrefs.GetString("last_friend_nickname"); }
        set { ObscuredPrefs.SetString("last_friend_nickname", value); }
    }

    private void Awake() {
        Instance = this;
    }
    void Start() {
        // Removing existing rows first keeps them from appearing twice when the saved list is
        // rebuilt.
        ClearFriendList();
        LoadFriendList();
    }
    public void OpenInvPanel(bool active) {
        InvPanel.SetActive(active);
        // The Create button is disabled both when opening and when closing; nothing in this class
        // enables it again.
        CreateButton.interactable = false;
        if (active) {
            InputField.text = string.Empty;
            //Если список пуст
            friendListInfo.SetActive(SingletonObject<PlayerInfo>.Instance.FriendList == string.Empty);
            // A new connection starts only from the fully disconnected state; otherwise the method
            // returns before friend mode is set.
            if (PhotonNetwork.connectionState != ConnectionState.Disconnected) {
                Debug.Log("Not Disconnect!");
                return;
            }

            SingletonObject<Matchmaking>.Instance.WithFriendMode = true;
            PhotonNetwork.playerName = SingletonObject<PlayerInfo>.Instance.PlayerName;
            PhotonNetwork.autoJoinLobby = false;
            PhotonNetwork.ConnectUsingSettings(SingletonDontDestroy<Constants>.Instance.photonVersion);
        }
    }
    public void CloseWindow() {
        InvPanel.SetActive(false);
        CreateButton.interactable = false;
        SingletonObject<Matchmaking>.Instance.ShowTimerFlag = false;
        // Any state other than Disconnected, including a connection still in progress, is torn
        // down when the window closes.
        if (PhotonNetwork.connectionState != ConnectionState.Disconnected) {
            Debug.Log("Not Disconnect!");
            PhotonNetwork.Disconnect();
        }
    }
    protected virtual void OnReceivedRoomListUpdate() {
        // Photon room-list callback; it has no effect until FindRoomFlag is true.
        FindFrienRoom();
    }
    public void FindFrienRoom() {
        if (FindRoomFlag==false) return;
        Debug.Log("OnReceivedRoomListUpdate");
        FriendName = InputField.text;
        LastFriendNickname = FriendName;

        if(FriendName!=string.Empty) {
            MainMenuConnector.Instance.FindFriendRoom(FriendName);
            Spinner.gameObject.SetActive(true);
        } else {
            // An empty name disables finding and hides the blinking overlay instead of searching.
            FindGameButton.interactable = false;
            FindGameButtonBlinkingOverlay.SetActive(false);
        }
    }

    public void SetFindButtonActive(bool active)
    {
        FindGameButton.interactable = active;
        FindGameButtonBlinkingOverlay.SetActive(active);
        // NotFoundText is shown exactly when finding is disabled.
        NotFoundText.gameObject.SetActive(!active);
    }

    public void FindGame() 
    {
        FriendName = InputField.text;
        if (FriendName != string.Empty) 
        {
            OpenInvPanel(false);
            isMasterFriendGame = false;
            FriendName = InputField.text;

            Debug.Log("FriendName = " + FriendName);

            SingletonObject<Matchmaking>.Instance.LoadWindowForFriendMode();
            MainMenuConnector.Instance.ShowMatchmakingVisual();

            // The friend is remembered and the analytics event is logged only when the join call
            // reports success.
            if (MainMenuConnector.Instance.JoinFrienRoom()) 
            {
                AddFriendToList(FriendName);

                AnalyticsHelper.AddEvent("FriendConnect");
            }
        }
    }

    public void CreateGame() 
    {
        Debug.Log("Create Game");
        OpenInvPanel(false);
        SingletonObject<Matchmaking>.Instance.WithFriendMode = true;
        // True marks the host path; FindGame sets it to false for the joining player.
        isMasterFriendGame = true;
        SingletonObject<Matchmaking>.Instance.LoadWindowForFriendMode();
        MainMenuConnector.Instance.ShowMatchmakingVisual();
        CreateRoom();
    }
    public void CreateRoom() {
        Debug.Log("Create Room");
        // Example: player "Kai" with roll 42 gives "Kai42 room". The integer Random.Range excludes
        // 1000, so the suffix is 0 to 999.
        string roomName = string.Format("{0} room", SingletonObject<PlayerInfo>.Instance.PlayerName + UnityEngine.Random.Range(0, 1000));

        // A random TeamDeathmatch map is chosen for the current level, but the room is created in
        // WaitForFriend mode.
        bool isRoomCreated = ServerGameSettings.CreateRoom(
            SingletonObject<Bralavik.SceneManager>.Instance.GetRandomMap(
            SingletonObject<CurrencyManager>.Instance.CurrentLevel, 
            GameModeEnum.TeamDeathmatch), GameModeEnum.WaitForFriend,
            roomName, SingletonObject<Matchmaking>.Instance.GetLocalPlayerSummaryElo(),
            SingletonObject<PlayerInfo>.Instance.PlayerName, true, false, "0", "0");
    }
    #region FriendList
    public GameObject FriendListStringPref;
    public Transform FriendPanel;

    void LoadFriendList() {
        Debug.Log("LoadFriendList!");
        // Because of the trailing comma, "ann,bob," splits into "ann", "bob" and "", and the empty
        // entry is skipped.
        string[] friends = SingletonObject<PlayerInfo>.Instance.FriendList.Split(',');
        foreach(string Friend in friends) {
            if(Friend != string.Empty) {
                InitNewStringName(Friend);
            }
        }
    }
    void ClearFriendList() {
        // Unity defers Destroy to the end of the frame, so destroying children while enumerating
        // FriendPanel works.
        foreach(Transform child in FriendPanel) {
            Debug.Log("Destroy = " + child.gameObject);
            Destroy(child.gameObject);
        }
    }
    void InitNewStringName(string Friend) {
        GameObject row = Instantiate(FriendListStringPref, FriendPanel);
        FriendListString friendRow = row.GetComponent<FriendListString>();
        friendRow.Init(Friend);
    }
    void AddFriendToList(string Friend) {
        //Если дружок с таким именем уже есть в нашем списке
        if(SingletonObject<PlayerInfo>.Instance.FriendList.ToLower().Split(',').Contains(Friend.ToLower())) {
            return;
        }
        InitNewStringName(Friend);
        // The trailing comma keeps the format that LoadFriendList and DeleteFriendFromList split
        // on.
        SingletonObject<PlayerInfo>.Instance.FriendList += Friend + ",";

    }
    public void DeleteFriendFromList(string Friend) {
        // Removal is case-sensitive and drops every exact match. For example, "ann,bob," without
        // "bob" becomes "ann,". Only the stored string changes, not existing rows.
        IEnumerable<string> remaining = SingletonObject<PlayerInfo>.Instance.FriendList.Split(',').Where(f => f != string.Empty && f != Friend);
        SingletonObject<PlayerInfo>.Instance.FriendList = string.Concat(remaining.Select(f => f + ",").ToArray());
    }
    #endregion
}
