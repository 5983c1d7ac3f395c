// Stand-in for UnityEngine's ParticleSystem: a real particle array, emitted, aged and moved on the player loop; nothing is drawn (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a particle list per system that is aged, moved and refilled each frame from the host's
    /// update loop; the module structs write straight into the system's fields, and play, pause and
    /// stop act on the system and, by default, its child systems.
    /// </summary>
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get { return constantMax; } set { constantMin = constantMax = value; mode = ParticleSystemCurveMode.Constant; } }
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            /// <summary>
            /// Curve and TwoCurves modes give constantMax in this stub, which keeps no curves,
            /// where Unity evaluates the curves; Unity's Evaluate also takes a time, which this one
            /// lacks.
            /// </summary>
            public float Evaluate() { return mode == ParticleSystemCurveMode.TwoConstants ? Random.Range(constantMin, constantMax) : constantMax; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get { return colorMax; } set { colorMin = colorMax = value; mode = ParticleSystemGradientMode.Color; } }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            /// <summary>
            /// Gradient, TwoGradients and RandomColor modes give colorMax in this stub, where Unity
            /// samples the gradients.
            /// </summary>
            public Color Evaluate() { return mode == ParticleSystemGradientMode.TwoColors ? Color.Lerp(colorMin, colorMax, Random.value) : colorMax; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        // The modules are views on their system: setting a member writes through.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return ps.m_StartLifetime; } set { ps.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.m_StartSpeed; } set { ps.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.m_StartSize; } set { ps.m_StartSize = value; } }
            public MinMaxGradient startColor { get { return ps.m_StartColor; } set { ps.m_StartColor = value; } }
            public float simulationSpeed { get { return ps.m_SimulationSpeed; } set { ps.m_SimulationSpeed = value; } }
            public int maxParticles { get { return ps.m_MaxParticles; } set { ps.m_MaxParticles = Math.Max(0, value); } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
            // For a constant rate the multiplier is the rate itself; for two constants it scales both.
            public float rateOverTimeMultiplier
            {
                get { return ps.m_RateOverTime.constantMax; }
                set
                {
                    var r = ps.m_RateOverTime;
                    if (r.mode == ParticleSystemCurveMode.TwoConstants && r.constantMax != 0f) { r.constantMin *= value / r.constantMax; r.constantMax = value; }
                    else r.constant = value;
                    ps.m_RateOverTime = r;
                }
            }
        }

        static readonly List<ParticleSystem> s_All = new List<ParticleSystem>();
        static ParticleSystem()
        {
            Host.BeforeUpdate += dt => { foreach (var ps in s_All.ToArray()) { if (ps == null) s_All.Remove(ps); else ps.Simulate(Time.deltaTime); } };
            Host.Resetting += () => s_All.Clear();
        }
        public ParticleSystem() { s_All.Add(this); }

        float m_Duration = 5f, m_SimulationSpeed = 1f, m_Time, m_EmitDebt;
        bool m_Loop = true, m_PlayOnAwake = true, m_EmissionEnabled = true, m_Woken;
        int m_MaxParticles = 1000;
        MinMaxCurve m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_RateOverTime = 10f;
        MinMaxGradient m_StartColor = Color.white;
        readonly List<Particle> m_Particles = new List<Particle>();
        bool m_Playing, m_Paused, m_Emitting;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool isPlaying { get { Wake(); return m_Playing && !m_Paused; } }
        public bool isPaused { get { Wake(); return m_Paused; } }
        public bool isEmitting { get { Wake(); return m_Emitting && !m_Paused; } }
        public int particleCount { get { return m_Particles.Count; } }

        // A play-on-awake system starts the first time it is looked at or stepped while its object is active.
        void Wake()
        {
            if (m_Woken || gameObject.m_IsPrefab || !gameObject.activeInHierarchy) return;
            m_Woken = true;
            if (m_PlayOnAwake) PlaySelf();
        }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

        void PlaySelf()
        {
            m_Woken = true;
            if (!m_Emitting) { m_Time = 0f; m_EmitDebt = 0f; }
            m_Playing = m_Emitting = true;
            m_Paused = false;
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (var ps in Family(withChildren)) ps.PlaySelf(); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var ps in Family(withChildren)) { ps.m_Woken = true; if (ps.m_Playing) ps.m_Paused = true; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.m_Woken = true;
                ps.m_Emitting = ps.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_Particles.Clear();
                ps.m_Playing = ps.m_Particles.Count > 0;
            }
        }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var ps in Family(withChildren)) ps.m_Particles.Clear(); }

        /// <summary>
        /// Every particle starts at the transform's position moving along its forward axis, since
        /// this stub has no shape module; Unity places and aims new particles by the shape module,
        /// a cone by default.
        /// </summary>
        public void Emit(int count)
        {
            Vector3 pos = transform.position, dir = transform.rotation * Vector3.forward;
            for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++)
            {
                float life = m_StartLifetime.Evaluate();
                m_Particles.Add(new Particle
                {
                    position = pos, velocity = dir * m_StartSpeed.Evaluate(), remainingLifetime = life, startLifetime = life,
                    startSize = m_StartSize.Evaluate(), startColor = m_StartColor.Evaluate()
                });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles) { SetParticles(particles, particles.Length); }
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length && i < m_MaxParticles; i++) m_Particles.Add(particles[i]);
        }

        // Ages and moves the live particles, then emits at the rate over time while emitting;
        // a system that does not loop stops emitting at the end of its duration. As in Unity, a
        // system that stopped emitting still counts as playing until its last particle dies.
        void Simulate(float dt)
        {
            if (gameObject.m_IsPrefab || !gameObject.activeInHierarchy) return;
            Wake();
            if (m_Paused || (!m_Playing && m_Particles.Count == 0)) return;
            dt *= m_SimulationSpeed;
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                var p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { m_Particles.RemoveAt(i); continue; }
                p.position += p.velocity * dt;
                m_Particles[i] = p;
            }
            if (!m_Emitting) { m_Playing = m_Particles.Count > 0; return; }
            m_Time += dt;
            if (!m_Loop && m_Time >= m_Duration)
            {
                m_Emitting = false;
                m_Playing = m_Particles.Count > 0;
                return;
            }
            if (m_Loop && m_Time >= m_Duration) m_Time -= m_Duration;
            if (!m_EmissionEnabled) return;
            m_EmitDebt += m_RateOverTime.Evaluate() * dt;
            int n = (int)m_EmitDebt;
            m_EmitDebt -= n;
            Emit(n);
        }
    }
}
