using SimpleJson;

/// <summary>
/// The build and launcher switches that the resource updater, the downloaders and the launcher
/// UI read, and that Lua may also write (ConstWrap). The file names are relative to the save,
/// streaming or remote folder the updater combines them with.
/// </summary>
public class Const
{
    public enum AssetBundleBuildModeEnum
    {
        Legacy,
        Manifest
    }

    public enum PackageSizeMode
    {
        BigPackage,
        Minimal
    }

    public enum DownloaderEnum
    {
        Internal,
        BestHttp
    }

    /// <summary>
    /// The build settings, as Resources/playerSettingsInfo holds them in YAML.
    /// </summary>
    public class PlayerSettingsInfo
    {
        public int bundleVersionCode { get; set; }
        public string bundleVersion { get; set; }
    }

    public const int GameFrameRate = 45;
    public const string PlatformName = "android";
    public const bool ShowGameLogo = true;

    public static JsonObject serverConfig = new JsonObject();
    public static string YvImSdkAppId = string.Empty;
    public static string TroopsAppId = string.Empty;
    public static string SharePlatformName = string.Empty;
    public static string DeviceIdfa = string.Empty;
    public static string CheckServerGroup = string.Empty;
    public static bool LuaReloaderEnabled = false;
    public static bool IsEditorMode = false;
    public static bool IsPrefabMode = false;
    public static bool ShowLauncher = false;
    public static bool AssetBundleManifestSingleFile = false;
    // Where the launcher fetches its server config; empty until a setting or Lua points it at a server.
    public static string ServerConfigAPIUrl = string.Empty;
    public static string ServerConfigAPIUrl2 = string.Empty;
    public static string UpdateVersionFile = "version.xml";
    public static string UpdateVersionFileTmp = "version.xml.tmp";
    public static string UpdateFilelistFile = "filelist";
    public static string UpdateFilelistTxtFile = "filelist.txt";
    public static string UpdateFilelistFileZip = "filelist.zip";
    public static string ElitePackageUpdateZipFile = "update.zip";
    public static string OBBFileName = string.Empty;
    public static bool packageMinimalZipUpdateZip = false;
    public static AssetBundleBuildModeEnum AssetBundleBuildMode = AssetBundleBuildModeEnum.Legacy;
    public static PackageSizeMode packageSizeMode = PackageSizeMode.BigPackage;
    public static bool minimalUI = false;
    public static bool ZipMode = false;
    public static DebugEx.LogLevel LogLevel = DebugEx.LogLevel.Normal;
    public static bool ShowFPS = false;
    public static bool DebugBuild = false;
    public static string SystemLang = string.Empty;
    public static bool ThreadDownloading = false;
    public static bool UpdateBackgroundVideo = false;
    public static PlayerSettingsInfo playerSettingsInfo;
    public static bool EnableChangeLogin = false;
    public static bool DownloadResumable = false;
    public static DownloaderEnum DownloaderType = DownloaderEnum.Internal;
    public static bool ElitePackageAutoDownload = false;
}
