/*
 * Plays whatever clip is assigned to the pooled source once, then returns itself to QuickPool
 * after the clip's length has passed.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public class DefaultAudioSource : MonoBehaviour, IPoolObject
{
    public AudioSource source;
    private bool playing;
    private float timeLeft;

    void Start()
    {

    }

    private void Update()
    {
        if (source.clip != null)
        {
            if (!playing)
            {
                playing = true;
                timeLeft = source.clip.length;
                source.Play();
            }
            else
            {
                timeLeft -= Time.deltaTime;

                if (timeLeft <= 0)
                {
                    // Clearing the clip before the despawn keeps Update idle.
                    source.clip = null;

                    QuickPool.PoolsManager.Despawn(gameObject);
                }
            }
        }
    }

    public void OnSpawn()
    {
        source.clip = null;
        // Resetting playing lets the next clip that is assigned start from the beginning.
        playing = false;
    }

    public void OnDespawn()
    {
        source.Stop();
        source.clip = null;
    }
}
