// Stand-in for Unity's ParticleSystem: play state (Play/Pause/Stop/Clear, with children) and the main module's start
// colour; it comes with its ParticleSystemRenderer, as in Unity. No particles are simulated or drawn.
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;
        Color m_StartColor = Color.white;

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
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value.color; } }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get { return m_Playing && !m_Paused; }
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
                ps.m_Paused = false;
                ps.m_Playing = true;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren).Where(p => p.m_Playing))
            {
                ps.m_Paused = true;
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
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
    }
}
