/*
 * Exposes the static settings held by Const to Lua scripts as a library table named "Const".
 * Register builds two method entries and a field list, where each field pairs a getter callback
 * with a setter callback or with null, and passes them to LuaScriptMgr.RegisterLib. Each getter
 * pushes the current static value onto the Lua stack and returns 1, the number of results it
 * leaves. Each setter reads the new value from stack index 3, writes it straight into the matching
 * static field of Const, and returns 0. No state lives here apart from the cached type, so a write
 * from Lua is seen at once by C# code that reads Const, and the reverse.
 */
using System;
using LuaInterface;

/// <summary>
/// Every member is static, so the class works as a holder of callbacks that Register hands to the
/// Lua binding layer.
/// </summary>
public class ConstWrap
{
    /// <summary>
    /// Nothing here reads instance state, so creating an instance has no effect on what Lua sees.
    /// </summary>
    public ConstWrap()
    {
    }
    /// <summary>
    /// Computed once when the class is initialized and returned unchanged by GetClassType on every
    /// call.
    /// </summary>
    static System.Type classType = typeof(Const);

    /// <summary>
    /// Must run on a given Lua state before scripts in that state touch Const, because until
    /// RegisterLib has been called the "Const" table and its fields do not exist there.
    /// </summary>
    public static void Register(System.IntPtr L)
    {
        // Names in these entries are the keys Lua scripts call, such as Const.New() and
        // Const.GetClassType(); each maps to a static callback below.
        LuaMethod[] regs = new LuaMethod[]{
            new LuaMethod("New", _CreateConst),
            new LuaMethod("GetClassType", GetClassType),
        };

        // Each entry gives the Lua-side key, the getter, and the setter; a null setter leaves the
        // field with no write callback, so Lua can read it but this wrapper provides nothing for
        // writing it.
        LuaField[] fields = new LuaField[]{
            new LuaField("GameFrameRate", get_GameFrameRate, null),
            new LuaField("PlatformName", get_PlatformName, null),
            new LuaField("ShowGameLogo", get_ShowGameLogo, null),
            new LuaField("serverConfig", get_serverConfig, set_serverConfig),
            new LuaField("YvImSdkAppId", get_YvImSdkAppId, set_YvImSdkAppId),
            new LuaField("TroopsAppId", get_TroopsAppId, set_TroopsAppId),
            new LuaField("SharePlatformName", get_SharePlatformName, set_SharePlatformName),
            new LuaField("DeviceIdfa", get_DeviceIdfa, set_DeviceIdfa),
            new LuaField("CheckServerGroup", get_CheckServerGroup, set_CheckServerGroup),
            new LuaField("LuaReloaderEnabled", get_LuaReloaderEnabled, set_LuaReloaderEnabled),
            new LuaField("IsEditorMode", get_IsEditorMode, set_IsEditorMode),
            new LuaField("IsPrefabMode", get_IsPrefabMode, set_IsPrefabMode),
            new LuaField("ShowLauncher", get_ShowLauncher, set_ShowLauncher),
            new LuaField("AssetBundleManifestSingleFile", get_AssetBundleManifestSingleFile, set_AssetBundleManifestSingleFile),
            new LuaField("ServerConfigAPIUrl", get_ServerConfigAPIUrl, set_ServerConfigAPIUrl),
            new LuaField("ServerConfigAPIUrl2", get_ServerConfigAPIUrl2, set_ServerConfigAPIUrl2),
            new LuaField("UpdateVersionFile", get_UpdateVersionFile, set_UpdateVersionFile),
            new LuaField("UpdateVersionFileTmp", get_UpdateVersionFileTmp, set_UpdateVersionFileTmp),
            new LuaField("UpdateFilelistFile", get_UpdateFilelistFile, set_UpdateFilelistFile),
            new LuaField("UpdateFilelistTxtFile", get_UpdateFilelistTxtFile, set_UpdateFilelistTxtFile),
            new LuaField("UpdateFilelistFileZip", get_UpdateFilelistFileZip, set_UpdateFilelistFileZip),
            new LuaField("ElitePackageUpdateZipFile", get_ElitePackageUpdateZipFile, set_ElitePackageUpdateZipFile),
            new LuaField("OBBFileName", get_OBBFileName, set_OBBFileName),
            new LuaField("packageMinimalZipUpdateZip", get_packageMinimalZipUpdateZip, set_packageMinimalZipUpdateZip),
            new LuaField("AssetBundleBuildMode", get_AssetBundleBuildMode, set_AssetBundleBuildMode),
            new LuaField("packageSizeMode", get_packageSizeMode, set_packageSizeMode),
            new LuaField("minimalUI", get_minimalUI, set_minimalUI),
            new LuaField("ZipMode", get_ZipMode, set_ZipMode),
            new LuaField("LogLevel", get_LogLevel, set_LogLevel),
            new LuaField("ShowFPS", get_ShowFPS, set_ShowFPS),
            new LuaField("DebugBuild", get_DebugBuild, set_DebugBuild),
            new LuaField("SystemLang", get_SystemLang, set_SystemLang),
            new LuaField("ThreadDownloading", get_ThreadDownloading, set_ThreadDownloading),
            new LuaField("UpdateBackgroundVideo", get_UpdateBackgroundVideo, set_UpdateBackgroundVideo),
            new LuaField("playerSettingsInfo", get_playerSettingsInfo, set_playerSettingsInfo),
            new LuaField("EnableChangeLogin", get_EnableChangeLogin, set_EnableChangeLogin),
            new LuaField("DownloadResumable", get_DownloadResumable, set_DownloadResumable),
            new LuaField("DownloaderType", get_DownloaderType, set_DownloaderType),
            new LuaField("ElitePackageAutoDownload", get_ElitePackageAutoDownload, set_ElitePackageAutoDownload),
        };
        
        // Binds the method and field tables to the Const type under the global name "Const", with
        // typeof(object) passed as the base type.
        LuaScriptMgr.RegisterLib(L, "Const", typeof(Const), regs, fields, typeof(object));
    }

