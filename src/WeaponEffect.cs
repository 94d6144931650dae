/*
 * Inspector lists of shot particle objects and shot sound clips.
 */
using UnityEngine;

public class WeaponEffect : MonoBehaviour
{
    public GameObject[] shotParticles;
    public AudioClip[] shotSounds;
}
