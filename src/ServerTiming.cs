using System;
using UnityEngine;

/// <summary>
/// The trusted clock: known once the game has reached the Photon server, then carried on by the
/// server's time (PhotonNetwork.time) from the moment it was taken.
/// </summary>
public class ServerTiming : SingletonDontDestroy<ServerTiming>
{
    public bool isInitilized;

    DateTime startDateTime;
    double startServerTime;

    /// <summary>
    /// The current server date and time (local time, as the timers compare it).
    /// </summary>
    public DateTime dateTime
    {
        get { return startDateTime.AddSeconds(PhotonNetwork.time - startServerTime); }
    }

    void Update()
    {
        if (!isInitilized && PhotonNetwork.connected)
        {
            startDateTime = DateTime.Now;
            startServerTime = PhotonNetwork.time;
            isInitilized = true;
        }
    }
}
