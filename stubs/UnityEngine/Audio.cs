// Stand-in for UnityEngine.AudioSource and AudioClip: the source's settings and its clip; nothing plays.
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        public float length { get; set; }
        public bool preloadAudioData { get; set; } = true;
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        /// <summary>A script-driven sound source in place of a clip (none here).</summary>
        public Object generator { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
    }
}
