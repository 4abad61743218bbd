// Stand-in for the Unity engine's rendering types: renderers, materials, shaders, sprites and textures keep
// the values the game sets on them; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            floats = new Dictionary<int, float>(source.floats);
            colors = new Dictionary<int, Color>(source.colors);
        }

        /// <summary>
        /// The shader is ignored, so the material starts with no values and a white colour; in
        /// Unity a material takes its properties from the shader.
        /// </summary>
        public Material(Shader shader) { }

        /// <summary>
        /// This is kept apart from the colour table, so SetColor with the ID of _Color leaves it
        /// unchanged; in Unity, color reads and writes that property.
        /// </summary>
        public Color color { get; set; } = Color.white;
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var value) ? value : 0f;
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
    }

    public struct CharacterInfo
    {
        public int advance;
    }

    public class Font : Object
    {
        // No glyphs are drawn: every character advances half the font size.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { advance = Math.Max(1, size / 2) };
            return true;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) => ids.TryGetValue(name, out var id) ? id : ids[name] = ids.Count + 1;
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        // The renderer's own copy of its material, made on first use as in Unity.
        public Material material
        {
            get
            {
                if (!instanced && m_Material != null) { m_Material = new Material(m_Material); instanced = true; }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;
        public string text { get => m_Text; set => m_Text = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }
}