    /// <summary>
    /// Backs Const.New from Lua and accepts only a call with no arguments; for example Const.New()
    /// gives a count of 0 and returns one new Const, while Const.New(5) gives a count of 1 and
    /// raises an error.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateConst(IntPtr L)
    {
        // lua_gettop reports how many values are on the stack, which on entry to this callback is
        // the number of arguments passed from Lua.
        int count = LuaDLL.lua_gettop(L);

        if (count == 0)
        {
            Const obj = new Const();
            // PushObject places the new instance on the Lua stack as a userdata-style object, and
            // the return of 1 tells Lua that one result is waiting.
            LuaScriptMgr.PushObject(L, obj);
            return 1;
        }
        else
        {
            // luaL_error raises a Lua error with this message, so the caller sees a script error
            // naming Const.New rather than getting a result.
            LuaDLL.luaL_error(L, "invalid arguments to method: Const.New");
        }

        // The method must return an int on every path, so this line covers the error branch; it
        // reports no results.
        return 0;
    }

    /// <summary>
    /// Returns the System.Type for Const to Lua, which lets scripts pass the type itself to C# APIs
    /// that expect a Type.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetClassType(IntPtr L)
    {
        LuaScriptMgr.Push(L, classType);
        return 1;
    }

    /// <summary>
    /// Getter pattern shared by every get_ callback: read the static field at call time, push it,
    /// and return 1, so Lua always sees the current value rather than a copy taken at registration.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_GameFrameRate(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.GameFrameRate);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_PlatformName(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.PlatformName);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ShowGameLogo(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.ShowGameLogo);
        return 1;
    }

    /// <summary>
    /// Uses PushObject rather than Push because the value is a JsonObject, so Lua receives a
    /// reference to the C# object; changes made through it act on the object held by
    /// Const.serverConfig.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_serverConfig(IntPtr L)
    {
        LuaScriptMgr.PushObject(L, Const.serverConfig);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_YvImSdkAppId(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.YvImSdkAppId);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_TroopsAppId(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.TroopsAppId);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_SharePlatformName(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.SharePlatformName);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_DeviceIdfa(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.DeviceIdfa);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_CheckServerGroup(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.CheckServerGroup);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_LuaReloaderEnabled(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.LuaReloaderEnabled);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_IsEditorMode(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.IsEditorMode);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_IsPrefabMode(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.IsPrefabMode);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ShowLauncher(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.ShowLauncher);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_AssetBundleManifestSingleFile(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.AssetBundleManifestSingleFile);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ServerConfigAPIUrl(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.ServerConfigAPIUrl);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ServerConfigAPIUrl2(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.ServerConfigAPIUrl2);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_UpdateVersionFile(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.UpdateVersionFile);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_UpdateVersionFileTmp(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.UpdateVersionFileTmp);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_UpdateFilelistFile(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.UpdateFilelistFile);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_UpdateFilelistTxtFile(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.UpdateFilelistTxtFile);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_UpdateFilelistFileZip(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.UpdateFilelistFileZip);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ElitePackageUpdateZipFile(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.ElitePackageUpdateZipFile);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_OBBFileName(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.OBBFileName);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_packageMinimalZipUpdateZip(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.packageMinimalZipUpdateZip);
        return 1;
    }

    /// <summary>
    /// The cast to System.Enum exists only to choose the Push overload for enum values, so the enum
    /// is pushed through that overload rather than one for another type.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_AssetBundleBuildMode(IntPtr L)
    {
        LuaScriptMgr.Push(L, (System.Enum)Const.AssetBundleBuildMode);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_packageSizeMode(IntPtr L)
    {
        // Same enum cast as AssetBundleBuildMode, here applied to the PackageSizeMode value.
        LuaScriptMgr.Push(L, (System.Enum)Const.packageSizeMode);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_minimalUI(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.minimalUI);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ZipMode(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.ZipMode);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_LogLevel(IntPtr L)
    {
        // LogLevel is typed as DebugEx.LogLevel, an enum declared outside Const, but it is pushed
        // through the same System.Enum overload.
        LuaScriptMgr.Push(L, (System.Enum)Const.LogLevel);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ShowFPS(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.ShowFPS);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_DebugBuild(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.DebugBuild);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_SystemLang(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.SystemLang);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ThreadDownloading(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.ThreadDownloading);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_UpdateBackgroundVideo(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.UpdateBackgroundVideo);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_playerSettingsInfo(IntPtr L)
    {
        // Pushed with PushObject like serverConfig, so Lua receives the PlayerSettingsInfo value
        // as a C# object rather than as a primitive.
        LuaScriptMgr.PushObject(L, Const.playerSettingsInfo);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_EnableChangeLogin(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.EnableChangeLogin);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_DownloadResumable(IntPtr L)
    {
        LuaScriptMgr.Push(L, Const.DownloadResumable);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_DownloaderType(IntPtr L)
    {
        // DownloaderType goes out through the enum overload like the other enum-typed fields.
        LuaScriptMgr.Push(L, (System.Enum)Const.DownloaderType);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_ElitePackageAutoDownload(IntPtr L)
    {
        // Last getter in the file; it follows the same read, push, return 1 pattern as the others.
        LuaScriptMgr.Push(L, Const.ElitePackageAutoDownload);
        return 1;
    }

    /// <summary>
    /// Setter pattern shared by every set_ callback: take the new value from stack index 3, convert
    /// it to the field's type, assign it, and return 0 because nothing is pushed back; indices 1
    /// and 2 are not read.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_serverConfig(IntPtr L)
    {
        // GetNetObject is asked for a JsonObject, and the result is cast to that reference type
        // before it replaces the whole serverConfig object held by Const.
        Const.serverConfig = (SimpleJson.JsonObject)LuaScriptMgr.GetNetObject(L, 3, typeof(SimpleJson.JsonObject));
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_YvImSdkAppId(IntPtr L)
    {
        // String fields use GetString on index 3; YvImSdkAppId, TroopsAppId, SharePlatformName,
        // DeviceIdfa, CheckServerGroup, the two API URLs, the update file names, OBBFileName and
        // SystemLang all follow this form.
        Const.YvImSdkAppId = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_TroopsAppId(IntPtr L)
    {
        Const.TroopsAppId = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_SharePlatformName(IntPtr L)
    {
        Const.SharePlatformName = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_DeviceIdfa(IntPtr L)
    {
        Const.DeviceIdfa = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_CheckServerGroup(IntPtr L)
    {
        // CheckServerGroup is a string field even though its name reads like a flag, so the setter
        // reads it with GetString, not GetBoolean.
        Const.CheckServerGroup = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_LuaReloaderEnabled(IntPtr L)
    {
        // Boolean fields use GetBoolean on index 3; LuaReloaderEnabled, IsEditorMode,
        // IsPrefabMode, ShowLauncher and the other flag fields below follow this form.
        Const.LuaReloaderEnabled = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_IsEditorMode(IntPtr L)
    {
        Const.IsEditorMode = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_IsPrefabMode(IntPtr L)
    {
        Const.IsPrefabMode = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_ShowLauncher(IntPtr L)
    {
        Const.ShowLauncher = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_AssetBundleManifestSingleFile(IntPtr L)
    {
        Const.AssetBundleManifestSingleFile = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_ServerConfigAPIUrl(IntPtr L)
    {
        Const.ServerConfigAPIUrl = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_ServerConfigAPIUrl2(IntPtr L)
    {
        Const.ServerConfigAPIUrl2 = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_UpdateVersionFile(IntPtr L)
    {
        Const.UpdateVersionFile = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_UpdateVersionFileTmp(IntPtr L)
    {
        Const.UpdateVersionFileTmp = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_UpdateFilelistFile(IntPtr L)
    {
        Const.UpdateFilelistFile = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_UpdateFilelistTxtFile(IntPtr L)
    {
        Const.UpdateFilelistTxtFile = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_UpdateFilelistFileZip(IntPtr L)
    {
        Const.UpdateFilelistFileZip = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_ElitePackageUpdateZipFile(IntPtr L)
    {
        Const.ElitePackageUpdateZipFile = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_OBBFileName(IntPtr L)
    {
        Const.OBBFileName = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_packageMinimalZipUpdateZip(IntPtr L)
    {
        // packageMinimalZipUpdateZip is stored as a bool, so it is read with GetBoolean even
        // though its name ends like the zip file-name fields above it.
        Const.packageMinimalZipUpdateZip = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_AssetBundleBuildMode(IntPtr L)
    {
        // Enum fields go through GetNetObject with the target enum type and an unboxing cast; if
        // GetNetObject ever returned null here, that cast would throw instead of assigning.
        Const.AssetBundleBuildMode = (Const.AssetBundleBuildModeEnum)LuaScriptMgr.GetNetObject(L, 3, typeof(Const.AssetBundleBuildModeEnum));
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_packageSizeMode(IntPtr L)
    {
        // Same enum path as AssetBundleBuildMode, converting index 3 to Const.PackageSizeMode.
        Const.packageSizeMode = (Const.PackageSizeMode)LuaScriptMgr.GetNetObject(L, 3, typeof(Const.PackageSizeMode));
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_minimalUI(IntPtr L)
    {
        Const.minimalUI = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_ZipMode(IntPtr L)
    {
        Const.ZipMode = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_LogLevel(IntPtr L)
    {
        // The value is converted to DebugEx.LogLevel, the type the getter pushes, so a value read
        // from Lua can be written back unchanged.
        Const.LogLevel = (DebugEx.LogLevel)LuaScriptMgr.GetNetObject(L, 3, typeof(DebugEx.LogLevel));
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_ShowFPS(IntPtr L)
    {
        Const.ShowFPS = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_DebugBuild(IntPtr L)
    {
        Const.DebugBuild = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_SystemLang(IntPtr L)
    {
        // SystemLang is a string field, so it follows the GetString pattern rather than an enum
        // conversion.
        Const.SystemLang = LuaScriptMgr.GetString(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_ThreadDownloading(IntPtr L)
    {
        Const.ThreadDownloading = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_UpdateBackgroundVideo(IntPtr L)
    {
        Const.UpdateBackgroundVideo = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_playerSettingsInfo(IntPtr L)
    {
        // The value at index 3 is fetched as a Const.PlayerSettingsInfo object and cast before it
        // replaces the stored playerSettingsInfo.
        Const.playerSettingsInfo = (Const.PlayerSettingsInfo)LuaScriptMgr.GetNetObject(L, 3, typeof(Const.PlayerSettingsInfo));
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_EnableChangeLogin(IntPtr L)
    {
        Const.EnableChangeLogin = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_DownloadResumable(IntPtr L)
    {
        Const.DownloadResumable = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_DownloaderType(IntPtr L)
    {
        // DownloaderType is converted to Const.DownloaderEnum the same way as the other enum-typed
        // fields.
        Const.DownloaderType = (Const.DownloaderEnum)LuaScriptMgr.GetNetObject(L, 3, typeof(Const.DownloaderEnum));
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_ElitePackageAutoDownload(IntPtr L)
    {
        // Final setter, using the same GetBoolean-on-index-3 path as the other boolean fields.
        Const.ElitePackageAutoDownload = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }
}
