// Stand-in for Unity: asset types TextAsset, Sprite, Material, Shader and Font.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>A text or binary data file.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
        }

        public byte[] bytes => (byte[])_bytes.Clone();
        public long dataSize => _bytes.Length;

        /// <summary>The contents as UTF-8, without a byte order mark.</summary>
        public string text
        {
            get
            {
                bool bom = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(_bytes, 3, _bytes.Length - 3) : Encoding.UTF8.GetString(_bytes);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>A rectangle of a texture drawn as a 2D image.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        /// <summary>Pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        /// <summary>A blank sprite over a blank 1x1 texture.</summary>
        internal Sprite() : this(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100f, Vector4.zero)
        {
        }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, Vector4 border)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            this.pixelsPerUnit = pixelsPerUnit;
            this.border = border;
        }

        /// <summary>Local bounds in world units, centred by the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>pivot is normalised (0..1) over the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit, Vector4.zero) { name = texture != null ? texture.name : "" };
        }
    }

    public class Shader : Object
    {
        internal Shader()
        {
        }

        /// <summary>No shader files ship; every name answers with a shader of that name.</summary>
        public static Shader Find(string name)
        {
            // Any name gives a new shader of that name in this stub, unlike Unity, where
            // Shader.Find returns null for a shader it cannot find.
            return new Shader { name = name };
        }
    }

    /// <summary>A shader plus its property values.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Shader shader { get; set; }

        internal Material() : this(Shader.Find("Sprites/Default"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            _props["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _props = new Dictionary<string, object>(source._props);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetFloat(string name, float value)
        {
            _props[name] = value;
        }

        public float GetFloat(string name)
        {
            return _props.TryGetValue(name, out object v) && v is float f ? f : 0f;
        }

        public void SetColor(string name, Color value)
        {
            _props[name] = value;
        }

        public Color GetColor(string name)
        {
            return _props.TryGetValue(name, out object v) && v is Color c ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string name, Texture value)
        {
            _props[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return _props.TryGetValue(name, out object v) ? v as Texture : null;
        }
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
