// Stand-in only (not Unity API): the host gives an Animation its clips here (there are no
// animation files); the first clip added becomes the default clip.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static AnimationState AddClip(Animation animation, string name, float length)
        {
            AnimationState state = new AnimationState(new AnimationClip { name = name, length = length });
            animation.states.Add(state);
            if (animation.clip == null) animation.clip = state.clip;
            return state;
        }
    }
}
