/*
 * Inspector data for a ship's effects: the engine and water sounds, a damage fire prefab, the
 * death sounds, explosions and bubbles, and the delays between these. There is no logic here, and
 * the Range attributes keep the volume and pitch sliders within 0 to 2.
 */
using UnityEngine;

public class ShipEffect : MonoBehaviour
{
    public AudioClip engineSound;
    [Range(0.0f, 2f)] public float engineVolume = 1;
    [Range(0.0f, 2f)] public float enginePitchMin = 1;

    public AudioClip waterSound;
    [Range(0.0f, 2f)] public float waterVolume = 1;

    [Space(10)]
    public GameObject damageFirePrefab;
    [Range(0.0f, 2f)] public float enginePitchMax = 1;

    [Space(10)]
    public AudioClip[] deathSound;
    public AudioClip[] deathExplosionSound;
    public GameObject[] deathExplosionVisual;
    [Space(10)]
    public GameObject deathBubbles;
    public GameObject deathBubblesPoints;

    public int defaultBubblesPointsSize = 167;

    public float firstSpawnDelay = 3;

    public float betweenSpawnDelay = 1;

    public float afterSpawnDelay = 5;

    public float betweenDestroyDelay = 1.6f;
}
