// Stand-in for Unity 3's renderers, materials, shaders, textures and lights (not the real engine):
// plain objects that keep what is set; renderer.material copies the shared material on first use,
// Material keeps colours and floats by property name; nothing is drawn.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        private bool[] instanced = new bool[0];

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set
            {
                shared = (Material[])value.Clone();
                instanced = new bool[shared.Length];
            }
        }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { SetFirst(value, false); }
        }

        // Reading gives this renderer its own copy of the first material (made once).
        public Material material
        {
            get { return shared.Length > 0 ? Instance(0) : null; }
            set { SetFirst(value, true); }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[shared.Length];
                for (int i = 0; i < shared.Length; i++) result[i] = Instance(i);
                return result;
            }
        }

        Material Instance(int i)
        {
            if (!instanced[i] && shared[i] != null)
            {
                Material copy = (Material)shared[i].CopyObject();
                copy.name = shared[i].name + " (Instance)";
                shared[i] = copy;
                instanced[i] = true;
            }
            return shared[i];
        }

        void SetFirst(Material m, bool instance)
        {
            if (shared.Length == 0)
            {
                shared = new Material[1];
                instanced = new bool[1];
            }
            shared[0] = m;
            instanced[0] = instance;
        }

        // A clone shares the original's materials until it reads its own.
        internal override void AfterCopy()
        {
            shared = (Material[])shared.Clone();
            instanced = new bool[shared.Length];
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        /// <summary>
        /// Holds two positions and there is no SetVertexCount, so SetPosition past index 1 throws,
        /// unlike Unity's LineRenderer, whose vertex count can be changed.
        /// </summary>
        internal Vector3[] positions = new Vector3[2];
        internal Color startColor = Color.white, endColor = Color.white;
        internal float startWidth = 1, endWidth = 1;

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        internal override void AfterCopy()
        {
            base.AfterCopy();
            positions = (Vector3[])positions.Clone();
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        public bool autodestruct { get; set; }
        public float time { get; set; } = 5;
    }

    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get; set; }

        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : default(Color); }
        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float f) ? f : 0; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        /// <summary>
        /// Answers from what has been set (plus the default _Color), not from the shader, unlike
        /// Unity, where the shader's property list decides.
        /// </summary>
        public bool HasProperty(string propertyName) { return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            colors = new Dictionary<string, Color>(mat.colors);
            floats = new Dictionary<string, float>(mat.floats);
        }

        // Interpolates the colours and floats that both materials have.
        public void Lerp(Material start, Material end, float t)
        {
            foreach (string key in start.colors.Keys.Intersect(end.colors.Keys).ToArray())
                colors[key] = Color.Lerp(start.colors[key], end.colors[key], t);
            foreach (string key in start.floats.Keys.Intersect(end.floats.Keys).ToArray())
                floats[key] = Mathf.Lerp(start.floats[key], end.floats[key], t);
        }

        internal override Object CopyObject()
        {
            Material copy = (Material)base.CopyObject();
            copy.colors = new Dictionary<string, Color>(colors);
            copy.floats = new Dictionary<string, float>(floats);
            return copy;
        }
    }

    public sealed class Shader : Object
    {
        private Shader() { }

        /// <summary>
        /// Gives a new shader with the given name even for an unknown name, where Unity returns
        /// null; two calls with one name give different objects.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { }

    public enum TextureFormat { ARGB32 = 5 }

    public sealed class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            // The format and mipmap arguments are ignored; only one colour per pixel is kept.
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        /// <summary>
        /// Does nothing in this stub; in Unity it uploads the pixel changes to the graphics card.
        /// </summary>
        public void Apply() { }

        // An 8-bit RGBA PNG of the pixels (row 0 of the texture is the bottom row of the image).
        internal byte[] EncodeToPNG()
        {
            byte[] raw = new byte[(width * 4 + 1) * height];
            int i = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[i++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw[i++] = ToByte(c.r);
                    raw[i++] = ToByte(c.g);
                    raw[i++] = ToByte(c.b);
                    raw[i++] = ToByte(c.a);
                }
            }
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0), width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte ToByte(float v) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255); }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk.AsSpan(0), data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(data.Length + 8), ~crc);
            s.Write(chunk, 0, chunk.Length);
        }
    }

    public sealed class Mesh : Object { }

    public sealed class Light : Behaviour
    {
        public float range { get; set; } = 10;
        public float intensity { get; set; } = 1;
        public Color color { get; set; } = Color.white;
    }
}
