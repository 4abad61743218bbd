// Stand-in for the Unity engine's ParticleSystem: it keeps its playing state and module settings; a
// system is alive while it plays (a non-looping one until its duration and particles' lifetime are over).
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// This stub's curve holds only a constant, with no way to read it back. Unity's
        /// MinMaxCurve also holds curves and random ranges.
        /// </summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float m_Constant;
            public MinMaxCurve(float constant) { m_Constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.m_Duration; set => system.m_Duration = value; }
            public bool loop { get => system.m_Loop; set => system.m_Loop = value; }
            public MinMaxCurve startRotation { get => system.m_StartRotation; set => system.m_StartRotation = value; }
        }

        public struct RotationOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal RotationOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve y { get => system.m_RotationY; set => system.m_RotationY = value; }
        }

        [SerializeField] float m_Duration = 5f, m_StartLifetime = 5f;
        [SerializeField] bool m_Loop = true, m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartRotation, m_RotationY;
        bool playing, emitting;
        float startedAt, stoppedAt;

        public MainModule main => new MainModule(this);
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);

        void OnEnable() { if (m_PlayOnAwake && !playing) Play(false); }

        /// <summary>
        /// Here aliveness comes from times alone. A non-looping system started at time 2, with
        /// duration 5 and lifetime 5, stays alive until 12. Unity instead asks whether the system
        /// still emits or still has live particles.
        /// </summary>
        public bool IsAlive(bool withChildren = true)
        {
            bool alive = playing && (emitting ? m_Loop || Time.time < startedAt + m_Duration + m_StartLifetime : Time.time < stoppedAt + m_StartLifetime);
            return alive || withChildren && Children(p => p.IsAlive(false));
        }

        public void Play(bool withChildren = true)
        {
            playing = emitting = true;
            startedAt = Time.time;
            if (withChildren) Children(p => { p.Play(false); return false; });
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            emitting = false;
            stoppedAt = Time.time;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) playing = false;
            if (withChildren) Children(p => { p.Stop(false, stopBehavior); return false; });
        }

        public void Clear(bool withChildren = true)
        {
            if (!emitting) playing = false;
            if (withChildren) Children(p => { p.Clear(false); return false; });
        }

        bool Children(Func<ParticleSystem, bool> visit)
        {
            bool any = false;
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) any |= visit(p);
            return any;
        }
    }
}
