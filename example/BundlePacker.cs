// Packs the bundles the start loads from the plain files under Assets/ into
// Assets/StreamingAssets/android/, in the engine stand-in's bundle format (a zip of its asset files,
// main asset first; see stubs/UnityEngine/Core/AssetJson.cs). The output is never committed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace Example
{
    /// <summary>
    /// Every bundle goes through WriteZip, which builds the archive in memory and then writes the
    /// file. PackFolder stores a folder's files as they are. PackConfig and PackLua each store one
    /// JSON holder asset that HolderAsset builds, with a callback adding each file's content.
    /// </summary>
    public static class BundlePacker
    {
        // Assets/Bundles/<dir>/<name>/ -> android/<dir>/<name>.assetbundle; Assets/Config/ ->
        // android/config.assetbundle; Assets/Lua/ -> android/lua.assetbundle.
        public static void PackAll(string assetsPath)
        {
            // Every output path is built under this folder. WriteZip creates any missing
            // subfolders.
            string android = Path.Combine(assetsPath, "StreamingAssets", "android");
            string bundles = Path.Combine(assetsPath, "Bundles");
            if (Directory.Exists(bundles))
            {
                // Every nested folder is visited, but GetFiles below lists only a folder's own
                // files. A folder holding only subfolders is skipped, and each subfolder that has
                // files gets its own bundle.
                foreach (string dir in Directory.GetDirectories(bundles, "*", SearchOption.AllDirectories))
                {
                    if (Directory.GetFiles(dir).Length == 0)
                        continue;
                    // The relative path is lower-cased and uses '/'. For example, Bundles/UI/Main
                    // gives "ui/main" and so android/ui/main.assetbundle.
                    string rel = Path.GetRelativePath(bundles, dir).Replace('\\', '/').ToLowerInvariant();
                    PackFolder(dir, Path.Combine(android, rel + ".assetbundle"));
                }
            }
            // Config and Lua are packed whether or not they exist, so a missing folder makes
            // Directory.GetFiles throw.
            PackConfig(Path.Combine(assetsPath, "Config"), Path.Combine(android, "config.assetbundle"));
            PackLua(Path.Combine(assetsPath, "Lua"), Path.Combine(android, "lua.assetbundle"));
        }

        // The folder's files; the main asset is the one named like the folder, else the first by name.
        public static void PackFolder(string dir, string bundlePath)
        {
            List<string> files = new List<string>(Directory.GetFiles(dir));
            // Ordinal sorting keeps the entry order the same whatever the file system or culture.
            files.Sort(StringComparer.Ordinal);
            string folder = Path.GetFileName(dir);
            // AssetName drops ".prefab.json" or ".asset.json", so in folder Hero the file
            // hero.prefab.json matches, since the case is ignored. FindIndex gives -1 when nothing
            // matches.
            int main = files.FindIndex(f => string.Equals(AssetName(Path.GetFileName(f)), folder, StringComparison.OrdinalIgnoreCase));
            // -1 leaves the first file by ordinal name as the main asset, and 0 is already in
            // place.
            if (main > 0)
            {
                string m = files[main];
                files.RemoveAt(main);
                files.Insert(0, m);
            }
            List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
            foreach (string f in files)
                entries.Add(new KeyValuePair<string, byte[]>(Path.GetFileName(f), File.ReadAllBytes(f)));
            WriteZip(bundlePath, entries);
        }

        // A ConfigHolder: each file is named by its path without extension, '/' as '.'
        // (proto/clientProtos.json -> proto.clientProtos), its bytes XOR ConfigLoader.encryKey, its
        // type by extension (.csv Csv, .json Json, else Txt).
        public static void PackConfig(string dir, string bundlePath)
        {
            byte[] asset = HolderAsset("ConfigHolder", "config", dir, "*", (path, w) =>
            {
                byte[] content = File.ReadAllBytes(path);
                // The XOR changes the copy read into memory; the source file is not touched.
                for (int i = 0; i < content.Length; i++)
                    content[i] = (byte)(content[i] ^ ConfigLoader.encryKey);
                WriteContent(w, content);
                string ext = Path.GetExtension(path).ToLowerInvariant();
                // The extension is lower-cased first, so ".CSV" also becomes Csv.
                w.WriteString("fileType", ext == ".csv" ? "Csv" : ext == ".json" ? "Json" : "Txt");
            });
            WriteZip(bundlePath, new List<KeyValuePair<string, byte[]>> { new KeyValuePair<string, byte[]>("config.asset.json", asset) });
        }

        // A LuaHolder: each script is named by its module path (common/json.lua -> common.json),
        // its bytes as they are.
        public static void PackLua(string dir, string bundlePath)
        {
            // Only *.lua files are taken; other files under the folder are left out.
            byte[] asset = HolderAsset("LuaHolder", "lua", dir, "*.lua", (path, w) => WriteContent(w, File.ReadAllBytes(path)));
            WriteZip(bundlePath, new List<KeyValuePair<string, byte[]>> { new KeyValuePair<string, byte[]>("lua.asset.json", asset) });
        }

        static byte[] HolderAsset(string type, string name, string dir, string pattern, Action<string, Utf8JsonWriter> writeInfo)
        {
            List<string> files = new List<string>(Directory.GetFiles(dir, pattern, SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    w.WriteString("type", type);
                    w.WriteString("name", name);
                    w.WriteStartObject("fields");
                    w.WriteStartArray("fileInfos");
                    foreach (string f in files)
                    {
                        string rel = Path.GetRelativePath(dir, f).Replace('\\', '/');
                        w.WriteStartObject();
                        // Only the last extension is dropped, then '/' becomes '.'. For example,
                        // proto/clientProtos.json gives "proto/clientProtos" and then
                        // "proto.clientProtos".
                        w.WriteString("fileName", rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).Replace('/', '.'));
                        // The callback writes into the entry object while it is still open, so it
                        // should add properties only.
                        writeInfo(f, w);
                        w.WriteEndObject();
                    }
                    w.WriteEndArray();
                    w.WriteEndObject();
                    w.WriteEndObject();
                }
                // The writer's using block has ended by this point, which flushes it, so the
                // stream holds the complete JSON.
                return ms.ToArray();
            }
        }

        static void WriteContent(Utf8JsonWriter w, byte[] content)
        {
            w.WriteStartObject("content");
            // The bytes are stored as a base64 string inside a "content" object.
            w.WriteString("base64", Convert.ToBase64String(content));
            w.WriteEndObject();
        }

        static string AssetName(string fileName)
        {
            // The two-part suffixes are checked first because GetFileNameWithoutExtension would
            // turn hero.prefab.json into "hero.prefab" rather than "hero".
            foreach (string suffix in new[] { ".prefab.json", ".asset.json" })
            {
                if (fileName.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                    return fileName.Substring(0, fileName.Length - suffix.Length);
            }
            return Path.GetFileNameWithoutExtension(fileName);
        }

        static void WriteZip(string path, List<KeyValuePair<string, byte[]>> entries)
        {
            byte[] bytes;
            using (MemoryStream ms = new MemoryStream())
            {
                // leaveOpen is true, so ms outlives the archive. Disposing the archive finishes
                // the zip, which is why ToArray comes after this block.
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (KeyValuePair<string, byte[]> e in entries)
                    {
                        ZipArchiveEntry entry = zip.CreateEntry(e.Key, CompressionLevel.Optimal);
                        using (Stream s = entry.Open())
                            s.Write(e.Value, 0, e.Value.Length);
                    }
                }
                bytes = ms.ToArray();
            }
            // This creates nested output folders such as android/ui; an existing bundle is
            // overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }
    }
}
