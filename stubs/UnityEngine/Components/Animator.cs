// Stand-in for the Unity engine: Animator and its controller assets, keeping parameters and the state set (nothing is animated).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public struct AnimatorStateInfo
    {
        private int m_Name;
        private int m_FullPath;
        private int m_Tag;
        private float m_NormalizedTime;
        private float m_Length;
        private float m_Speed;
        private bool m_Loop;

        internal AnimatorStateInfo(int name, int fullPath, float normalizedTime, float length, float speed, bool loop)
        {
            m_Name = name;
            m_FullPath = fullPath;
            m_Tag = 0;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
            m_Speed = speed;
            m_Loop = loop;
        }

        public int fullPathHash { get { return m_FullPath; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return m_Name != 0 && (hash == m_Name || hash == m_FullPath);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController()
        {
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip clip;
                return m_Overrides.TryGetValue(name, out clip) ? clip : null;
            }
            set { m_Overrides[name] = value; }
        }

        public AnimationClip this[AnimationClip clip]
        {
            get { return this[clip.name]; }
            set { this[clip.name] = value; }
        }
    }

    // No state machine runs here: a state is entered by Play/CrossFade, and, there being no
    // transitions to follow, a trigger enters the state of the same name on layer 0. A state lasts
    // one second per unit of speed, so its normalizedTime grows with Time.time.
    public class Animator : Behaviour
    {
        private const float StateLength = 1f;

        private sealed class LayerState
        {
            public string Name = string.Empty;
            public float EnterTime;
            public float StartNormalizedTime;
            public float Weight;
        }

        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
        private float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        /// <summary>
        /// Always true here; Unity reports false for an Animator that has not yet been initialised.
        /// </summary>
        public bool isInitialized { get { return true; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1u) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        /// <summary>
        /// Sets the value at once and ignores dampTime and deltaTime; Unity moves the parameter
        /// toward the value gradually.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }

        public void SetTrigger(string name)
        {
            m_Bools[StringToHash(name)] = true;
            Enter(0, name, 0f);
        }

        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Bools[id] = false; }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // A layer of -1 enters the state on layer 0 (see Enter); Unity instead plays the first
            // state of that name found on any layer.
            Enter(layer, stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState state = Layer(layerIndex);
            if (state.Name.Length == 0)
            {
                return new AnimatorStateInfo(0, 0, 0f, StateLength, m_Speed, false);
            }
            float normalized = state.StartNormalizedTime + (Time.time - state.EnterTime) * m_Speed / StateLength;
            // Length is fixed at one second and loop is always false, whatever the clip; Unity
            // reports the playing state's real clip length and loop setting.
            return new AnimatorStateInfo(StringToHash(state.Name), StringToHash(LayerName(layerIndex) + "." + state.Name), normalized, StateLength, m_Speed, false);
        }

        /// <summary>No transitions are modelled: a state is entered at once, so there is never a next state.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(0, 0, 0f, StateLength, m_Speed, false);
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Ignores deltaTime and evaluates nothing; Unity advances the animator by that step.
        /// </summary>
        public void Update(float deltaTime)
        {
        }

        private static string LayerName(int layerIndex)
        {
            return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
        }

        private LayerState Layer(int layerIndex)
        {
            LayerState state;
            if (!m_Layers.TryGetValue(layerIndex, out state))
            {
                state = new LayerState();
                m_Layers[layerIndex] = state;
            }
            return state;
        }

        private void Enter(int layer, string stateName, float normalizedTime)
        {
            LayerState state = Layer(layer < 0 ? 0 : layer);
            state.Name = stateName ?? string.Empty;
            state.EnterTime = Time.time;
            state.StartNormalizedTime = normalizedTime;
        }
    }

    public class Avatar : Object
    {
        protected Avatar()
        {
        }
    }
}
