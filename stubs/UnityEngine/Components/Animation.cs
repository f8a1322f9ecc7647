// Stand-in for the Unity engine: the legacy Animation component and AnimationClip, keeping which clip plays (nothing is animated).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public sealed class AnimationClip : Object
    {
        public AnimationClip()
        {
            frameRate = 30f;
        }

        public float length { get; set; }
        public float frameRate { get; set; }
        public bool legacy { get; set; }
        public bool empty { get { return length <= 0f; } }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            speed = 1f;
            weight = 1f;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public int layer { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        private string m_Playing;

        public Animation()
        {
            playAutomatically = true;
        }

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; }

        public bool isPlaying { get { return m_Playing != null; } }

        /// <summary>
        /// With no way here to add states, this gives null for every name; Unity returns the state
        /// of a clip added under that name.
        /// </summary>
        public AnimationState this[string name]
        {
            get { return Find(name); }
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        // A clip name not added to this component plays all the same: clips are not kept here.
        public bool Play(string animation)
        {
            if (string.IsNullOrEmpty(animation))
            {
                return false;
            }
            foreach (AnimationState other in m_States)
            {
                other.enabled = false;
            }
            AnimationState state = Find(animation);
            if (state != null)
            {
                state.enabled = true;
                state.time = 0f;
                state.normalizedTime = 0f;
            }
            m_Playing = animation;
            // Returns true even when no state of that name exists; Unity returns false when there
            // is no clip to play.
            return true;
        }

        /// <summary>
        /// Switches at once with no fade; Unity blends to the new animation over the fade length.
        /// </summary>
        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState state in m_States)
            {
                state.enabled = false;
            }
            m_Playing = null;
        }

        public void Stop(string name)
        {
            AnimationState state = Find(name);
            if (state != null)
            {
                state.enabled = false;
            }
            if (m_Playing == name)
            {
                m_Playing = null;
            }
        }

        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return m_States.GetEnumerator();
        }

        private AnimationState Find(string name)
        {
            return m_States.Find(s => s.name == name);
        }
    }
}
