// Stand-in for the Unity engine's rendering side: renderers, sprites, textures, camera, particles and animator keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        bool m_Instanced;
        internal bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        /// <summary>Reading gives this renderer its own copy of the material; setting shares the one given.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null)
                {
                    m_Material = m_Material.Copy();
                    m_Instanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_Instanced = false;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public enum LineTextureMode { Stretch, Tile }

    public sealed class LineRenderer : Renderer
    {
        internal Vector3[] m_Positions = { Vector3.zero, Vector3.forward };

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }

        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public LineTextureMode textureMode { get; set; }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i];
        }
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class Material : Object
    {
        internal Dictionary<string, object> m_Values = new Dictionary<string, object>();

        internal Material() { }
        public Material(Material source) { name = source.name; m_Values = new Dictionary<string, object>(source.m_Values); }

        internal Material Copy() => new Material(this);

        public Texture mainTexture { get => m_Values.TryGetValue("_MainTex", out object t) ? (Texture)t : null; set => m_Values["_MainTex"] = value; }
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetTextureScale(string name, Vector2 value) => m_Values[name + "_ST"] = value;
    }

    public sealed class Sprite : Object
    {
        internal Rect m_Rect;
        internal const float PixelsPerUnit = 100;

        public Texture2D texture { get; private set; }

        /// <summary>Full-texture sprites with a centred pivot and 100 pixels per unit, as the game makes them.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, m_Rect = rect, name = texture?.name ?? "" };

        internal Vector2 Size => new Vector2(m_Rect.width, m_Rect.height);
    }

    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width => m_Width;
        public int height => m_Height;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        internal Color32[] m_Pixels;
        // The art path for a placeholder picture.
        internal string m_Path;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// format and mipChain are ignored here; Unity uses them to choose the pixel layout and
        /// whether mipmaps are made.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
        }

        /// <summary>A blank white picture standing in for missing art, named after its path.</summary>
        internal static Texture2D Placeholder(string path)
        {
            var t = new Texture2D(100, 100) { m_Path = path, name = Path.GetFileNameWithoutExtension(path) };
            Array.Fill(t.m_Pixels, new Color32(255, 255, 255, 255));
            return t;
        }

        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, where it uploads the changed pixels to
        /// the GPU; here the pixels live only in m_Pixels.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// Coordinates off the texture give Color.clear here, unlike Unity, which clamps or repeats
        /// them according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) => x < 0 || y < 0 || x >= m_Width || y >= m_Height ? Color.clear : (Color)m_Pixels[y * m_Width + x];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color;
        }

        /// <summary>Decodes a PNG and takes its size.</summary>
        public bool LoadImage(byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(data);
            }
            catch (Exception)
            {
                return false;
            }
            m_Width = png.Width;
            m_Height = png.Height;
            m_Pixels = new Color32[m_Width * m_Height];
            // PNG rows run top down; Unity's run bottom up.
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    Pixel p = png.GetPixel(x, m_Height - 1 - y);
                    m_Pixels[y * m_Width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(m_Width, m_Height, true);
            for (int y = 0; y < m_Height; y++)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, m_Height - 1 - y);
                }
            }
            using (var stream = new MemoryStream())
            {
                builder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>Copies a block of RenderTexture.active into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    bool inside = rt != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height;
                    m_Pixels[dy * m_Width + dx] = inside ? rt.m_Pixels[sy * rt.width + sx] : new Color32(0, 0, 0, 0);
                }
            }
        }
    }

    /// <summary>Holds cleared pixels only: cameras draw nothing here.</summary>
    public sealed class RenderTexture : Texture
    {
        internal Color32[] m_Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
        }

        public static RenderTexture active { get; set; }
        internal static RenderTexture s_Target;

        /// <summary>
        /// Release does nothing in this stub, unlike Unity, which frees the texture's GPU memory.
        /// </summary>
        public void Release() { }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.s_Target = rt;
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.s_Target != null) Array.Fill(RenderTexture.s_Target.m_Pixels, (Color32)backgroundColor);
        }
    }

    /// <summary>An orthographic camera; the main one is the enabled camera tagged MainCamera.</summary>
    public sealed class Camera : Behaviour
    {
        // Half the screen height in world units: 1136 pixels at 100 pixels per unit.
        internal float m_OrthographicSize = 5.68f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllLive())
                {
                    if (go.m_Tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.m_Enabled) return cam;
                }
                return null;
            }
        }

        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Render draws nothing in this stub, unlike Unity, which renders the camera's view into
        /// targetTexture or the screen.
        /// </summary>
        public void Render() { }

        float UnitsPerPixel => 2 * m_OrthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
        }
    }

    public sealed class ParticleSystem : Component
    {
        internal bool m_Playing;
        internal int m_PlayCount;

        public void Play()
        {
            m_Playing = true;
            m_PlayCount++;
        }

        public void Stop() => m_Playing = false;
    }

    /// <summary>Keeps the state it was told to play and its speed; there are no clips, so no animation events.</summary>
    public sealed class Animator : Behaviour
    {
        internal string m_State;

        public float speed { get; set; } = 1;

        public void Play(string stateName) => m_State = stateName;
    }
}
