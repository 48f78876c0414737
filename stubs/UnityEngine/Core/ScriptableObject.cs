// Stand-in for UnityEngine.ScriptableObject and TextAsset: plain data assets.
using System;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        public static ScriptableObject CreateInstance(string className)
        {
            Type t = AssetJson.FindType(className, typeof(ScriptableObject));
            return t != null ? CreateInstance(t) : null;
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = Construct(type);
            so.RunCreated();
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal static ScriptableObject Construct(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedDefaults.Fill(so);
            return so;
        }

        // Awake then OnEnable, as Unity calls them on a new or loaded ScriptableObject.
        internal void RunCreated()
        {
            SceneRegistry.RegisterLoose(this);
            ScriptInfo info = ScriptInfo.Get(GetType());
            SceneRegistry.Call(this, info.Awake);
            SceneRegistry.Call(this, info.OnEnable);
        }
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(string name, byte[] bytes)
        {
            m_Name = name;
            m_Bytes = bytes ?? new byte[0];
        }

        public byte[] bytes { get { return m_Bytes; } }

        public string text { get { return DecodeText(m_Bytes); } }

        public override string ToString() { return text; }

        // UTF-8 with any byte order mark removed.
        internal static string DecodeText(byte[] data)
        {
            if (data == null)
                return string.Empty;
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }
    }
}
