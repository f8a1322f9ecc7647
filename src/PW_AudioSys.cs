using UnityEngine;

/// <summary>
/// The scene's sound player: plays a clip on a short-lived AudioSource at (or on) an emitter,
/// holds the effects volume that the game's own AudioSources use, and restores the listener
/// volume after effects such as a flashbang have lowered it.
/// </summary>
public class PW_AudioSys : MonoBehaviour
{
    public static PW_AudioSys instance;

    [Range(0f, 1f)]
    [SerializeField] private float _effectsVolume = 1f;

    [Range(0f, 1f)]
    [SerializeField] private float _listenerVolume = 1f;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public float GetEffectsVolume()
    {
        return _effectsVolume;
    }

    public void ResetAudioListenerVolume()
    {
        AudioListener.volume = _listenerVolume;
    }

    /// <summary>
    /// Plays the clip on a new AudioSource placed at the emitter; attachToEmitter parents it to the
    /// emitter so the sound follows it. A one-shot source removes itself when the clip has played
    /// (at the given pitch); a looping one lives until its caller destroys it. No clip, no sound:
    /// null comes back.
    /// </summary>
    public AudioSource Play(AudioClip clip, Transform emitter, float volume = 1f, float pitch = 1f, bool attachToEmitter = false, bool loop = false, bool ignoreListenerPause = false)
    {
        if (clip == null)
        {
            return null;
        }
        GameObject soundObject = new GameObject("Audio: " + clip.name);
        Transform soundTransform = soundObject.transform;
        if (emitter != null)
        {
            soundTransform.position = emitter.position;
            if (attachToEmitter)
            {
                soundTransform.parent = emitter;
            }
        }
        AudioSource source = soundObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.loop = loop;
        source.ignoreListenerPause = ignoreListenerPause;
        source.Play();
        if (!loop)
        {
            Destroy(soundObject, clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
        }
        return source;
    }
}
