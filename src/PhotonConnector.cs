/*
 * Runs the preloader: it starts loading the main menu in the background behind a smoothed progress
 * bar and connects to Photon. Connect chains nested callbacks through name server, region master,
 * an SQL lobby and finally server time. Each step starts only after ConnectPeerStateAction or
 * TimeTry sees the previous one complete within timeOut seconds, and all of them run as coroutines
 * on Constants.Instance. A step that times out calls the fail action, which for the reconnect
 * button shows the error text and brings the button back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bralavik;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PhotonConnector : MonoBehaviour
{

    #region UI Settings

    [Header("UI Settings")]
    public Button buttonReconect;
    public Text errorConnectedText;
    public Text versionText;
    public GameObject spinner;
    public Slider loadingProgressbar;

    #endregion

    #region Nested Types

    public delegate void PingListDelegate(Dictionary<CloudRegionCode, float> pingList);

    public static event PingListDelegate eventPingListComplete;

    #endregion

    /// <summary>
    /// Seconds each connection step may take before it counts as failed.
    /// </summary>
    public const float timeOut = 10f;

    private AsyncOperation async;
    private float curLoadingPercent;

    private void Start()
    {
        AnalyticsHelper.AddEvent("PreloaderSceneLoaded");
        SoundManager.Instance.PlayLoadingMusic();

        versionText.text = string.Format("v "+ Application.version);

        async = Bralavik.SceneManager.Instance.LoadMainMenuAsync();
    }

    private void Update()
    {
        if (async!= null && loadingProgressbar!= null)
        {
            // Progress is divided by 0.9 so that 0.9 fills the bar, and the shown value moves 30%
            // of the way toward it each frame. At progress 0.45 the target is 0.5, so the bar goes
            // from 0 to 0.15 on the first frame.
            curLoadingPercent = Mathf.Lerp(curLoadingPercent, Mathf.Clamp01(async.progress/0.9f), 0.3f);
            loadingProgressbar.value = curLoadingPercent;
        }
    }

    public void ReconectButton()
    {
        spinner.SwitchActive(true);
        buttonReconect.gameObject.SwitchActive(false);
        errorConnectedText.gameObject.SetActive(false);

        Connect(() => {
        Bralavik.SceneManager.Instance.LoadMainMenu();
        }, ConnectFail);

    }

    private void ConnectFail()
    {
        errorConnectedText.gameObject.SetActive(true);
        errorConnectedText.text = ScriptLocalization.Get("common/INTERNET_REQUIRED");
        buttonReconect.gameObject.SwitchActive(true);
        spinner.SwitchActive(false);
    }

    public static void Connect(Action completeAction, Action failAction)
    {
        Debug.Log("Connect");
        PhotonNetwork.autoJoinLobby = false;
        PhotonNetwork.networkingPeer.SetApp(Constants.Instance.photonId, Constants.Instance.photonVersion);
        PhotonNetwork.networkingPeer.ConnectToNameServer();

        // The region master connection is requested as soon as the name server is reached. A
        // refused region connect surfaces only when the ConnectedToMaster wait times out.
        ConnectPeerStateAction(ClientState.ConnectedToNameServer, () => {
            ConnectToGameServer(failAction);

            ConnectPeerStateAction(ClientState.ConnectedToMaster, () => {
                PhotonNetwork.JoinLobby(new TypedLobby(Constants.Instance.gameName, LobbyType.SqlLobby));

                ConnectPeerStateAction(ClientState.JoinedLobby, () => {
                    // Completes only after ServerTiming reports it is initialized, so callers can
                    // rely on server time.
                    Constants.Instance.StartCoroutine(TimeTry((state)=> {
                    if (!state)
                    {
                        Debug.LogError("Time not inited");
                        failAction();
                    }
                    else
                    {
                        completeAction();
                    }
                    }));
                }, failAction);

            }, failAction);


        }, failAction);
    }


    #region Connect Help 

    /// <summary>
    /// On a timeout the client disconnects before failAction runs, so every failed step leaves
    /// Photon disconnected.
    /// </summary>
    public static void ConnectPeerStateAction(ClientState peerState, Action completeAction, Action failAction)
    {
        Constants.Instance.StartCoroutine(ConnectedTry(peerState, (state) => {
            if (!state)
            {
                Debug.LogError("ConnectionFail: state " + PhotonNetwork.networkingPeer.State + " instead " + peerState);
                PhotonNetwork.Disconnect();
                failAction();
            }
            else
            {
                completeAction();
            }
        }));
    }

    private static IEnumerator ConnectedTry(ClientState state, Action<bool> callback)
    {
        var timer = timeOut;
        // Polls once per frame, and a match sets timer to 0 so the loop ends after the next yield.
        // The state is read again after the loop; with timeOut 10 at 60 fps that is about 600
        // checks.
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            if(PhotonNetwork.networkingPeer.State == state)
            {
                timer = 0f;
            }
            yield return null;
        }
        callback(PhotonNetwork.networkingPeer.State == state);
    }
    private static IEnumerator TimeTry(Action<bool> callback)
    {
        var timer = timeOut;
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            if (ServerTiming.Instance.isInitilized)
            {
                timer = 0f;
            }
            yield return null;
        }
        callback(ServerTiming.Instance.isInitilized);
    }

    private static void ConnectToGameServer(Action connectionFail)
    {
        // The region is chosen in this order: a forced default region, else a saved preference (-1
        // means none), else the region with the lowest measured ping.
        if (Constants.Instance.connectToOnlyDefaultRegion)
        {
            Debug.Log(string.Format("Connect to default region: {0}", Constants.Instance.defaultRegion));
            PhotonNetwork.networkingPeer.ConnectToRegionMaster(Constants.Instance.defaultRegion);
        }
        else
        {
            if (Constants.Instance.PreferenceRegion != -1)
            {
                CloudRegionCode key = (CloudRegionCode)Constants.Instance.PreferenceRegion;

                PhotonNetwork.networkingPeer.ConnectToRegionMaster(key);
                Debug.Log(string.Format("Connect to preference region: {0}", key));
            }
            else
            {
                Constants.Instance.GetPingDict (Constants.Instance.availableRegions, (pingDict) => {
                if (pingDict == null)
                {
                    Debug.LogError("ConnectionFail: dict == null");
                    connectionFail();
                    return;
                }
                try
                    {
                    // The ping results are ordered by ascending ping, so the first pair is taken
                    // as the best region.
                    KeyValuePair<CloudRegionCode, float> pingPair = pingDict.FirstOrDefault();
                    Debug.Log(string.Format("Connect to best region: {0}, ping : {1}", pingPair.Key, pingPair.Value));
                    bool connected = PhotonNetwork.networkingPeer.ConnectToRegionMaster(pingPair.Key);
                    if (!connected)
                    {
                        Debug.LogError("ConnectionFail: can't connect");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("ConnectionFail: " + ex);
                    connectionFail();
                }
                    

                }, timeOut, true);
            }
        }


    }

    #endregion


    #region Callbacks

    /// <summary>
    /// Photon callback invoked by name; it only logs, and failure handling comes from the timeouts
    /// in Connect.
    /// </summary>
    protected void OnConnectionFail(DisconnectCause cause)
    {
        Debug.LogError("ConnectionFail because " + cause);
    }

    protected void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogError("FailedToConnectToPhoton because " + cause);
    }

    #endregion
}
