/*
 * Tries to keep a battle going after a dropped Photon connection by retrying ReconnectAndRejoin,
 * and raises connectionDroped and connectionRestored for listeners. If rejoining fails, the client
 * disconnects and BattleManager shows its leave message.
 */
using Bralavik;
using System.Collections;
using UnityEngine;

public class PhotonHotReconnection : SingletonObject<PhotonHotReconnection>
{

    #region Public Parameters

    public event System.Action connectionDroped;
    public event System.Action connectionRestored;

    #endregion

    #region Protected Parameters

    public bool RecconectingInProgress { get; protected set; }

    protected bool isMaster;

    #endregion

    public int reconnectAttemptCount = 3;

    #region photon

    private void OnDisconnectedFromPhoton()
    {
        // While a reconnect is in progress the drop is left to Reconnecting; otherwise the battle
        // is left at once.
        if (!RecconectingInProgress)
        {
            Debug.Log("OnDisconnectedFromPhoton");
            PhotonNetwork.Disconnect();
            SingletonObject<BattleManager>.Instance.DisconnectLeaveMessage();
        }

    }

    protected virtual IEnumerator Reconnecting()
    {
        Debug.Log("Reconnecting");
        // With reconnectAttemptCount 3 the loop runs for 3, 2, 1 and 0, so it makes up to four
        // rejoin calls 0.5 seconds apart and checks the state once more after the last wait.
        int attemptCount = reconnectAttemptCount;
        while (attemptCount >= 0)
        {
            // The rejoin answers later, so each pass checks what the previous attempt brought.
            if (PhotonNetwork.networkingPeer.State == ClientState.Joined)
            {
                RecconectingInProgress = false;
                attemptCount = 0;
                break;
            }
            PhotonNetwork.ReconnectAndRejoin();
            attemptCount--;
            yield return new WaitForSeconds(0.5f);
        }

        if (PhotonNetwork.networkingPeer.State != ClientState.Joined)
        {
            PhotonNetwork.Disconnect();
            SingletonObject<BattleManager>.Instance.DisconnectLeaveMessage();
        }
        else
        {
            // On success the reconnect overlay is hidden and the screen fades before listeners
            // hear of the restore.
            BattleManager.Instance.reconnectObject.SwitchActive(false);
            BattleManager.Instance.StartFadeScreen();
            OnConnected();
        }
    }

    #endregion

    #region Callbacks


    protected virtual void OnDisconnected()
    {
        Debug.Log("Connection droped");
        if (connectionDroped != null)
        {
            connectionDroped();
        }
    }

    protected virtual void OnConnected()
    {
        Debug.Log("Connection restored");
        if (connectionRestored != null)
        {
            connectionRestored();
        }
    }

    #endregion
}
