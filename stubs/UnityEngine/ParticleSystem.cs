// Stand-in for UnityEngine.ParticleSystem: its main, trail and collision settings, and a plain simulation:
// Simulate emits up to maxParticles particles of the start size at the system's origin (there is no emission
// shape or velocity here), which GetParticles then hands back.
using System;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

    public partial class ParticleSystem : Component
    {
        Particle[] alive = new Particle[0];
        internal ParticleSystemSimulationSpace simulationSpace_ = ParticleSystemSimulationSpace.Local;
        internal float duration_ = 5f, startSize_ = 1f;
        internal int maxParticles_ = 1000;
        internal bool trails_, collision_;

        public int particleCount => alive.Length;
        public MainModule main => new MainModule(this);
        public TrailModule trails => new TrailModule(this);
        public CollisionModule collision => new CollisionModule(this);

        public int GetParticles(Particle[] particles)
        {
            var n = Math.Min(particles.Length, alive.Length);
            Array.Copy(alive, particles, n);
            return n;
        }

        /// <summary>
        /// restart and fixedTimeStep are ignored and each call replaces the particles, whereas
        /// Unity, given restart false, carries on from the current state.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            var systems = withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
            foreach (var ps in systems)
            {
                var origin = ps.simulationSpace_ == ParticleSystemSimulationSpace.Local ? Vector3.zero : ps.transform.position;
                var count = t > 0 ? ps.maxParticles_ : 0;
                ps.alive = new Particle[count];
                for (var i = 0; i < count; i++) ps.alive[i] = new Particle { position = origin, startSize = ps.startSize_ };
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startSize { get; set; }
            /// <summary>
            /// Gives the start size unchanged, whereas Unity also applies size over lifetime and
            /// the other size modules.
            /// </summary>
            public float GetCurrentSize(ParticleSystem system) => startSize;
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.simulationSpace_; set => ps.simulationSpace_ = value; }
            public float duration { get => ps.duration_; set => ps.duration_ = value; }
            public int maxParticles { get => ps.maxParticles_; set => ps.maxParticles_ = value; }
        }

        public struct TrailModule
        {
            readonly ParticleSystem ps;
            internal TrailModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.trails_; set => ps.trails_ = value; }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem ps;
            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.collision_; set => ps.collision_ = value; }
        }
    }
}
