// The stand-in's own asset files (no Unity API), read by Resources.Load and AssetBundle.
//
// Files, by name ("<name>" is what Resources.Load / AssetBundle.Load ask for):
//   <name>.prefab.json  a prefab: a GameObject tree (see below), loaded as a GameObject asset.
//   <name>.asset.json   a ScriptableObject: { "type": "ConfigHolder", "name": "x", "fields": { ... } }.
//   <name>.<ext>        any other file is a TextAsset holding the raw bytes (.txt, .bytes, .json, .xml, .lua, ...);
//                       asked for as another Object type (Texture2D, AudioClip, ...) it gives a blank placeholder of that type.
// A prefab's GameObject:
//   { "name": "Root", "active": true, "layer": 0, "tag": "Untagged",
//     "transform": { "position": [0,0,0], "rotation": [0,0,0] (Euler degrees, or [x,y,z,w]), "scale": [1,1,1] },  (local values)
//     "components": [ { "type": "BoxCollider", "enabled": true, "fields": { "size": [1,2,1] } } ],
//     "children": [ { ...GameObject... } ] }
// Field values: numbers, strings, booleans, enums (name or number), arrays / List<T>, objects for [Serializable]
// classes and structs; Vector2/3/4, Quaternion, Color and Rect as number arrays (or {"x":..} objects); byte[] as a
// UTF-8 string, a number array or {"base64": "..."}. References to Unity objects:
//   {"ref": "Child/Sub", "component": "TypeName"}  an object of the same prefab ("" is the root; component optional);
//   {"asset": "path"}                               another asset (Resources path, or asset name in the same bundle);
//   "Name"                                          a blank placeholder of the field's type (meshes, clips, materials ...).
// Component and ScriptableObject types are found by name (Name or FullName) across the loaded assemblies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class AssetJson
    {
        internal const string PrefabSuffix = ".prefab.json";
        internal const string AssetSuffix = ".asset.json";

        internal enum Kind { Prefab, ScriptableObject, Raw }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static Kind KindOf(string fileName)
        {
            if (fileName.EndsWith(PrefabSuffix, StringComparison.OrdinalIgnoreCase))
                return Kind.Prefab;
            if (fileName.EndsWith(AssetSuffix, StringComparison.OrdinalIgnoreCase))
                return Kind.ScriptableObject;
            return Kind.Raw;
        }

        // The name an asset file is asked for by: the file name without its (double) extension.
        internal static string AssetName(string fileName)
        {
            string f = fileName.Replace('\\', '/');
            int slash = f.LastIndexOf('/');
            if (slash >= 0)
                f = f.Substring(slash + 1);
            switch (KindOf(f))
            {
                case Kind.Prefab:
                    return f.Substring(0, f.Length - PrefabSuffix.Length);
                case Kind.ScriptableObject:
                    return f.Substring(0, f.Length - AssetSuffix.Length);
                default:
                    int dot = f.LastIndexOf('.');
                    return dot > 0 ? f.Substring(0, dot) : f;
            }
        }

        // Whether a file of this kind can give an object of the wanted type.
        internal static bool Fits(Kind kind, Type wanted)
        {
            if (wanted == null || wanted == typeof(Object))
                return true;
            if (wanted == typeof(GameObject) || typeof(Component).IsAssignableFrom(wanted))
                return kind == Kind.Prefab;
            if (typeof(ScriptableObject).IsAssignableFrom(wanted))
                return kind == Kind.ScriptableObject;
            return kind == Kind.Raw && typeof(Object).IsAssignableFrom(wanted);
        }

        // Reads one asset file; resolve(path, type) finds other assets named with {"asset": path}.
        internal static Object Read(string fileName, byte[] data, Type wanted, Func<string, Type, Object> resolve)
        {
            string name = AssetName(fileName);
            Kind kind = KindOf(fileName);
            if (kind == Kind.Raw)
            {
                if (wanted == null || wanted.IsAssignableFrom(typeof(TextAsset)))
                    return new TextAsset(name, data);
                return Placeholder(wanted, name);
            }
            using (JsonDocument doc = JsonDocument.Parse(data, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                Context ctx = new Context { Resolve = resolve };
                if (kind == Kind.Prefab)
                {
                    List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();
                    GameObject root = ReadGameObject(doc.RootElement, null, name, pending);
                    ctx.Root = root;
                    foreach (KeyValuePair<object, JsonElement> p in pending)
                        SetMembers(p.Key, p.Value, ctx);
                    return root;
                }
                JsonElement e = doc.RootElement;
                string typeName = Str(e, "type");
                // The ScriptableObject class is picked by type name across the loaded assemblies,
                // not by the script reference a Unity asset file stores; an exact full name (with
                // '+' for nested types also read as '.') wins over the first short-name match.
                Type t = typeName != null ? FindType(typeName, typeof(ScriptableObject)) : null;
                if (t == null)
                {
                    Debug.LogError("Asset " + fileName + ": unknown ScriptableObject type '" + typeName + "'");
                    return null;
                }
                ScriptableObject so = ScriptableObject.Construct(t);
                so.m_Name = Str(e, "name") ?? name;
                JsonElement fields;
                if (e.TryGetProperty("fields", out fields))
                    SetMembers(so, fields, ctx);
                so.RunCreated();
                return so;
            }
        }

        internal static Object Placeholder(Type t, string name)
        {
            // A blank placeholder can only be made for a concrete Object type that is neither a
            // Component nor a GameObject and has a parameterless constructor; any other type gives
            // null. So a plain "Name" reference in a component or GameObject field stays null,
            // where Unity would give the referenced object.
            if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
                return null;
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null)
                return null;
            Object o = (Object)ctor.Invoke(null);
            o.m_Name = name;
            return o;
        }

        internal static Type FindType(string name, Type baseType)
        {
            string key = baseType.FullName + "|" + name;
            lock (s_Types)
            {
                Type found;
                if (s_Types.TryGetValue(key, out found) && found != null)
                    return found;
                Type byName = null;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t == null || !baseType.IsAssignableFrom(t))
                            continue;
                        if (t.FullName == name || (t.FullName != null && t.FullName.Replace('+', '.') == name))
                        {
                            found = t;
                            break;
                        }
                        if (byName == null && t.Name == name)
                            byName = t;
                    }
                    if (found != null)
                        break;
                }
                found = found ?? byName;
                if (found != null)
                    s_Types[key] = found;
                return found;
            }
        }

        sealed class Context
        {
            public GameObject Root;
            public Func<string, Type, Object> Resolve;
        }

        static string Str(JsonElement e, string prop)
        {
            JsonElement v;
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(prop, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        static GameObject ReadGameObject(JsonElement e, Transform parent, string defaultName, List<KeyValuePair<object, JsonElement>> pending)
        {
            GameObject go = new GameObject(Str(e, "name") ?? defaultName ?? "GameObject", true);
            JsonElement v;
            if (e.TryGetProperty("active", out v))
                go.m_ActiveSelf = v.GetBoolean();
            if (e.TryGetProperty("layer", out v))
                go.layer = v.GetInt32();
            if (e.TryGetProperty("tag", out v))
                go.tag = v.GetString();
            Transform t = go.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (e.TryGetProperty("transform", out v))
            {
                JsonElement p;
                if (v.TryGetProperty("position", out p))
                    t.localPosition = (Vector3)Convert(p, typeof(Vector3), null);
                if (v.TryGetProperty("rotation", out p))
                    t.localRotation = (Quaternion)Convert(p, typeof(Quaternion), null);
                if (v.TryGetProperty("scale", out p))
                    t.localScale = (Vector3)Convert(p, typeof(Vector3), null);
            }
            if (e.TryGetProperty("components", out v))
            {
                HashSet<Component> claimed = new HashSet<Component>();
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    string typeName = Str(ce, "type");
                    Type ct = typeName != null ? FindType(typeName, typeof(Component)) : null;
                    if (ct == null)
                    {
                        Debug.LogWarning("Prefab " + go.name + ": unknown component type '" + typeName + "'");
                        continue;
                    }
                    // Reuse a component already added through [RequireComponent], else add one.
                    Component c = ct == typeof(Transform) ? t : null;
                    if (c == null)
                    {
                        foreach (Component existing in go.m_Components)
                        {
                            if (existing.GetType() == ct && !claimed.Contains(existing))
                            {
                                c = existing;
                                break;
                            }
                        }
                    }
                    if (c == null)
                        c = SceneRegistry.AddComponent(go, ct, false);
                    if (c == null)
                        continue;
                    claimed.Add(c);
                    JsonElement en;
                    if (c is Behaviour && ce.TryGetProperty("enabled", out en))
                        ((Behaviour)c).m_Enabled = en.GetBoolean();
                    JsonElement fields;
                    if (ce.TryGetProperty("fields", out fields))
                        pending.Add(new KeyValuePair<object, JsonElement>(c, fields));
                }
            }
            if (e.TryGetProperty("children", out v))
            {
                foreach (JsonElement child in v.EnumerateArray())
                    ReadGameObject(child, t, null, pending);
            }
            return go;
        }

        static void SetMembers(object target, JsonElement fields, Context ctx)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                if (!SetMember(target, p.Name, p.Value, ctx))
                    Debug.LogWarning(target.GetType().Name + " has no field or property '" + p.Name + "'");
            }
        }

        static bool SetMember(object target, string name, JsonElement value, Context ctx)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null && !f.IsInitOnly)
                {
                    f.SetValue(target, Convert(value, f.FieldType, ctx));
                    return true;
                }
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, ctx));
                    return true;
                }
            }
            return false;
        }

        static float F(JsonElement e, int i) { return e[i].GetSingle(); }

        static float F(JsonElement e, string name, float def)
        {
            JsonElement v;
            return e.TryGetProperty(name, out v) ? v.GetSingle() : def;
        }

        static object Convert(JsonElement e, Type t, Context ctx)
        {
            if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (t == typeof(char))
                    return e.GetString()[0];
                double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (t == typeof(byte[]))
            {
                if (e.ValueKind == JsonValueKind.String)
                    return Encoding.UTF8.GetBytes(e.GetString());
                if (e.ValueKind == JsonValueKind.Object)
                    return System.Convert.FromBase64String(Str(e, "base64") ?? string.Empty);
            }
            if (t == typeof(Vector3))
            {
                if (e.ValueKind == JsonValueKind.Array)
                    return new Vector3(F(e, 0), F(e, 1), e.GetArrayLength() > 2 ? F(e, 2) : 0f);
                return new Vector3(F(e, "x", 0f), F(e, "y", 0f), F(e, "z", 0f));
            }
            if (t == typeof(Vector2))
            {
                if (e.ValueKind == JsonValueKind.Array)
                    return new Vector2(F(e, 0), F(e, 1));
                return new Vector2(F(e, "x", 0f), F(e, "y", 0f));
            }
            if (t == typeof(Vector4))
            {
                if (e.ValueKind == JsonValueKind.Array)
                    return new Vector4(F(e, 0), F(e, 1), F(e, 2), F(e, 3));
                return new Vector4(F(e, "x", 0f), F(e, "y", 0f), F(e, "z", 0f), F(e, "w", 0f));
            }
            if (t == typeof(Quaternion))
            {
                if (e.ValueKind == JsonValueKind.Array)
                {
                    if (e.GetArrayLength() == 3)
                        return Quaternion.Euler(F(e, 0), F(e, 1), F(e, 2));
                    return new Quaternion(F(e, 0), F(e, 1), F(e, 2), F(e, 3));
                }
                return new Quaternion(F(e, "x", 0f), F(e, "y", 0f), F(e, "z", 0f), F(e, "w", 1f));
            }
            if (t == typeof(Color))
            {
                if (e.ValueKind == JsonValueKind.Array)
                    return new Color(F(e, 0), F(e, 1), F(e, 2), e.GetArrayLength() > 3 ? F(e, 3) : 1f);
                return new Color(F(e, "r", 0f), F(e, "g", 0f), F(e, "b", 0f), F(e, "a", 1f));
            }
            if (t == typeof(Rect))
            {
                if (e.ValueKind == JsonValueKind.Array)
                    return new Rect(F(e, 0), F(e, 1), F(e, 2), F(e, 3));
                return new Rect(F(e, "x", 0f), F(e, "y", 0f), F(e, "width", 0f), F(e, "height", 0f));
            }
            if (typeof(Object).IsAssignableFrom(t))
                return ConvertReference(e, t, ctx);
            if (t.IsArray && e.ValueKind == JsonValueKind.Array)
            {
                Type et = t.GetElementType();
                Array arr = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (JsonElement x in e.EnumerateArray())
                    arr.SetValue(Convert(x, et, ctx), i++);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && e.ValueKind == JsonValueKind.Array)
            {
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in e.EnumerateArray())
                    list.Add(Convert(x, et, ctx));
                return list;
            }
            if (e.ValueKind == JsonValueKind.Object && !t.IsAbstract && !t.IsInterface)
            {
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                object o = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
                SerializedDefaults.Fill(o);
                SetMembers(o, e, ctx);
                return o;
            }
            return JsonSerializer.Deserialize(e.GetRawText(), t, new JsonSerializerOptions { IncludeFields = true });
        }

        static Object ConvertReference(JsonElement e, Type t, Context ctx)
        {
            if (e.ValueKind == JsonValueKind.String)
                return Placeholder(t, e.GetString());
            if (e.ValueKind != JsonValueKind.Object)
                return null;
            string path = Str(e, "ref");
            if (path != null)
            {
                if (ctx == null || ctx.Root == null)
                    return null;
                Transform tr = path.Length == 0 || path == "." ? ctx.Root.transform : ctx.Root.transform.Find(path);
                if (tr == null)
                {
                    Debug.LogWarning("Prefab " + ctx.Root.name + ": no object at '" + path + "'");
                    return null;
                }
                string comp = Str(e, "component");
                if (comp != null)
                    return tr.gameObject.GetComponent(comp);
                if (t == typeof(GameObject) || t == typeof(Object))
                    return tr.gameObject;
                return tr.gameObject.GetComponent(t);
            }
            string asset = Str(e, "asset");
            if (asset != null && ctx != null && ctx.Resolve != null)
            {
                Object o = ctx.Resolve(asset, t);
                if (o == null)
                    Debug.LogWarning("Asset '" + asset + "' of type " + t.Name + " not found");
                return o;
            }
            return null;
        }
    }
}
