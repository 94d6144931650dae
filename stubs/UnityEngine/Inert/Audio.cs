// Stand-in for Unity's UnityEngine.AudioSource and AudioClip (engine not rebuilt): they keep their settings and
// playing state; no sound is made.
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        // True from Play (with a clip) until Stop: with no real audio, a clip never ends by itself.
        public bool isPlaying { get; private set; }

        // Stand-in only: the last clip given to PlayOneShot.
        public AudioClip lastOneShotClip { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShotClip = clip; }
    }

    public sealed partial class AudioClip : Object
    {
        AudioClip() { }

        // Length in seconds.
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }
}
