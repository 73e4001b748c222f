/*
 * Keeps one music player alive across scene loads and cycles through a list of clips. Awake
 * enforces a single instance: with destroyInstance a newcomer replaces the old one, and otherwise
 * the newcomer destroys itself, first handing its list to the survivor if overrideLoop is set.
 * Update starts the next clip whenever playback ends, wrapping at the end of the list. Stop and
 * Pause set stopSound so Update stops advancing, and Play clears it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class StaticSoundManager : MonoBehaviour
{

    [Space]
    public AudioClip[] musicLoop = new AudioClip[0];

    private int currentSoundIndex = 0;

    public bool overrideLoop = false;
    public bool destroyInstance = false;

    public bool playOnAwake = true;
    public bool stopSound = false;

    private static StaticSoundManager instance = null;

    public static StaticSoundManager Instance { get { return instance; } }

    [HideInInspector]
    public AudioSource Audio { get; set; }

    void Awake()
    {
        // The old instance is removed, so this one always takes over; it is also not kept across
        // loads, because DontDestroyOnLoad is skipped below.
        if (instance != null && destroyInstance)
        {
            Destroy(instance.gameObject);
            instance = null;
        }

        if (instance != null && instance != this)
        {
            if (overrideLoop)
            {
                Instance.musicLoop = musicLoop;
                Instance.playOnAwake = playOnAwake;
                // The survivor keeps playing its current clip; when that clip ends, Update's
                // PlayNext moves to index 0 of the new list.
                Instance.Reset();
            }
            Destroy(gameObject);
            return;
        }

        instance = this;
        if (!destroyInstance)
            DontDestroyOnLoad(gameObject);

        Audio = GetComponent<AudioSource>();
        // Audio.clip is whatever the AudioSource already holds, so Awake resumes or stops playback
        // only when a clip was assigned beforehand.
        if (Instance && Audio && Audio.clip)
        {
            if (stopSound)
            {
                Stop();
            }
            else
            {
                Play();
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        Audio = GetComponent<AudioSource>();
        Audio.bypassReverbZones = Audio.bypassListenerEffects = Audio.bypassEffects = true;

        // With an empty list, any clip already on the AudioSource is left as it is.
        if (musicLoop.Length == 0) return;

        if (playOnAwake && !stopSound)
        {
            PlayCurrent();
        }
    }

    // PlayNext then starts the first clip.
    public void Reset()
    {
        currentSoundIndex = -1;
    }

    // Update is called once per frame
    void Update()
    {
        // Needs a clip already assigned, so this only continues playback that has started before
        // and never begins the first clip itself.
        if (!stopSound && !Audio.isPlaying && Audio.clip != null)
        {
            PlayNext();
        }
    }

    public void PlayCurrent()
    {
        // -1 means there is no current clip, either after Reset or with an empty list.
        if (currentSoundIndex != -1)
        {
            Audio.clip = musicLoop[currentSoundIndex];
            Audio.Play();
        }
    }

    public void PlayNext()
    {
        // Example: with 3 clips, index 2 wraps to 0 and -1 after Reset becomes 0; an empty list
        // gives -1, and PlayCurrent then does nothing.
        currentSoundIndex = musicLoop.Length > 0 ? (currentSoundIndex + 1) % musicLoop.Length : -1;
        PlayCurrent();
    }

    public void Stop()
    {
        stopSound = true;
        Audio.Stop();
    }

    public void Pause()
    {
        stopSound = true;
        Audio.Pause();
    }

    public void Play()
    {
        stopSound = false;
        Audio.Play();
    }
}
