// Stand-in for Unity's ParticleSystem: draws nothing; keeps whether it plays or is paused, and its time.
using System.Linq;

namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        bool playing = true;
        bool paused;
        float timeValue;
        float playingSince = Time.time;

        public bool isPlaying { get { return playing && !paused; } }
        public float time
        {
            get { return isPlaying ? timeValue + (Time.time - playingSince) : timeValue; }
            set { timeValue = value; playingSince = Time.time; }
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.isPlaying) ps.playingSince = Time.time;
                ps.playing = true;
                ps.paused = false;
            }
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.timeValue = ps.time;
                ps.paused = true;
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.timeValue = 0f;
                ps.playing = ps.paused = false;
            }
        }
        /// <summary>
        /// Spawns nothing in this stub; Unity's Emit emits count particles immediately.
        /// </summary>
        public void Emit(int count) { }

        // Runs the system on by t seconds (from the start when restart) and leaves it paused, as Unity does.
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.timeValue = (restart ? 0f : ps.time) + t;
                ps.playing = true;
                ps.paused = true;
            }
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
