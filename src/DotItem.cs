/*
 * Configures one damage-over-time type: icon, percent of max HP per tick, and lifetime in seconds.
 */
using UnityEngine;

public class DotItem : MonoBehaviour
{
    public Sprite Icon;
    public BaseNetworkPlayer.DotStatus DotType;
    public float DamagePercent;
    public float LiveTime = 10f;
}
