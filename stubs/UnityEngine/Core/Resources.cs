// Stand-in for UnityEngine.Resources: loads Assets/Resources/<path>.* in the stand-in's asset format (see AssetJson.cs).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        // Loaded assets by file and kind, so repeated loads give the same object as in Unity.
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
                return null;
            Type wanted = systemTypeInstance ?? typeof(Object);
            string file = FindFile(path, wanted);
            if (file == null)
                return null;
            AssetJson.Kind kind = AssetJson.KindOf(file);
            // A raw file asked for as TextAsset/Object is a TextAsset; asked for as another type it is a placeholder.
            Type readAs = kind == AssetJson.Kind.Raw && !wanted.IsAssignableFrom(typeof(TextAsset)) ? wanted : null;
            string key = file + "|" + (readAs != null ? readAs.FullName : "");
            Object asset;
            if (!s_Cache.TryGetValue(key, out asset) || asset == null)
            {
                try
                {
                    asset = AssetJson.Read(Path.GetFileName(file), File.ReadAllBytes(file), readAs, (p, t) => Load(p, t));
                }
                catch (Exception e)
                {
                    Debug.LogError("Resources.Load(\"" + path + "\"): " + e.Message);
                    return null;
                }
                if (asset == null)
                    return null;
                s_Cache[key] = asset;
            }
            if (typeof(Component).IsAssignableFrom(wanted) && asset is GameObject)
                return ((GameObject)asset).GetComponent(wanted);
            return wanted.IsInstanceOfType(asset) ? asset : null;
        }

        static string FindFile(string path, Type wanted)
        {
            string full = Path.Combine(Application.dataPath, "Resources", path.Replace('\\', '/').TrimStart('/'));
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(dir))
                return null;
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (AssetJson.Kind kind in new[] { AssetJson.Kind.Prefab, AssetJson.Kind.ScriptableObject, AssetJson.Kind.Raw })
                {
                    foreach (string f in files)
                    {
                        string name = Path.GetFileName(f);
                        if (name.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                            continue;
                        if (AssetJson.KindOf(name) == kind && AssetJson.Fits(kind, wanted) && string.Equals(AssetJson.AssetName(name), stem, cmp))
                            return f;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This only forgets cache entries whose asset has already been destroyed and unloads
        /// nothing itself, whereas Unity unloads every loaded asset that nothing references any
        /// more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            List<string> dead = new List<string>();
            foreach (KeyValuePair<string, Object> kv in s_Cache)
            {
                if (kv.Value == null)
                    dead.Add(kv.Key);
            }
            foreach (string k in dead)
                s_Cache.Remove(k);
            return AsyncOperation.Done();
        }

        internal static void ClearCache() { s_Cache.Clear(); }
    }
}
