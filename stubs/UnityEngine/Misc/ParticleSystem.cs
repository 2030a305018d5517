// Stand-in for Unity's ParticleSystem: play state (Play/Pause/Stop/Clear, with children) and the main module's
// settings; a system that does not loop stops playing after its duration plus the particles' lifetime on the loop's
// clock. No particles are simulated or drawn.
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;
        float m_PlayStart;
        float m_PausedAt;
        float m_Duration = 5f;
        bool m_Loop = true;
        float m_StartLifetime = 5f;
        float m_StartSize = 1f;
        float m_StartSpeed = 5f;
        float m_SimulationSpeed = 1f;
        bool m_PlayOnAwake = true;
        Color m_StartColor = Color.white;
        bool m_EmissionEnabled = true;
        float m_RateOverTime = 10f;

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        /// <summary>The main module: a view that reads and writes its system's settings, as Unity's module structs do.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
            public float simulationSpeed { get { return m_System.m_SimulationSpeed; } set { m_System.m_SimulationSpeed = value; } }
            public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value.constant; } }
            public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value.constant; } }
            public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value.constant; } }
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value.color; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value.constant; } }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        float Elapsed
        {
            get { return ((m_Paused ? m_PausedAt : Time.time) - m_PlayStart) * m_SimulationSpeed; }
        }

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused && (m_Loop || Elapsed < m_Duration + m_StartLifetime); }
        }

        public bool isPaused
        {
            get { return m_Playing && m_Paused; }
        }

        public bool isStopped
        {
            get { return !isPlaying && !isPaused; }
        }

        public bool isEmitting
        {
            get { return isPlaying && m_EmissionEnabled && (m_Loop || Elapsed < m_Duration); }
        }

        public float time
        {
            get { return m_Playing ? (m_Loop ? Elapsed % m_Duration : Mathf.Min(Elapsed, m_Duration)) : 0f; }
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Paused)
                {
                    ps.m_PlayStart += Time.time - ps.m_PausedAt;
                    ps.m_Paused = false;
                }
                else if (!ps.isPlaying)
                {
                    ps.m_Playing = true;
                    ps.m_PlayStart = Time.time;
                }
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren).Where(p => p.m_Playing && !p.m_Paused))
            {
                ps.m_Paused = true;
                ps.m_PausedAt = Time.time;
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = false;
                ps.m_Paused = false;
            }
        }

        /// <summary>Removes the live particles; there are none here, so the play state stays as it is.</summary>
        public void Clear()
        {
        }

        public void Clear(bool withChildren)
        {
        }
    }
}
