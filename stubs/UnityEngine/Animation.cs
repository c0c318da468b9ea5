// Stand-in for UnityEngine.Animation, AnimationState and AnimationClip: clips by name with their length and
// playing time. Clips here carry no curves (none can be made or imported), so sampling moves nothing.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public void SampleAnimation(GameObject go, float time) { }
    }

    public partial class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name => clip != null ? clip.name : "";
        public float time { get; set; }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public void AddClip(AnimationClip clip, string newName) { clip.name = newName; states.Add(new AnimationState { clip = clip }); }
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
        public bool Play(string animation) => this[animation] != null;
        public void Sample() { foreach (var s in states) s.clip.SampleAnimation(gameObject, s.time); }
        public IEnumerator GetEnumerator() => states.GetEnumerator();
    }

    public partial class RuntimeAnimatorController
    {
        /// <summary>The clips the controller's states play.</summary>
        public virtual AnimationClip[] animationClips => new AnimationClip[0];
    }
}
