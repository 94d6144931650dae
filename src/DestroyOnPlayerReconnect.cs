/*
 * Destroys its game object when a player connects whose nickname and PlayerId property both equal
 * the stored values. It is meant for objects left behind by a player who rejoins.
 */
using UnityEngine;

public class DestroyOnPlayerReconnect : Photon.MonoBehaviour
{
    public string playerDeviceID;
    public string playerNickname;

    public void OnPhotonPlayerConnected(PhotonPlayer connectedPlayer)
    {
        string connectedPlayerNickname = connectedPlayer.NickName;
        // If the property is absent, the empty string default is used; a value that isn't a string
        // becomes null.
        string connectedPlayerDeviceId = connectedPlayer.GetPropertyDef(PlayerProperty.PlayerId, string.Empty) as string;

        if (connectedPlayerDeviceId == playerDeviceID && connectedPlayerNickname == playerNickname)
        {
            Debug.Log("<color=yellow>Reconnect: destroying object because we found a reconnected player</color>");
            Destroy(gameObject);
        }
    }
}
