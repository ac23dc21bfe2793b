// Stand-in only (not Unity API): the host makes blank audio clips here (there are no sound files).
namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static AudioClip MakeClip(string name, float length)
        {
            return new AudioClip { name = name, length = length };
        }
    }
}
