// Stand-in for the game engine's sound (UnityEngine): AudioSource plays silent clips for their length, AudioClip.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            // Only the name and the length in seconds are kept here; the channels, frequency and
            // stream flag the engine's clip holds are dropped, and the clip has no samples.
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public bool bypassReverbZones;
        bool playing;
        bool paused;
        float position;

        public bool isPlaying { get { return playing && !paused && isActiveAndEnabled; } }

        public void Pause()
        {
            paused = true;
        }

        public void Play()
        {
            playing = clip != null;
            paused = false;
            position = 0f;
            if (playing)
            {
                Debug.Log("Play: " + clip.name);
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        // A clip that does not loop stops once its length has passed.
        internal static void Advance(float delta)
        {
            foreach (AudioSource s in Object.FindObjectsOfType<AudioSource>())
            {
                if (s.isPlaying && s.clip != null)
                {
                    s.position += delta;
                    if (s.position >= s.clip.length && (!s.loop || s.clip.length <= 0f))
                    {
                        s.Stop();
                    }
                    else if (s.position >= s.clip.length)
                    {
                        s.position %= s.clip.length;
                    }
                }
            }
        }
    }
}
