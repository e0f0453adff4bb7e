// Stand-in for the Unity engine: AudioSource. Keeps its clip, settings and play state; plays no sound.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool playing;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public int priority = 128;
        public float time;

        // A placeholder clip has no length: it counts as playing until stopped when looped.
        public bool isPlaying { get { return playing && clip != null && (loop || clip.length > 0f); } }

        public void Play() { playing = true; time = 0f; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { playing = false; time = 0f; }
        public void Pause() { playing = false; }
        public void UnPause() { playing = true; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
