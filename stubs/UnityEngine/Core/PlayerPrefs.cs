// Stand-in for UnityEngine.PlayerPrefs: an in-memory store, read from and saved to PlayerPrefs.json under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        /// <summary>
        /// The lock lets any thread read and write the store, whereas Unity allows PlayerPrefs
        /// calls only from the main thread and throws on others.
        /// </summary>
        static readonly object s_Lock = new object();
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static bool s_Loaded;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        // Forget the memory and read the file again on next use (the persistent folder changed).
        internal static void Unload()
        {
            lock (s_Lock)
            {
                s_Values.Clear();
                s_Loaded = false;
            }
        }

        // StandInDriver.Reset: empty memory, without reading the file again.
        internal static void ResetInMemory()
        {
            lock (s_Lock)
            {
                s_Values.Clear();
                s_Loaded = true;
            }
        }

        static void EnsureLoaded()
        {
            if (s_Loaded)
                return;
            s_Loaded = true;
            string path = FilePath;
            if (!File.Exists(path))
                return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        string kind = p.Value.GetProperty("type").GetString();
                        JsonElement v = p.Value.GetProperty("value");
                        if (kind == "int")
                            s_Values[p.Name] = v.GetInt32();
                        else if (kind == "float")
                            s_Values[p.Name] = v.GetSingle();
                        else
                            s_Values[p.Name] = v.GetString();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }

        static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                EnsureLoaded();
                s_Values[key] = value;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock)
            {
                EnsureLoaded();
                object v;
                if (s_Values.TryGetValue(key, out v) && v is T)
                    return (T)v;
                return defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static int GetInt(string key) { return Get(key, 0); }

        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }

        public static void SetFloat(string key, float value) { Set(key, value); }

        public static float GetFloat(string key) { return Get(key, 0f); }

        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }

        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        public static string GetString(string key) { return Get(key, string.Empty); }

        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                EnsureLoaded();
                return s_Values.ContainsKey(key);
            }
        }

        /// <summary>
        /// Within this class the file is written only by Save, whereas Unity also writes
        /// preferences to disk by itself when the application quits.
        /// </summary>
        public static void Save()
        {
            lock (s_Lock)
            {
                EnsureLoaded();
                using (MemoryStream ms = new MemoryStream())
                {
                    using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                    {
                        w.WriteStartObject();
                        foreach (KeyValuePair<string, object> kv in s_Values)
                        {
                            w.WriteStartObject(kv.Key);
                            if (kv.Value is int)
                            {
                                w.WriteString("type", "int");
                                w.WriteNumber("value", (int)kv.Value);
                            }
                            else if (kv.Value is float)
                            {
                                w.WriteString("type", "float");
                                w.WriteNumber("value", (float)kv.Value);
                            }
                            else
                            {
                                w.WriteString("type", "string");
                                w.WriteString("value", (string)kv.Value);
                            }
                            w.WriteEndObject();
                        }
                        w.WriteEndObject();
                    }
                    File.WriteAllBytes(FilePath, ms.ToArray());
                }
            }
        }
    }
}
