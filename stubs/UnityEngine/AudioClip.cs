// Stand-in for the Unity engine: AudioClip (a placeholder: no samples).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public int channels { get { return 2; } }
        public int frequency { get { return 44100; } }
    }
}
