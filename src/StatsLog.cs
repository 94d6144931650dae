/*
 * Logs Photon server population and, once per component, breaks the room list down by rating tier.
 * Log parses each room's "gametype" and "tier" custom properties as integers. It counts players in
 * rooms that have a game type, and counts rooms that have both properties in the tier bucket
 * chosen by GetTierByElo. It then logs each tier's share and sets a flag so the breakdown isn't
 * repeated. Awake stores the most recently awakened component in Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatsLog : MonoBehaviour
{
    public static StatsLog Instance;

    /// <summary>
    /// The member order must match the indices returned by GetTierByElo, because the enum's int
    /// values index roomsByTier.
    /// </summary>
    private enum GameTier
    {
        t_0_1400,
        t_1400_1500,
        t_1500_1600,
        t_1600_2000,
    }

    private bool isDeveloperStatisticsShown;


    private void Awake()
    {
        Instance = this;
    }

    public void Log()
    {
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        Debug.Log("<color=green>Server online total " + PhotonNetwork.countOfPlayers + ", and " + PhotonNetwork.countOfPlayersInRooms + " players in " + PhotonNetwork.countOfRooms + " rooms</color>");

        // Only the first call that sees a non-empty room list prints the breakdown.
        if (!isDeveloperStatisticsShown && rooms.Length > 0)
        {
            Debug.Log("<color=green>Server online total " + PhotonNetwork.countOfPlayers + ", and " + PhotonNetwork.countOfPlayersInRooms + " players in " + PhotonNetwork.countOfRooms + " rooms</color>");

            int totalPlayers = 0;
            List<int> roomsByTier = new List<int>();

            // Adds one zero counter per tier, four in all.
            foreach (var tir in Enum.GetValues(typeof(GameTier)))
            {
                roomsByTier.Add(0);
            }


            foreach (var room in rooms)
            {
                int gameType = 0;
                bool hasGameType = false;
                int tier = 0;
                bool hasTier = false;

                foreach (System.Collections.DictionaryEntry prop in room.CustomProperties)
                {
                    string key = prop.Key as string;

                    if (key == "gametype")
                    {
                        try
                        {
                            // A value that is missing, non-numeric or not a string throws in
                            // int.Parse and is swallowed, leaving the flag unset so the room is
                            // skipped below.
                            gameType = int.Parse(prop.Value as string);
                            hasGameType = true;
                        }
                        catch (Exception e)
                        {
                        }
                    }
                    else
                        if (key == "tier")
                    {
                        try
                        {
                            tier = int.Parse(prop.Value as string);
                            hasTier = true;
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }

                if (hasGameType)
                {
                    // Rooms without a parsed game type add nothing to the player total.
                    totalPlayers += room.PlayerCount;
                }
                if (hasTier && hasGameType)
                {
                    roomsByTier[GetTierByElo(tier)]++;
                }
            }

            Debug.Log("    Total players in <color=green>" + totalPlayers + "</color>");
            int roomsWithTier = roomsByTier.Sum();
            foreach (var v in Enum.GetValues(typeof(GameTier)))
            {
                int roomsInTier = roomsByTier[(int)v];
                // Rounds up: 1 room out of 3 gives 33.3, logged as 34, so the percentages can add
                // up to more than 100.
                int percent = roomsWithTier == 0 ? 0 : Mathf.CeilToInt(roomsInTier * 1.0f / roomsWithTier * 100);
                Debug.Log("    Total rooms in <color=green>" + v.ToString() + "</color>: <color=yellow>" + roomsByTier[(int)v] + " (" + percent + "%)</color>");
            }

            isDeveloperStatisticsShown = true;
        }
    }

    private int GetTierByElo(int Elo)
    {
        // Bucket edges: 1399 gives 0, 1400 gives 1, 1599 gives 2, and 1600 or more gives 3.
        if (Elo < 1400)
        {
            return 0;
        }
        if (Elo >= 1400 && Elo < 1500)
        {
            return 1;
        }
        if (Elo >= 1500 && Elo < 1600)
        {
            return 2;
        }
        if (Elo >= 1600)
        {
            return 3;
        }

        return -1;
    }
}
