/*
 * Coordinates the start of a match in a Photon room and receives the room's RPCs. On the master
 * client, or in TestMode, Update counts down a waiting period and sends the elapsed time each
 * second through SendTime. When the wait ends it adds bots, and it then sends the buffered
 * SendGameHasBegun RPC, which every client runs to switch the HUD and start the match. The
 * balancer methods write each player's Team custom property, and MasterSpawner then gives each
 * player a free spawn point of that team.
 */
using System.Collections.Generic;
using UnityEngine;

public class NetworkObjectManager : MonoBehaviour
{
    public bool TestMode;
    public bool isTutorial;

    public static NetworkObjectManager instance;
    protected PhotonView photonViewComponent;
    private static GameObject networkPlayer;

    public bool GameHasBegun;
    public bool StartGameWaitingFlag;
    private float StartGameTimer;
    private float SendTimeTimer;
    public float WaitForOtherPlayers;
    public float StartTime;

    public bool destroyAllBulletsOnUpdate = false;


    public bool GameStart;
    public bool WaitingTimeComplited;

    public float CommonTimer;

    /// <summary>
    /// Whole seconds of the shared countdown clock, written only by the SendTime RPC.
    /// </summary>
    public int StartTimer { get; private set; }

    private void Awake()
    {
        instance = this;
        photonViewComponent = GetComponent<PhotonView>();
    }

