// Stands in for UnityEngine's rendering: Renderer, MeshRenderer, Material, Texture, Texture2D, Sprite,
// Light and Gizmos. They keep the values set on them; the stand-in engine draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material()
        {
        }

        // The main color, "_Color".
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            return colors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;

        // The renderer's own materials; changing one changes only this renderer.
        public Material[] materials
        {
            get { return m_Materials; }
            set { m_Materials = value ?? new Material[0]; }
        }

        // The first material; a renderer with none gets a blank one.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[] { new Material() };
                }
                return m_Materials[0];
            }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width;

        [SerializeField] protected int m_Height;

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }
    }

    public class Texture2D : Texture
    {
        // Null for a texture whose pixels cannot be read (a placeholder).
        private Color[] pixels;

        public Texture2D()
        {
        }

        // Coordinates outside the texture are clamped to its edge.
        public Color GetPixel(int x, int y)
        {
            if (pixels == null)
                throw new UnityException("Texture '" + name + "' is not readable.");
            if (pixels.Length == 0)
                return new Color(0f, 0f, 0f, 0f);
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return pixels[y * m_Width + x];
        }
    }

    public class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;

        [SerializeField] private Rect m_TextureRect;

        [SerializeField] private Vector4 m_Border;

        // A sprite always has a texture; a blank sprite's is an empty one that cannot be read.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D();
                }
                return m_Texture;
            }
        }

        // The sprite's area in its texture, in pixels.
        public Rect textureRect
        {
            get { return m_TextureRect; }
        }

        // Left, bottom, right and top border sizes in pixels.
        public Vector4 border
        {
            get { return m_Border; }
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    // Gizmos are drawn in the editor's scene view only; the stand-in has none, so only the color is kept.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
