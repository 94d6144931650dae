/*
 * Spawns a torpedo marker from the pool, puts it under the marker parent and binds it to the given
 * torpedo and colour, returning the marker object.
 */
using UnityEngine;
using UnityEngine.UI;


public class TorpedosDecalManager : SingletonObject<TorpedosDecalManager>
{
    public GameObject torpedoDecal;
    public Transform torpedoDecalParent;
    
    public GameObject CreateDecal(TorpedoBullet torpedo, Color color)
    {
        var newTorpedoDecal = QuickPool.PoolsManager.Spawn(torpedoDecal, Vector3.zero, Quaternion.identity, null);
        newTorpedoDecal.SwitchActive(true);
        newTorpedoDecal.transform.SetParent(torpedoDecalParent);
        // Scale is reset because reparenting keeps the world scale.
        newTorpedoDecal.transform.localScale = new Vector3(1, 1, 1);
        var tdecal = newTorpedoDecal.GetComponent<TorpedoDecal>();
        tdecal.Init(torpedo.gameObject, color);
        
        return newTorpedoDecal;
    }
}
