/*
 * Decides whether enemy players are visible to an observer and whether the local player is seen.
 * GetVisible needs the target within the observer's radar radius. It also needs some living ally
 * of the observer, possibly the observer itself, within both the target's VisibleRange and that
 * ally's radar radius, with no terrain between them. Results are cached by player name only when
 * the local player is the observer, and GetVisibleFromCache reads that cache before computing.
 * Update refreshes the status image from LocalPlayerIsVisible about once a second.
 */
using UnityEngine;
using System.Collections.Generic;

public class VisionManager : SingletonObject<VisionManager> {

    public GameObject VisibleStatusImage;

    public LayerMask TerrainLayer;

    float LocalPlayerCheckVisibleTimer = 0;

    Dictionary<string, bool> VisibleForLocalPlayer = new Dictionary<string, bool>();

    void Update()
    {
        LocalPlayerCheckVisibleTimer += Time.deltaTime;
        // Fires once the timer passes one second and then restarts from zero, so leftover time is
        // dropped.
        if (LocalPlayerCheckVisibleTimer > 1)
        {
            LocalPlayerCheckVisibleTimer = 0;
            VisibleStatusImage.SetActive(LocalPlayerIsVisible());
        }
    }

    public bool GetVisibleFromCache(BaseNetworkPlayer TargetPlayer)
    {

        // Teammates are always visible. A cached target without a ship or not alive is stored as
        // invisible. An uncached target is computed, and GetVisible stores the result.
        if (!TargetPlayer.isEnemy(NetworkManager.Instance.LocalPlayer.Team))
            return true;

        if (VisibleForLocalPlayer.ContainsKey(TargetPlayer.PlayerName))
        {
            if (TargetPlayer.CurrentShip == null || !TargetPlayer.isLife)
            {
                VisibleForLocalPlayer[TargetPlayer.PlayerName] = false;
            }
            return VisibleForLocalPlayer[TargetPlayer.PlayerName];
        }
        Debug.Log("Call GetVisible From GetVisibleFromCache");
        return GetVisible(TargetPlayer, NetworkManager.Instance.LocalPlayer);
    }

    public bool CheckTerrain(BaseNetworkPlayer TargetPlayer, BaseNetworkPlayer ObserverPlayer)
    {
        if (TargetPlayer.CurrentShip == null || !TargetPlayer.isLife)
            return false;
        if (ObserverPlayer.CurrentShip == null || !ObserverPlayer.isLife)
            return false;

        RaycastHit hit;
        // The ray starts above the observer, raised by a fifth of its Size characteristic, so Size
        // 10 lifts it 2 units. Its length is the plain observer-to-target distance, and any
        // TerrainLayer hit blocks the view.
        Vector3 rayStart = ObserverPlayer.transform.position + (Vector3.up * ObserverPlayer.CurrentShip.CachedCharacteristics[CharacteristicsEnum.Size] / 5);
        Vector3 Direction = TargetPlayer.transform.position - rayStart;
        float Distance = Vector3.Distance(TargetPlayer.transform.position, ObserverPlayer.transform.position);
        if (Physics.Raycast(rayStart, Direction, out hit, Distance, TerrainLayer))
        {
            return false;
        }
        return true;
    }

    public bool isAlliesTeamRange(BaseNetworkPlayer TargetPlayer, BaseNetworkPlayer ObserverPlayer)
    {
        if (TargetPlayer.CurrentShip == null || !TargetPlayer.isLife)
            return false;

        // A target that is not an enemy of the observer passes straight away.
        if (!TargetPlayer.isEnemy(ObserverPlayer.Team))
        {
            return true;
        }

        // Allies are players that are not enemies of the observer's team, so the observer itself
        // is checked too.
        foreach (var cItem in NetworkManager.Instance.Players)
        {
            if (!cItem.isEnemy(ObserverPlayer.Team))
            {
                if (!cItem.isLife || cItem.CurrentShip == null)
                    continue;
                float Distance = Vector3.Distance(cItem.transform.position, TargetPlayer.transform.position);

                if (Distance < TargetPlayer.VisibleRange && Distance < cItem.CurrentShip.CachedCharacteristics[CharacteristicsEnum.RadarRadius] && CheckTerrain(TargetPlayer, cItem))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool inRadarRange(BaseNetworkPlayer TargetPlayer, BaseNetworkPlayer ObserverPlayer)
    {
        if (TargetPlayer.CurrentShip == null || ObserverPlayer == null || ObserverPlayer.CurrentShip == null || !TargetPlayer.isLife || !ObserverPlayer.isLife)
            return false;

        // A missing or dead target or observer counts as out of range. A target exactly at the
        // radar radius still counts as in range.
        float Distance = Vector3.Distance(ObserverPlayer.transform.position, TargetPlayer.transform.position);

        if (Distance > ObserverPlayer.CurrentShip.CachedCharacteristics[CharacteristicsEnum.RadarRadius])
        {
            return false;
        }
        return true;
    }

    public bool GetVisible(BaseNetworkPlayer TargetPlayer, BaseNetworkPlayer ObserverPlayer)
    {
        if (!TargetPlayer.isEnemy(ObserverPlayer.Team))
            return true;

        bool result = inRadarRange(TargetPlayer, ObserverPlayer) && isAlliesTeamRange(TargetPlayer, ObserverPlayer);

        // Only the local player's observations fill the cache that GetVisibleFromCache reads.
        if (ObserverPlayer == NetworkManager.Instance.LocalPlayer)
        {
            if (VisibleForLocalPlayer.ContainsKey(TargetPlayer.PlayerName))
                VisibleForLocalPlayer[TargetPlayer.PlayerName] = result;
            else VisibleForLocalPlayer.Add(TargetPlayer.PlayerName, result);
        }
        return result;
    }
    public bool LocalPlayerIsVisible()
    {
        return PlayerIsVisible(NetworkManager.Instance.LocalPlayer);
    }

    /// <summary>
    /// Works like isAlliesTeamRange in reverse: the player is seen if any living enemy is within
    /// both the player's VisibleRange and that enemy's radar radius, with clear terrain between
    /// them.
    /// </summary>
    public bool PlayerIsVisible(BaseNetworkPlayer CurPlayer)
    {
        if (CurPlayer.CurrentShip == null || !CurPlayer.isLife)
            return false;

        foreach (var cItem in NetworkManager.Instance.Players)
        {
            if (cItem.isEnemy(CurPlayer.Team))
            {
                if (!cItem.isLife || cItem.CurrentShip == null)
                    continue;

                float Distance = Vector3.Distance(cItem.transform.position, CurPlayer.transform.position);
                if (Distance < CurPlayer.VisibleRange && Distance < cItem.CurrentShip.CachedCharacteristics[CharacteristicsEnum.RadarRadius] && CheckTerrain(CurPlayer, cItem))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
