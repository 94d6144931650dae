/*
 * Enables the game mode buttons while the Photon connection is up, and disables and greys them
 * when it drops. Start subscribes to the connection's dropped and restored events, and OnDestroy
 * unsubscribes both handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayGameViewer:MonoBehaviour
{
    public Text connectionErrorText;
    public Button [] modeButtons;
    public Image [] modeImages;

    public Color normalConnectionStateColor = Color.white;
    public Color droppedConnectionStateColor = Color.grey;

    protected virtual void Start()
    {
        SingletonObject<PhotonStableConnection>.Instance.connectionDropped += ConnectionDroped;
        SingletonObject<PhotonStableConnection>.Instance.connectionRestored += ConnectionRestored;

        // Called directly so the buttons start out enabled. If Matchmaking's ShowTimerFlag is
        // already set, the game search also starts at once.
        ConnectionRestored();
    }

    /// <summary>
    /// Handlers added in Start stay until the object is destroyed, so the buttons follow the
    /// connection also while the viewer is hidden and after it is shown again.
    /// </summary>
    protected virtual void OnDestroy()
    {
        SingletonObject<PhotonStableConnection>.Instance.connectionDropped -= ConnectionDroped;
        SingletonObject<PhotonStableConnection>.Instance.connectionRestored -= ConnectionRestored;
    }

    protected virtual void ConnectionDroped()
    {
        connectionErrorText.gameObject.SwitchActive(true);

        foreach (var b in modeButtons)
        {
            b.interactable = false;
        }
        foreach (var i in modeImages)
        {
            i.color = droppedConnectionStateColor;
        }
    }

    protected virtual void ConnectionRestored()
    {
        Debug.Log("ConnectionRestored ShowTimerFlag = "+SingletonObject<Matchmaking>.Instance.ShowTimerFlag);
        if(SingletonObject<Matchmaking>.Instance.ShowTimerFlag)
        {
            // When the connection comes back while ShowTimerFlag is set, the game search is
            // started again before the buttons are re-enabled.
            SingletonObject<Matchmaking>.Instance.StartFindGame();
        }
        connectionErrorText.gameObject.SwitchActive(false);

        foreach (var b in modeButtons)
        {
            b.interactable = true;
        }
        foreach (var i in modeImages)
        {
            i.color = normalConnectionStateColor;
        }
    }


}
