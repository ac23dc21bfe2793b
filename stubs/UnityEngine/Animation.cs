// Stand-in for Unity 3's legacy Animation (not the real engine): one AnimationState per clip that
// keeps what the scripts set; Play/CrossFade enable a state, Stop disables and rewinds; nothing moves.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class TrackedReference
    {
        internal TrackedReference() { }
    }

    public sealed class AnimationClip : Object
    {
        internal AnimationClip() { }

        public float length { get; internal set; }
    }

    public sealed class AnimationState : TrackedReference
    {
        internal AnimationClip clip;

        internal AnimationState(AnimationClip clip) { this.clip = clip; }

        public int layer { get; set; }
        public float speed { get; set; } = 1;
        public float normalizedTime { get; set; }
        public float length { get { return clip.length; } }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }

        internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        internal List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; internal set; }

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.clip.name == name); } }

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }

        public bool Play() { return clip != null && Play(clip.name); }

        // Plays the named state and stops the others on its layer.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState other in states)
                if (other != state && other.layer == state.layer) other.enabled = false;
            state.enabled = true;
            return true;
        }

        /// <summary>
        /// The fade length is ignored and the state switches at once through Play; Unity blends it
        /// in over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        /// <summary>
        /// This body is empty; Unity applies the current states to the animated object here.
        /// </summary>
        public void Sample() { }

        public void Stop()
        {
            foreach (AnimationState state in states)
            {
                state.enabled = false;
                state.normalizedTime = 0;
            }
        }

        internal override void AfterCopy() { states = states.Select(s => s.Copy()).ToList(); }
    }
}