    /// <summary>
    /// Forwards to the PhotonView fetched in Awake, so it must not be called before Awake has run.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        photonViewComponent.RPC(methodName, target, parameters);
    }

    [PunRPC]
    void GoToRoom()
    {
        Debug.Log("GoToRoom");
        Matchmaking.Instance.StartLoadScene();
    }


    public void VSbotTeamBalanser()
    {
        Debug.Log("VSbotTeamBalanser");
        // Every player goes on the same randomly chosen side: a value above 0.5 gives team 0,
        // otherwise team 1.
        var team = (TeamEnum)(Random.value > 0.5f ? 0 : 1);
        foreach (var player in PhotonNetwork.playerList)
        {
            player.SetProperty(PlayerProperty.Team, (int)team);
        }
    }

    public void FriendTeamBalanser()
    {
        Debug.Log("FriendTeamBalanser");
        var playerList = new List<PhotonPlayer>(PhotonNetwork.playerList);
        foreach (var player in playerList)
        {
            // Players without an Elo get 1500 first, because the sort below casts the stored value
            // to int.
            if (!player.CustomProperties.ContainsKey(PlayerProperty.Elo))
            {
                player.SetProperty(PlayerProperty.Elo, 1500);
				Debug.Log("<color=red>SET ELO FORSE FOR " + player.NickName + "</color>");
			}
        }
        playerList.Sort((PhotonPlayer p1, PhotonPlayer p2) => ((int)p1.CustomProperties[PlayerProperty.Elo]).CompareTo((int)p2.CustomProperties[PlayerProperty.Elo]));

        int Friend1 = -1;
        TeamEnum Friend1Team = TeamEnum.None;
        int Friend2 = -1;
        TeamEnum Friend2Team = TeamEnum.None;

        // i is a slot counter that runs 0 to 4 and then wraps to 1, not 0. Sorted players
        // therefore get teams 0,1,1,0,0,1,1,0,0,1 and so on, so with six players positions 0, 3
        // and 4 land on team 0 and positions 1, 2 and 5 on team 1.
        var i = 0;
        foreach (var player in playerList)
        {
            if (i >= 5)
                i = 1;

            if (i == 0 || i == 3 || i == 4)
            {
                if (player.CustomProperties.ContainsKey(PlayerProperty.Friend) && (int)player.CustomProperties[PlayerProperty.Friend] == 1)
                {
                    // The first flagged friend is recorded by slot number i and the second by its
                    // position in the sorted list; only Friend2 indexes the list below.
                    if (Friend1 == -1)
                    {
                        Friend1 = i;
                        Debug.Log("Friend1 = " + Friend1);
                        Friend1Team = TeamEnum.Blue;
                    }
                    else
                    {
                        Friend2 = playerList.IndexOf(player);
                        Debug.Log("Friend2 = " + Friend2);
                        Friend2Team = TeamEnum.Blue;
                    }
                }
                player.SetProperty(PlayerProperty.Team, 0);
                i++;
                continue;
            }
            if (i == 1 || i == 2)
            {
                if (player.CustomProperties.ContainsKey(PlayerProperty.Friend) && (int)player.CustomProperties[PlayerProperty.Friend] == 1)
                {
                    if (Friend1 == -1)
                    {
                        Friend1 = i;
                        Debug.Log("Friend1 = " + Friend1);
                        Friend1Team = TeamEnum.Red;
                    }
                    else
                    {
                        Friend2 = playerList.IndexOf(player);
                        Debug.Log("Friend2 = " + Friend2);
                        Friend2Team = TeamEnum.Red;
                    }
                }
                player.SetProperty(PlayerProperty.Team, 1);
                i++;
                continue;
            }
        }

        // If the two friends ended up on different teams, the second is moved to the first
        // friend's team. A third flagged player overwrites Friend2, so only the last one is moved.
        if (Friend1Team != TeamEnum.None && Friend2Team != TeamEnum.None && Friend1Team != Friend2Team)
        {
            playerList[Friend2].SetProperty(PlayerProperty.Team, Friend1Team);
            Debug.Log("Friend1Team != Friend2Team");
        }
    }

    [PunRPC]
    void SendGameHasBegun()
    {
        // The handlers are added each time this RPC runs. destroyAllBulletsOnUpdate goes up when
        // the reconnector starts its cleanup and down when it restores.
        PhotonReconnector.Instance.OnDisconnectCleanup += () =>
        {
            destroyAllBulletsOnUpdate = true;
        };
        PhotonReconnector.Instance.OnRestore += () => {
            destroyAllBulletsOnUpdate = false;
        };

        GameStart = true;
        GameHasBegun = true;

        if (HudManager.Instance.CurrentHudMode == BattleHudTypeEnum.PreStart)
        {
            HudManager.Instance.SwitchHudMode(BattleHudTypeEnum.Default);
        }

        Debug.Log("SendGameHasBegun");

        if (!isTutorial)
        {
            StartMatchController.Instance.ShowStartMatchText();
            EndMatch.instance.setTeamElo();
            LogManager.Instance.Draw(LogMessageTypeEnum.Start);
        }
    }


    [PunRPC]
    void WaitingTimeComplitedRPC()
    {
        WaitingTimeComplited = true;
        Debug.Log("WaitingTimeComplited = true");
    }

    [PunRPC]
    void EndMatchRPC(int TeamWinner)
    {
        EndMatch.instance.EndMatchImplementation((TeamEnum)TeamWinner);
    }

    void Update()
    {
        // Only the master client, or any client in TestMode, drives the start sequence, and once
        // GameStart is set nothing below runs.
        if (!(PhotonNetwork.isMasterClient || TestMode))
        {
            return;
        }

        if (GameStart)
        {
            return;
        }

        if (isTutorial)
        {
            // A tutorial closes the room and starts after 3 seconds, without the waiting period or
            // bots.
            PhotonNetwork.room.IsOpen = false;
            StartGameTimer += Time.deltaTime;

            if (StartGameTimer > 3f)
            {
                Debug.Log("isTutorial");
                GameStart = true;
                StartGameWaitingFlag = false;
                photonViewComponent.RPC("SendGameHasBegun", PhotonTargets.AllBufferedViaServer);
            }
        }
        else
        {

            if (!PhotonNetwork.isMasterClient && TestMode)
            {
                GameHasBegun = true;
            }

            // StartGameWaitingFlag is only ever cleared in this class, so nothing below runs until
            // it is raised from outside.
            if (!StartGameWaitingFlag)
            {
                return;
            }

            StartGameTimer += Time.deltaTime;
            SendTimeTimer += Time.deltaTime;
            CommonTimer += Time.deltaTime;

            // Once a second the running CommonTimer goes to all clients, and SendTime turns it
            // into the countdown text.
            if (SendTimeTimer > 1.0f)
            {
                SendTimeTimer = 0f;

                photonViewComponent.RPC("SendTime", PhotonTargets.All, CommonTimer);

            }


            /*Closing the room for connecting other users*/
            if (!TestMode)
            {
                // Applied every frame while waiting: a real match stays hidden from room listings,
                // while TestMode keeps the room listed and open.
                PhotonNetwork.room.IsVisible = false;
            }
            else
            {
                PhotonNetwork.room.IsVisible= true;
                PhotonNetwork.room.IsOpen = true;
            }

            // Runs once when the wait ends. Resetting StartGameTimer makes the next StartTime + 3
            // seconds the pre-start phase, and the buffered RPC tells current and later clients.
            // With WaitForOtherPlayers 20 and StartTime 5, bots join at 20 s and the game starts
            // about 28 s after waiting began.
            if (StartGameTimer > WaitForOtherPlayers && !WaitingTimeComplited)
            {
                StartGameTimer = 0f;

                if (!TestMode)
                {
                    PhotonNetwork.room.IsVisible = false;
                    EndMatch.instance.setTeamElo();
                    RespawnManager.Instance.AddBots(EndMatch.instance.BlueBotNeedElo, EndMatch.instance.RedBotNeedElo);
                }

                WaitingTimeComplited = true;
                photonViewComponent.RPC("WaitingTimeComplitedRPC", PhotonTargets.AllBufferedViaServer);
            }

            /*Starting the game*/
            if (StartGameTimer > (StartTime + 3f) && !GameStart && WaitingTimeComplited)
            {
                // GameStart is set before sending, so Update stops at once and the buffered start
                // RPC goes out only once.
                GameStart = true;
                StartGameWaitingFlag = false;

                photonViewComponent.RPC("SendGameHasBegun", PhotonTargets.AllBufferedViaServer);
            }

        }
    }

    public void MasterSpawner()
    {

        Debug.Log("Call MasterSpawner");
        // Each player takes the first unoccupied point of its team, which is then marked busy; a
        // player with no free point left gets none.
        foreach (var player in NetworkManager.Instance.Players)
        {
            foreach (var spawnPoint in RespawnManager.Instance.points)
            {
                if (spawnPoint.team == player.Team && !spawnPoint.isBusy)
                {
                    spawnPoint.isBusy = true;
                    player.setSpawnPoint(spawnPoint);
                    break;
                }
            }
        }
    }



    [PunRPC]
    private void SendTime(float Time)
    {
        StartTimer = (int)Time;

        string localizedGameModeName = Bralavik.SceneManager.Instance.GetLocalizationGameModeName(NetworkManager.Instance.CurrentMode);
        // The remaining seconds are WaitForOtherPlayers + StartTime + 3 minus the elapsed time;
        // with 20, 5 and an elapsed 12 the text shows 16.
        StartMatchController.Instance.ShowText(localizedGameModeName, true, (int)((WaitForOtherPlayers + StartTime + 3f) - StartTimer));
    }


    



    [PunRPC]
    public void OnGetChatMessage(string chatMessage, int senderPlayerOwnerId)
    {
        // The sender is looked up by actor number, and a player who has left shows as "Unknown".
        PhotonPlayer player = PhotonPlayer.Find(senderPlayerOwnerId);
        string senderName = (player != null) ? player.NickName : "Unknown";

        chatMessage = ProfanityFilter.Filter(chatMessage, "***");
        Color messageColor = Color.white;

        ChatController.Instance.ShowChatMessage(senderName + ": " + chatMessage, messageColor);


        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound(ChatController.Instance.MessageSound, Camera.main.transform, true, true);
        }

    }


    public void ShowRoomDebugInfo()
    {
    }
}
