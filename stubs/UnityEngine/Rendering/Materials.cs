// Stand-in for UnityEngine's Shader, Material and MaterialPropertyBlock (engine, not rebuilt): shaders by name with stable property
// ids; materials and property blocks keep the values set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Shader
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly List<string> propertyNames = new List<string>();

        /// <summary>The shader of that name (one object per name; there are no shader files here).</summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name ?? "", out var shader))
            {
                // Every name gets a shader here, made on the first request and reused after that.
                // Unity's Shader.Find instead returns null for a name that no shader has.
                shader = shaders[name ?? ""] = new Shader { name = name };
            }
            return shader;
        }

        /// <summary>The same id for the same name for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            int id = propertyNames.IndexOf(name);
            if (id < 0)
            {
                propertyNames.Add(name);
                id = propertyNames.Count - 1;
            }
            return id;
        }
    }

    public partial class Material
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] List<int> m_Ids = new List<int>();
        [SerializeField] List<object> m_Values = new List<object>();

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader?.name ?? "";
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            CopyPropertiesFromMaterial(source);
        }

        Material()
        {
        }

        public Shader shader
        {
            get => m_Shader;
            set => m_Shader = value;
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => Get<Texture>("_MainTex", null);
            set => SetTexture("_MainTex", value);
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Ids = mat.m_Ids.ToList();
            m_Values = mat.m_Values.ToList();
        }

        T Get<T>(string name, T fallback)
        {
            int i = m_Ids.IndexOf(Shader.PropertyToID(name));
            return i >= 0 && m_Values[i] is T value ? value : fallback;
        }

        void Set(string name, object value)
        {
            int id = Shader.PropertyToID(name), i = m_Ids.IndexOf(id);
            if (i < 0)
            {
                m_Ids.Add(id);
                m_Values.Add(value);
            }
            else
            {
                m_Values[i] = value;
            }
        }

        public float GetFloat(string name) => Get(name, 0f);

        public void SetFloat(string name, float value) => Set(name, value);

        public int GetInt(string name) => (int)GetFloat(name);

        public void SetInt(string name, int value) => Set(name, (float)value);

        public Color GetColor(string name) => Get(name, (Vector4)Color.white);

        public void SetColor(string name, Color value) => Set(name, (Vector4)value);

        public Vector4 GetVector(string name) => Get(name, Vector4.zero);

        public void SetVector(string name, Vector4 value) => Set(name, value);

        public void SetVectorArray(string name, Vector4[] values) => Set(name, values.ToArray());

        public Vector4[] GetVectorArray(string name) => Get<Vector4[]>(name, null)?.ToArray();

        public void SetTexture(string name, Texture value) => Set(name, value);

        public Texture GetTexture(string name) => Get<Texture>(name, null);

        /// <summary>Sets the offset part of the texture's scale-and-offset property (name_ST).</summary>
        public void SetTextureOffset(string name, Vector2 value)
        {
            var st = Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
            Set(name + "_ST", new Vector4(st.x, st.y, value.x, value.y));
        }
    }

    /// <summary>Values that a renderer draws with on top of its material's.</summary>
    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            foreach (var pair in other.values)
            {
                values[pair.Key] = pair.Value;
            }
        }

        public void SetFloat(string name, float value) => values[name] = value;

        public void SetColor(string name, Color value) => values[name] = value;

        public void SetVector(string name, Vector4 value) => values[name] = value;

        public void SetTexture(string name, Texture value) => values[name] = value;

        public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0f;

        public Vector4 GetVector(string name) => values.TryGetValue(name, out var v) && v is Vector4 f ? f : Vector4.zero;

        public Texture GetTexture(string name) => values.TryGetValue(name, out var v) ? v as Texture : null;
    }
}
