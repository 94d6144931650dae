/*
 * Spawn location data: owning team, selection flags, and inspector-hidden distance and busy
 * fields.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public TeamEnum team;
    public bool DisableForSelect;
    public bool enabled = true;
    [HideInInspector]
    public float distance;
    [HideInInspector]
    public bool isBusy;
}
