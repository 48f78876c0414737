// Stand-in for UnityEngine.Material and Shader: a material keeps its shader and property values in a dictionary; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // No shaders are compiled here, so every name answers with one placeholder shader of that name.
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    public partial class Material : Object
    {
        private Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            if (source != null)
            {
                shader = source.shader;
                m_Properties = new Dictionary<string, object>(source.m_Properties);
                name = source.name;
            }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>
        /// True only once a value has been set on this material; Unity answers from the properties
        /// the shader declares, whether set or not.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return propertyName != null && m_Properties.ContainsKey(propertyName);
        }

        private T Get<T>(string propertyName)
        {
            object value;
            if (propertyName != null && m_Properties.TryGetValue(propertyName, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        public void SetFloat(string propertyName, float value)
        {
            m_Properties[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            return Get<float>(propertyName);
        }

        public void SetColor(string propertyName, Color value)
        {
            m_Properties[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            object value;
            if (propertyName != null && m_Properties.TryGetValue(propertyName, out value) && value is Color)
            {
                return (Color)value;
            }
            return new Color(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string propertyName, Texture value)
        {
            m_Properties[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            return Get<Texture>(propertyName);
        }
    }
}
