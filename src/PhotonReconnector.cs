/*
 * Brings a battle back after the Photon connection is lost by reconnecting and rejoining the room
 * recorded at Start. Photon's failure callbacks call StartReconnecting, which shows the
 * connection-lost panel and restarts the Reconnect coroutine. That coroutine raises
 * OnDisconnectCleanup, waits as needed, reconnects, rejoins and then raises OnRestore.
 * IsExpectingDisconnect turns all of this off when the client leaves on purpose.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PhotonReconnector : Photon.MonoBehaviour
{
    public delegate void OnDisconnectCleanupDelegate();

    public delegate void OnRestoreDelegate();

    public bool debugReconnectorEnabled;
    public static bool IsExpectingDisconnect;

    public static bool IsTryingToReconnect;
    public static PhotonReconnector Instance { get; private set; }

    public GameObject connectionLostGroup;
    public Text reconnectStatusText;

    private bool needToWaitForFullDisconnect;

    private bool needToWaitForDropFromRoom;

    private string roomName;

    public event OnDisconnectCleanupDelegate OnDisconnectCleanup;

    public event OnRestoreDelegate OnRestore;

    private void Awake()
    {
        Instance = this;

        IsExpectingDisconnect = false;
        IsTryingToReconnect = false;

        // Empty delegates let Reconnect invoke the events without a null check.
        OnDisconnectCleanup = delegate { };
        OnRestore = delegate { };
    }

    private void Start()
    {
        if (PhotonNetwork.connected)
        {
            // The room name is captured only if the client is already connected at Start, and
            // Reconnect rejoins this room.
            roomName = PhotonNetwork.room.Name;
            needToWaitForFullDisconnect = true;
            needToWaitForDropFromRoom = true;
        }
    }

    private IEnumerator Reconnect()
    {
        Debug.Log("<color=green>Trying to reconnect</color>");
        // A failing handler is logged and rethrown, which ends the coroutine before any reconnect
        // step.
        try
        {
            OnDisconnectCleanup();
        }
        catch (System.Exception exception)
        {
            Debug.Log("<color=red>Something went wrong during cleanup</color>");
            throw exception;
        }

        IsTryingToReconnect = true;
        if (needToWaitForFullDisconnect)
            while (PhotonNetwork.connected)
                yield return null;
        // The fixed 10-second wait applies only on the first pass. The flag is cleared here and
        // set again after a successful join, so a restart after a failed join goes straight to
        // reconnecting.
        if (needToWaitForDropFromRoom)
            yield return new WaitForSeconds(10);
        needToWaitForDropFromRoom = false;

        PhotonNetwork.autoJoinLobby = false;
        PhotonNetwork.ConnectUsingSettings(Constants.Instance.photonVersion);

        // These waits have no time limit; each ends only when Photon reaches the state or a new
        // StartReconnecting replaces the coroutine.
        while (!PhotonNetwork.connectedAndReady)
            yield return null;

        PhotonNetwork.JoinRoom(roomName);
        while (!PhotonNetwork.inRoom)
            yield return null;

        needToWaitForDropFromRoom = true;
        connectionLostGroup.SetActive(false);
        IsTryingToReconnect = false;

        Debug.Log("<color=green>Reconnected. Restoring game objects.</color>");
        try
        {
            OnRestore();
        }
        catch (System.Exception exception)
        {
            Debug.Log("<color=red>Something went wrong during restore</color>");
            throw exception;
        }

    }

    private void Update()
    {
        if (IsTryingToReconnect)
        {
            string status = PhotonNetwork.connectionStateDetailed.ToString();
            // A connection state with no localized entry is only logged, and the previous status
            // text stays.
            if (I2.Loc.ScriptLocalization.IsLocalized(status))
                reconnectStatusText.text = I2.Loc.ScriptLocalization.Get(status);
            else
                Debug.Log("<color=red>No localization for connection state: " + status + "</color>");
        }
    }

    private void StartReconnecting()
    {
        if (IsExpectingDisconnect) return;
        connectionLostGroup.SetActive(true);
        // Stopping all coroutines first keeps only one Reconnect running.
        StopAllCoroutines();
        StartCoroutine(Reconnect());
    }

    private void OnConnectionFail(DisconnectCause cause)
    {
        Debug.Log("<color=red>Connection lost (" + cause + "). Reconnecting...</color>");
        needToWaitForFullDisconnect = true;
        StartReconnecting();
    }

    private void OnDisconnectedFromPhoton()
    {
        if (IsExpectingDisconnect) return;

        Debug.Log("<color=red>OnDisconnectedFromPhoton()</color>");
        if (debugReconnectorEnabled)
        {
            needToWaitForFullDisconnect = true;
            StartReconnecting();
        }
        else
        {
            //Leave Battle
            PhotonNetwork.Disconnect();
            BattleManager.Instance.DisconnectLeaveMessage();
        }

    }

    private void OnFailedToConnectToPhoton()
    {
        Debug.Log("<color=red>OnFailedToConnectToPhoton()</color>");
        needToWaitForFullDisconnect = true;
        StartReconnecting();
    }

    private void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        string returnCode = codeAndMsg[0].ToString();

        // Error codes are compared as strings. A missing room marks the disconnect as expected, so
        // the callbacks above stop reconnecting, and the battle is left.
        if (returnCode == ((short)ErrorCode.GameDoesNotExist).ToString())
        {
            Debug.Log("<color=green>Room does not exist anymore. Leaving</color>");
            IsExpectingDisconnect = true;

            //Leave Battle
            PhotonNetwork.Disconnect();
            BattleManager.Instance.DisconnectLeaveMessage();
            return;
        }

        Debug.Log("<color=red>OnPhotonJoinRoomFailed()</color>");
        // The client is still connected after a failed join, so the restart does not wait for a
        // full disconnect.
        needToWaitForFullDisconnect = false;
        StartReconnecting();
    }

    public void StopReconnectingAttempts()
    {
        StopAllCoroutines();
        connectionLostGroup.SetActive(false);
        IsTryingToReconnect = false;
    }

    public void EmulateDisconnect()
    {
        PhotonNetwork.networkingPeer.StopThread();
        PhotonNetwork.networkingPeer.IsInitialConnect = false;
    }
}
