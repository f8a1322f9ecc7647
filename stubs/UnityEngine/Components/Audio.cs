// Stand-in for the Unity engine: audio clips, sources and the listener, plain state holders (nothing is heard).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A blank clip, as a placeholder for missing art.
        internal AudioClip()
        {
            frequency = 44100;
            channels = 1;
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>
        /// Ignores the data, so samples stays zero and length stays 0; Unity writes the samples
        /// into the clip.
        /// </summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Clear(data, 0, data.Length);
            return true;
        }
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized]
        private bool m_Playing;
        [NonSerialized]
        private bool m_Paused;
        private float m_Volume = 1f;
        private float m_Pitch = 1f;

        public AudioSource()
        {
            playOnAwake = true;
            minDistance = 1f;
            maxDistance = 500f;
            priority = 128;
            dopplerLevel = 1f;
        }

        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float time { get; set; }
        public bool playOnAwake { get; set; }
        public bool ignoreListenerPause { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public int priority { get; set; }
        public float dopplerLevel { get; set; }

        /// <summary>
        /// Stays true from Play until Stop, since time never advances; in Unity a non-looping
        /// source stops at the clip's end.
        /// </summary>
        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            m_Playing = true;
            m_Paused = false;
            time = 0f;
        }

        /// <summary>
        /// Plays nothing and leaves isPlaying as it was; Unity plays the clip once over the source.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            time = 0f;
        }
    }

    public class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        public static float volume { get { return s_Volume; } set { s_Volume = Mathf.Clamp01(value); } }
        public static bool pause { get; set; }
    }
}
