// Stand-in for Unity 3's legacy particles (not the real engine): plain components that keep what is
// set; no particles are simulated, particleCount only counts what Emit was asked for.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public float minEmission { get; set; } = 50;
        public float maxEmission { get; set; } = 50;
        public int particleCount { get; private set; }

        public void Emit(int count) { particleCount += count; }
    }

    public sealed class ParticleAnimator : Component
    {
        private Color[] colors = { Color.white, Color.white, Color.white, Color.white, Color.white };

        public bool autodestruct { get; set; }

        // As in Unity, the array is copied both ways: changes count once assigned back.
        public Color[] colorAnimation
        {
            get { return (Color[])colors.Clone(); }
            set { colors = (Color[])value.Clone(); }
        }
    }

    public sealed class ParticleRenderer : Renderer { }
}
