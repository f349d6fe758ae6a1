// Stand-in for Unity's engine: art assets are blank placeholders named after their path; TextAsset holds a file.
using System;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        readonly byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            content = text;
            data = System.Text.Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
            content = System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        }

        public string text { get { return content; } }

        public byte[] bytes { get { return data; } }
    }

    public class Texture : Object
    {
        /// <summary>
        /// Every texture is 1 x 1 here, even one made with another size, whereas Unity reports the
        /// texture's real pixel size.
        /// </summary>
        public virtual int width { get { return 1; } }
        public virtual int height { get { return 1; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get { return new Rect(0, 0, 1, 1); } }
    }

    public class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    public class Mesh : Object { }

    public class Font : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Never gives null here, whereas Unity's Find returns null for a shader name it does not
        /// know.
        /// </summary>
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;

        public Material() { }

        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; shader = source.shader; name = source.name; }

        public Material(Shader shader) { this.shader = shader; }

        /// <summary>
        /// Property names are ignored here: one color serves every color property and SetFloat does
        /// nothing, unlike Unity, which keeps a value for each property.
        /// </summary>
        public void SetColor(string property, Color value) { color = value; }

        public Color GetColor(string property) { return color; }

        public void SetFloat(string property, float value) { }

        public void SetTexture(string property, Texture value) { mainTexture = value; }

        public void EnableKeyword(string keyword) { }

        public void DisableKeyword(string keyword) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }

        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
