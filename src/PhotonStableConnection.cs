/*
 * Singleton that holds reconnection state and the connectionDropped and connectionRestored events;
 * CompleteReconnect clears the in-progress flag and the retry count before it notifies listeners.
 */
using Bralavik;
using UnityEngine;

public class PhotonStableConnection : SingletonObject<PhotonStableConnection>
{

    #region Public Parameters

    public event System.Action connectionDropped;
    public event System.Action connectionRestored;

    #endregion

    #region Protected Parameters

    protected bool isActive;
    protected int prevLastRecive;
    protected int tryReconectedCount;
    protected bool reconectedInProgress;

    #endregion

    float ConnectTimer = 30f;

    protected virtual void Start()
    {
        isActive = true;
    }

    protected virtual void CompleteReconnect()
    {
        reconectedInProgress = false;
        tryReconectedCount = 0;
        if (connectionRestored != null)
        {
            connectionRestored();
        }
    }
}
