// Stand-in for the Unity engine: ParticleSystem, keeping its play state and particle count (nothing is simulated).
using System;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2
    }

    public enum ParticleSystemRenderMode
    {
        Billboard = 0,
        Stretch = 1,
        HorizontalBillboard = 2,
        VerticalBillboard = 3,
        Mesh = 4
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized]
        private bool m_Playing;
        [NonSerialized]
        private bool m_Paused;
        [NonSerialized]
        private int m_ParticleCount;
        private MainModuleData m_Main = new MainModuleData();
        private EmissionModuleData m_Emission = new EmissionModuleData();

        [Serializable]
        internal sealed class MainModuleData
        {
            public float Duration = 5f;
            public bool Loop = true;
            public bool PlayOnAwake = true;
            public float SimulationSpeed = 1f;
            public int MaxParticles = 1000;
            public ParticleSystemSimulationSpace SimulationSpace;
        }

        [Serializable]
        internal sealed class EmissionModuleData
        {
            public bool Enabled = true;
        }

        public struct MainModule
        {
            private readonly MainModuleData m_Data;

            internal MainModule(MainModuleData data)
            {
                m_Data = data;
            }

            public float duration { get { return m_Data.Duration; } set { m_Data.Duration = value; } }
            public bool loop { get { return m_Data.Loop; } set { m_Data.Loop = value; } }
            public bool playOnAwake { get { return m_Data.PlayOnAwake; } set { m_Data.PlayOnAwake = value; } }
        }

        public struct EmissionModule
        {
            private readonly EmissionModuleData m_Data;

            internal EmissionModule(EmissionModuleData data)
            {
                m_Data = data;
            }

            public bool enabled { get { return m_Data.Enabled; } set { m_Data.Enabled = value; } }
        }

        public ParticleSystem()
        {
            startColor = Color.white;
            startSize = 1f;
            startSpeed = 5f;
            startLifetime = 5f;
        }

        public MainModule main { get { return new MainModule(m_Main); } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        /// <summary>
        /// time is a plain stored value that nothing here advances, unlike Unity, where it tracks
        /// the playback position as the system simulates.
        /// </summary>
        public float time { get; set; }

        public float duration { get { return m_Main.Duration; } }
        public bool loop { get { return m_Main.Loop; } set { m_Main.Loop = value; } }
        public bool playOnAwake { get { return m_Main.PlayOnAwake; } set { m_Main.PlayOnAwake = value; } }
        public float startLifetime { get; set; }
        public float startSpeed { get; set; }
        public float startSize { get; set; }
        public Color startColor { get; set; }
        public Vector3 startRotation3D { get; set; }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Playing = true;
                system.m_Paused = false;
            }
        }

        public void Emit(int count)
        {
            // Emit only raises a counter, capped at the main module's maxParticles, and a negative
            // count adds nothing; Unity spawns real particles that move and later die.
            m_ParticleCount = Math.Min(m_Main.MaxParticles, m_ParticleCount + Math.Max(0, count));
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderer()
        {
            maxParticleSize = 0.5f;
        }

        public Mesh mesh { get; set; }
        public float maxParticleSize { get; set; }
    }
}
