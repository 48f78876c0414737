/*
 * Builds the file paths and URLs used to load resources. A relative path is resolved against the
 * update folder when the updated file exists and the streaming copy is not newer; otherwise it is
 * resolved against the streaming folder. In both cases it sits under a folder chosen by resource
 * type. The result then gets the local file URL prefix the current platform needs. Helpers map
 * resource types to bundle names, folders and dependency locations, and normalise separators.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;

/// <summary>
/// Resourceを読み込むときに参照するpathを提供クラスです。
/// </summary>
public static class ResourcePathUtil
{
	/// <summary>
	/// One buffer shared by every CombinePath call; it is cleared at the start of each call.
	/// </summary>
	static StringBuilder sb = new StringBuilder(256);

	#region common path
	public static string CheckLocalPathAvailable(string path)
	{
		string str = path;
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
			{
				if (!str.StartsWith("file:///"))
				{
					str = "file:///" + str;
				}
				break;
			}
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.IPhonePlayer:
			{
				if (!str.StartsWith("file://"))
				{
					str = string.Format("file://{0}", str);
				}
				break;
			}
			
			case RuntimePlatform.Android:
			{
				if (!str.StartsWith("file://") && !str.StartsWith("jar:file://"))
				{
					str = string.Format("file://{0}", str);
				}
				
				str = str.Replace('\\', Path.DirectorySeparatorChar);
				break;
			}
			
			default:
			{
				throw new UnityException("CheckLocalPathAvailable not support " + Application.platform);
			}
		}
		
		return str;
	}

    public static string CheckRemotePathAvailable(string path)
    {
        // Turns the platform separator into '/', so on Windows a\b becomes a/b.
        return path.Replace(Path.DirectorySeparatorChar, '/');
    }

	/// <summary>
	/// Both separator characters become the platform one.
	/// </summary>
	public static string CheckLocalPathSeparator(string path)
	{
		path = path.Replace('\\', Path.DirectorySeparatorChar);
		path = path.Replace('/', Path.DirectorySeparatorChar);
		return path;
	}

    /// <summary>
    /// Joins the parts with the platform separator, skipping null or empty parts after the first
    /// one written. For example, ("a", "", "b") gives a/b, and a leading empty part adds no
    /// separator. No parts at all give an empty string.
    /// </summary>
    public static string CombinePath(params string[] paths)
    {
        sb.Length = 0;
        if (paths != null && paths.Length > 0)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                if (sb.Length == 0)
                {
                    sb.Append(paths[i]);
                }
                else if (!string.IsNullOrEmpty(paths[i]))
                {
                    sb.Append(Path.DirectorySeparatorChar);
                    sb.Append(paths[i]);
                }
            }
        }
        return sb.ToString();
    }
	
	/// <summary>
	/// Get the real path of the given path.
	/// No matter whether the given path is in updateing path and streaming path.
	/// </summary>
	public static string GetResRealPath(string typeDir, string rPath, ResourceType rType)
	{
		string path  = string.Empty;

        string updatePath = CombinePath(ResourceUpdater.savePath, typeDir, rPath);

        updatePath = CheckLocalPathSeparator(updatePath);

        // The updated copy is used only if it exists and the streaming copy is not marked newer.
        // The streaming path is returned without separator normalisation or an existence check.
        if (File.Exists(updatePath) && !ResourceUpdater.Instance.streamingVersionNewer)
        {
            path = updatePath;
        }
        else
        {
            string streamingPath = CombinePath(ResourceUpdater.streamingPath, typeDir, rPath);

            path = streamingPath;
        }

		return path;
	}

	/// <summary>
	/// 按资源类型返回所存放的文件夹名
	/// </summary>
	/// <returns>The res type to directory.</returns>
	/// <param name="resource">Resource.</param>
	public static string GetResFolderName(Resource resource)
	{
		ResourceType rType = resource.type;
		if (ResourceManager.folderNameMap.ContainsKey(rType))
		{
			return ResourceManager.folderNameMap[rType];
		}
		else
		{
			// Types missing from folderNameMap throw.
			throw new UnityException("unknown resource type is required");
		}
	}
	
	public static string GetMainResFullPath(Resource resource)
	{
		string name = GetAssetBundleName(resource);

        string path = Path.Combine(GetResFolderName(resource), name);

		return GetResFullPath(path, resource);
	}
	
	public static string GetAssetBundleName(Resource resource)
	{
		// Bundle names are the resource name lower-cased plus .assetbundle; the Lua and config
		// packages always use fixed names.
		string assetbundleName = string.Format("{0}.assetbundle", resource.resName).ToLower();

        switch (resource.type)
        {
            case ResourceType.LuaPackage:
                assetbundleName = "lua.assetbundle";
                break;
            case ResourceType.ConfigPackage:
                assetbundleName = "config.assetbundle";
                break;
        }
		
		return assetbundleName;
	}
	
	/// <summary>
	/// 根据指定的相对路径和ResourceType生成一个可读取资源的绝对路径
	/// 在这个阶段对资源是内存原有版本还是外部升级版本不作探测
	/// </summary>
	public static string GetResOriginPath(string rPath, ResourceType rType)
	{
		string path = null;
		
		// Lua scripts and configs have their own folders; every other type resolves under the
		// android folder.
		switch (rType)
		{
		case ResourceType.LuaScript:
			path = GetResRealPath("Lua", rPath, rType);
			break;
		case ResourceType.Config:
			path = GetResRealPath("Config", rPath, rType);
			break;
		default:
			path = GetResRealPath("android", rPath, rType);
			break;
		}

		return path;
	}

    public static string GetDependencyPath(string assetbundleName, Resource resource)
    {
        string path = string.Empty;

        // Types not listed here return an empty string.
        switch (resource.type)
        {
            case ResourceType.Character:
            case ResourceType.Equipment:
            case ResourceType.WeaponAI:
            case ResourceType.Reward:
            case ResourceType.TreasureBox:
            case ResourceType.Animation:
                path = GetResFullPath(string.Format("character/dependencies/{0}", assetbundleName), resource);
                break;
            case ResourceType.UI:
            case ResourceType.Atlas:
            case ResourceType.UITexture:
            case ResourceType.UIEquipment:
            case ResourceType.StoreyMap:
                path = GetResFullPath(string.Format("ui/dependencies/{0}", assetbundleName), resource);
                break;
            case ResourceType.Scene:
                path = GetResFullPath(string.Format("scenes/{0}", assetbundleName), resource);
                break;
            case ResourceType.Effect:
                path = GetResFullPath(string.Format("effect/dependencies/{0}", assetbundleName), resource);
                break;
            case ResourceType.Common:
                path = GetResFullPath(string.Format("common/dependencies/{0}", assetbundleName), resource);
                break;
        }

        return path;
    }
	
	/// <summary>
	/// 返回指定的类型资源的绝对路径
	/// </summary>
	public static string GetResFullPath(string rPath, ResourceType rType)
	{
		// Picks the update or streaming path by type first, then adds the platform's URL scheme.
		return CheckLocalPathAvailable(GetResOriginPath(rPath, rType));
	}
	
	public static string GetResFullPath(string rPath, Resource resource)
	{
		return GetResFullPath(rPath, resource.type);
	}

    #endregion
}
