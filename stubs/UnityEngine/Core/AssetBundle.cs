// Stand-in for UnityEngine.AssetBundle: a zip of the stand-in's asset files (see AssetJson.cs), main asset first.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly List<KeyValuePair<string, byte[]>> m_Entries = new List<KeyValuePair<string, byte[]>>();
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
        bool m_Unloaded;

        AssetBundle() { }

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            if (binary == null)
                return null;
            try
            {
                AssetBundle bundle = new AssetBundle();
                // Any readable zip is accepted as a bundle, and each entry that is not a folder is
                // kept as raw bytes in archive order; Unity accepts only its own built bundle
                // format and gives null for anything else.
                using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/", StringComparison.Ordinal))
                            continue;
                        using (Stream s = e.Open())
                        using (MemoryStream ms = new MemoryStream())
                        {
                            s.CopyTo(ms);
                            bundle.m_Entries.Add(new KeyValuePair<string, byte[]>(e.FullName, ms.ToArray()));
                        }
                    }
                }
                SceneRegistry.RegisterLoose(bundle);
                return bundle;
            }
            catch (InvalidDataException)
            {
                Debug.LogError("The asset bundle can't be loaded because it was not built with the right version or build target.");
                return null;
            }
        }

        public Object mainAsset
        {
            get { return m_Entries.Count > 0 ? LoadEntry(0, null) : null; }
        }

        public bool Contains(string name) { return IndexOf(name, null) >= 0; }

        public Object Load(string name) { return Load(name, typeof(Object)); }

        public Object Load(string name, Type type)
        {
            int i = IndexOf(name, type);
            return i >= 0 ? LoadEntry(i, type) : null;
        }

        // Unload(true) also destroys the assets loaded from the bundle.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Loaded.Values)
                    DestroyImmediate(o);
            }
            m_Loaded.Clear();
            m_Unloaded = true;
            DestroyImmediate(this);
        }

        int IndexOf(string name, Type type)
        {
            if (name == null || m_Unloaded)
                return -1;
            string n = name.Replace('\\', '/');
            for (int i = 0; i < m_Entries.Count; i++)
            {
                string entry = m_Entries[i].Key;
                if (type != null && !AssetJson.Fits(AssetJson.KindOf(entry), type))
                    continue;
                if (string.Equals(AssetJson.AssetName(entry), n, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(entry, n, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        Object LoadEntry(int i, Type type)
        {
            if (m_Unloaded)
                return null;
            string entry = m_Entries[i].Key;
            Type readAs = AssetJson.KindOf(entry) == AssetJson.Kind.Raw && type != null && !type.IsAssignableFrom(typeof(TextAsset)) ? type : null;
            string key = entry + "|" + (readAs != null ? readAs.FullName : "");
            Object asset;
            if (m_Loaded.TryGetValue(key, out asset) && asset != null)
                return Fit(asset, type);
            asset = AssetJson.Read(entry, m_Entries[i].Value, readAs, (p, t) => Load(p, t));
            if (asset != null)
                m_Loaded[key] = asset;
            return Fit(asset, type);
        }

        static Object Fit(Object asset, Type type)
        {
            if (asset == null || type == null)
                return asset;
            if (typeof(Component).IsAssignableFrom(type) && asset is GameObject)
                return ((GameObject)asset).GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
