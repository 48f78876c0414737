/*
 * Static helpers for the app's folders, the network type, memory cleanup, directory copying and
 * file hashing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace SimpleFramework
{
    public static class Util
    {
        /// <summary>
        /// The writable folder that extracted and downloaded files go to, ending in '/'.
        /// </summary>
        public static string DataPath
        {
            get { return Application.persistentDataPath + "/"; }
        }

        /// <summary>
        /// The folder of the files shipped in the package, ending in '/'.
        /// </summary>
        public static string AppContentPath()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    // On Android the package is a jar archive, and this path addresses its assets
                    // folder inside it; WWW can read it, but File cannot.
                    return "jar:file://" + Application.dataPath + "!/assets/";
                case RuntimePlatform.IPhonePlayer:
                    // On iOS the shipped files are in the Raw folder of the app's data path.
                    return Application.dataPath + "/Raw/";
                default:
                    return Application.streamingAssetsPath + "/";
            }
        }

        public static UnityEngine.Object LoadPrefab(string path)
        {
            return Resources.Load(path);
        }

        public static bool IsWifi
        {
            // True only for local-area reachability, so a device on carrier data reports false.
            get { return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void ClearMemory()
        {
            // Collecting first releases managed references, so more assets count as unused when
            // Unity unloads them.
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        public static void CopyDirectory(string sourceDir, string destDir, bool overwrite, bool recursive)
        {
            Directory.CreateDirectory(destDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                string target = Path.Combine(destDir, Path.GetFileName(file));
                // With overwrite false an existing target is kept. The copy itself always passes
                // true because it runs only when the target is missing or may be replaced.
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, true);
                }
            }
            if (recursive)
            {
                foreach (string dir in Directory.GetDirectories(sourceDir))
                {
                    // Each subfolder is copied to a folder of the same name under destDir, and
                    // recursion stays on for all its levels.
                    CopyDirectory(dir, Path.Combine(destDir, Path.GetFileName(dir)), overwrite, true);
                }
            }
        }

        /// <summary>
        /// The file's MD5 as 32 lower-case hex digits.
        /// </summary>
        public static string md5file(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(stream);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "x2" writes each byte as two lower-case hex digits, so the 16-byte MD5 hash
                    // becomes 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
