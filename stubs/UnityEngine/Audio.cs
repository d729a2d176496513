// Stand-in for Unity's AudioSource and AudioListener: nothing is heard; a source keeps its clip and settings and plays
// for the clip's length (placeholder clips are silent and last no time), or until stopped when it loops.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;
        bool paused;
        float startedAt;
        float pausedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get { return !playing ? 0f : paused ? pausedAt : Time.time - startedAt; } }
        public bool isPlaying
        {
            get { return playing && !paused && isActiveAndEnabled && (loop || (clip != null && time < clip.length)); }
        }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }

        public void Play() { playing = true; paused = false; startedAt = Time.time; }
        public void Stop() { playing = paused = false; }
        public void Pause() { if (playing && !paused) { pausedAt = time; paused = true; } }
        public void UnPause() { if (paused) { startedAt = Time.time - pausedAt; paused = false; } }
        public void PlayOneShot(AudioClip oneShot) { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
