/*
 * Holds a weapon's stand, per-level models and dummy; GetLevel returns a level's model, or logs an
 * error and returns null when out of range.
 */
using UnityEngine;

public class VisualWeapon : MonoBehaviour
{
    public GameObject stand;
    public GameObject[] levels;
    public GameObject dummy;

    public GameObject GetLevel(int level)
    {
        if (level < 0 || level >= levels.Length)
        {
            Debug.LogError("Wrong visual level (" + level + ") for " + gameObject.name + ". Cannon not showed.");
            return null;
        }
        return levels[level];
    }
}
