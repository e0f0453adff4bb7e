// Stand-in for the Unity engine: ParticleSystem. Keeps its play state and settings; emits nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool playing;
        bool paused;
        bool emitting = true;
        Vector3 shapeBox = Vector3.one;

        public float startLifetime = 5f;
        public float startSpeed = 5f;
        public float startSize = 1f;
        public Color startColor = Color.white;
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;

        public bool isPlaying { get { return playing && !paused; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing && !paused; } }
        public bool isEmitting { get { return isPlaying && emitting; } }
        /// <summary>
        /// Always 0 here because nothing is emitted, whereas Unity reports the number of live
        /// particles.
        /// </summary>
        public int particleCount { get { return 0; } }

        // Like Unity's modules: a handle whose settings write through to the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system != null && system.emitting; }
                set { if (system != null) system.emitting = value; }
            }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public Vector3 box
            {
                get { return system == null ? Vector3.zero : system.shapeBox; }
                set { if (system != null) system.shapeBox = value; }
            }
        }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            playing = true;
            paused = false;
            if (withChildren) forChildren(p => p.Play(false));
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            playing = false;
            paused = false;
            if (withChildren) forChildren(p => p.Stop(false));
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            if (playing) paused = true;
            if (withChildren) forChildren(p => p.Pause(false));
        }

        /// <summary>
        /// Both overloads are empty here since no particles exist, whereas Unity's Clear removes
        /// the system's live particles.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }

        void forChildren(System.Action<ParticleSystem> act)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                if (p != this) act(p);
        }
    }
}
