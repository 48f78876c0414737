// Stand-in for the Google Play OBB Downloader plugin (GooglePlayDownloader): not on Android, no external storage, so no expansion file is found or fetched.
using System.IO;
using UnityEngine;

public class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    /// <summary>
    /// The shared storage where expansion files live; there is none here, so null.
    /// </summary>
    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return FindOBB(expansionFilePath, "main");
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return FindOBB(expansionFilePath, "patch");
    }

    /// <summary>
    /// Would start the Play Store download; there is no store to fetch from.
    /// </summary>
    public static void FetchOBB()
    {
        Debug.Log("[GooglePlayDownloader] no Play Store: expansion files cannot be fetched");
    }

    // An expansion file is named "<kind>.<versionCode>.<package>.obb"; the first one present is returned.
    private static string FindOBB(string expansionFilePath, string kind)
    {
        if (expansionFilePath == null || !Directory.Exists(expansionFilePath))
            return null;
        string[] files = Directory.GetFiles(expansionFilePath, kind + ".*.obb");
        return files.Length > 0 ? files[0] : null;
    }
}
