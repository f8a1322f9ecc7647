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

        public int shortNameHash { get { return m_Name; } }
        public int nameHash { get { return m_FullPath; } }
        public int fullPathHash { get { return m_FullPath; } }
        public int tagHash { get { return m_Tag; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return m_Name != 0 && (hash == m_Name || hash == m_FullPath);
        }

        public bool IsTag(string tag)
        {
            return Animator.StringToHash(tag) == m_Tag;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController()
        {
        }

        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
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
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized { get { return true; } }
        public bool hasBoundPlayables { get { return runtimeAnimatorController != null; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public int layerCount { get { return Math.Max(1, m_Layers.Count); } }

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
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }

        public float GetFloat(int id)
        {
            float value;
            return m_Floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }

        public int GetInteger(int id)
        {
            int value;
            return m_Ints.TryGetValue(id, out value) ? value : 0;
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }

        public bool GetBool(int id)
        {
            bool value;
            return m_Bools.TryGetValue(id, out value) && value;
        }

        public void SetTrigger(string name)
        {
            m_Bools[StringToHash(name)] = true;
            Enter(0, name, 0f);
        }

        public void SetTrigger(int id)
        {
            m_Bools[id] = true;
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
            Enter(layer, stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public void CrossFade(string stateName, float transitionDuration)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            Play(stateName, layer, normalizedTime);
        }

        public void CrossFadeInFixedTime(string stateName, float transitionDuration)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState state = Layer(layerIndex);
            if (state.Name.Length == 0)
            {
                return new AnimatorStateInfo(0, 0, 0f, StateLength, m_Speed, false);
            }
            float normalized = state.StartNormalizedTime + (Time.time - state.EnterTime) * m_Speed / StateLength;
            return new AnimatorStateInfo(StringToHash(state.Name), StringToHash(LayerName(layerIndex) + "." + state.Name), normalized, StateLength, m_Speed, false);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(0, 0, 0f, 0f, m_Speed, false);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public string GetLayerName(int layerIndex)
        {
            return LayerName(layerIndex);
        }

        public int GetLayerIndex(string layerName)
        {
            return layerName == "Base Layer" ? 0 : -1;
        }

        public float GetLayerWeight(int layerIndex)
        {
            return layerIndex == 0 ? 1f : Layer(layerIndex).Weight;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            Layer(layerIndex).Weight = weight;
        }

        public void Stop()
        {
        }

        public void Rebind()
        {
            m_Layers.Clear();
        }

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

        public bool isValid { get { return true; } }
        public bool isHuman { get { return false; } }
    }
}
