// Stand-in for Unity 3's GUIText, GUITexture and TextMesh (not the real engine): plain components
// that keep what is set; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
        // Whether the element covers this screen point (for the mouse messages).
        internal virtual bool Contains(Vector3 screenPoint) { return false; }
    }

    public sealed class GUIText : GUIElement
    {
        private Material textMaterial;

        public string text { get; set; } = "";

        // No fonts here: a rough box from its position (upper left), 8 pixels a character, 16 a line.
        internal override bool Contains(Vector3 screenPoint)
        {
            string[] lines = text.Split('\n');
            float width = 8 * lines.Max(l => l.Length), height = 16 * lines.Length;
            Vector3 p = transform.position;
            return new Rect(p.x * Screen.width, p.y * Screen.height - height, width, height).Contains(screenPoint);
        }

        // Unity falls back to the font's material; here each text makes its own on first use.
        public Material material
        {
            get
            {
                if (textMaterial == null) textMaterial = new Material(Shader.Find("GUI/Text Shader"));
                return textMaterial;
            }
            set { textMaterial = value; }
        }
    }

    public sealed class GUITexture : GUIElement
    {
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        // Its screen rectangle: centred on the position, as wide as the scale (1 = the screen) plus the inset.
        internal override bool Contains(Vector3 screenPoint)
        {
            Vector3 p = transform.position, s = transform.localScale;
            Rect inset = pixelInset;
            float w = s.x * Screen.width, h = s.y * Screen.height;
            return new Rect(p.x * Screen.width - 0.5f * w + inset.x, p.y * Screen.height - 0.5f * h + inset.y,
                w + inset.width, h + inset.height).Contains(screenPoint);
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
