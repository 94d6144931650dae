/*
 * Extension helpers for Photon custom properties and region pinging. The property readers fall
 * back to a default when the key is absent. The writers change only properties owned by the local
 * player and log an error otherwise. GetPingDict starts a coroutine on the given behaviour that
 * waits for Photon's region list, pings each allowed region in turn and passes the results,
 * fastest first, to a callback kept in a static field.
 */
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Photon extensions.
/// </summary>
public static class PhotonExtensions
{

    /// <summary>
    /// Gets the value from PhotonHashtable by key.
    /// If The Value in table is null, the method will return the DefaultValue
    /// </summary>
    /// <returns>The value from Hashtable.</returns>
    /// <param name="table">PhotonHashtable.</param>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">Default value.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T GetValue<T>(this Hashtable table, string key, T defaultValue)
    {
        // For a value type T the cast is an unboxing, so the stored type must match exactly: an
        // int read as long or float throws InvalidCastException.
        if (table.ContainsKey(key))
            return (T)table[key];
        return defaultValue;
    }

    /// <summary>
    /// Sets the custom properties value in player.
    /// If you call operation in another player's CustomProperty will be error end exit
    /// </summary>
    /// <param name="player">Player.</param>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public static void SetCustomPropertieValue(this PhotonPlayer player, string key, object value)
    {
        // Only the local player's properties are written; for any other player the call logs and
        // does nothing.
        if (!player.IsLocal)
        {
            Debug.LogError(string.Format("Error. Attempting to write a value in the Property another player: {0}:{1}", key, value.ToString()));
            return;
        }
        var properties = new Hashtable(); // use Hashtable to custom values: int, float, bool... etc..
        properties.Add(key, value);
        player.SetCustomProperties(properties);
    }

    /// <summary>
    /// Gets the value from the custom properties of the view owner by key.
    /// If there is no owner or no such key, the method will return the DefaultValue
    /// </summary>
    /// <returns>The value from the custom properties.</returns>
    /// <param name="behavior">Behaviour.</param>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">Default value.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T GetValueFromProperty<T>(this Photon.MonoBehaviour behavior, string key, T defaultValue)
    {
        // Returns defaultValue when the view has no owner or the owner lacks the key; the same
        // exact-type cast rule as GetValue applies.
        if (behavior.photonView.owner != null && behavior.photonView.owner.CustomProperties.ContainsKey(key))
            return (T)behavior.photonView.owner.CustomProperties[key];
        return defaultValue;
    }

    /// <summary>
    /// Sets the custom properties value in the view owner.
    /// If you call operation in another player's CustomProperty will be error end exit
    /// </summary>
    /// <param name="behavior">Behaviour.</param>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public static void SetValueInProperty<T>(this Photon.MonoBehaviour behavior, string key, T value)
    {
        // With no owner nothing is written and nothing is logged.
        if(behavior.photonView.owner != null)
        {
            if (!behavior.photonView.owner.IsLocal)
            {
                Debug.LogError(string.Format("Error. Attempting to write a value in the Property another player: {0}:{1}", key, value.ToString()));
                return;
            }
            var properties = new Hashtable(); // use Hashtable to custom values: int, float, bool... etc..
            properties.Add(key, value);
            behavior.photonView.owner.SetCustomProperties(properties);
        }
    }


    /*Ping regions*/


    private static Action<Dictionary<CloudRegionCode, float>> pingDictCallback = null;

    public static void GetPingDict(this MonoBehaviour behavior, CloudRegionCode[] availableRegions, Action<Dictionary<CloudRegionCode, float>> callback, float timeOut = 3f, bool debug = false)
    {
        // The callback sits in a single static field, so a second call before the first finishes
        // replaces it, and both coroutines then report to the newer callback.
        pingDictCallback = callback;
        behavior.StartCoroutine(GetPingServers(availableRegions, timeOut, debug));
    }

    private static IEnumerator GetPingServers(CloudRegionCode[] availableRegions, float timeOut, bool debug)
    {
        Dictionary<CloudRegionCode, float> pingList = new Dictionary<CloudRegionCode, float>();
        float pingTime = 0;

        float processTime = 0;
        bool timeOutState = false;
        // Waits up to timeOut seconds for the region list; on a timeout the callback receives
        // null, which ConnectToGameServer treats as a failure.
        while (PhotonNetwork.networkingPeer.AvailableRegions == null)
        {
            processTime += Time.deltaTime;
            if (processTime >= timeOut)
            {
                timeOutState = true;
                break;
            }
            yield return null;
        }
        if (timeOutState)
        {
            pingDictCallback(null);
            Debug.LogError("Region ping not responce in " + timeOut + " seconds.");
        }
        else
        {
            for (int i = 0; i < PhotonNetwork.networkingPeer.AvailableRegions.Count; i++)
            {
                //Проверяем есть в общем списке
                if (availableRegions.Any(r => r == PhotonNetwork.networkingPeer.AvailableRegions[i].Code))
                {
                    // Pings run one after another, each for up to timeOut seconds, against the
                    // host part of the region's host:port address. With timeOut 3 and four allowed
                    // regions, the whole run can take 3 + 4 × 3 = 15 seconds.
                    Ping ping = new Ping(PhotonNetwork.networkingPeer.AvailableRegions[i].HostAndPort.Split(':')[0]);
                    pingTime = 0;
                    while (!ping.isDone && pingTime < timeOut)
                    {
                        pingTime += Time.deltaTime;
                        yield return null;
                    }
                    // A host that does not answer in time is left out of the results.
                    if (!ping.isDone)
                        continue;
                    pingList.Add(PhotonNetwork.networkingPeer.AvailableRegions[i].Code, ping.time);
                    if (debug)
                        Debug.Log("Region " + PhotonNetwork.networkingPeer.AvailableRegions[i].Code + ": ip " + ping.ip + ", ping " + ping.time);
                }
            }
            // Regions that answered are ordered by ascending ping time before the dictionary is
            // built for the callback.
            pingDictCallback(pingList.OrderBy(p => p.Value).ToDictionary(pair => pair.Key, pair => pair.Value));
        }
    }
}
