/*
 * Keeps Lua sources from the lua bundle in memory by name. Init stores each entry's content array
 * in a map, with a later duplicate name replacing an earlier one. It then tells the GameManager
 * that resources are ready. Lookups return those bytes, or null for an unknown name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0109 // remove warrning: new hides inherited member;

[Serializable]
public class LuaFileInfo
{
	public string fileName;

	public byte[] content;
}

public class LuaHolder : ScriptableObject
{
	public LuaFileInfo[] fileInfos;
}

public static class LuaLoader 
{
	private static LuaHolder luaHolder;
	
	private static Dictionary<string, byte[]> luaHolderMap = new Dictionary<string, byte[]>();
	
	public static void Init()
	{
		ResourceManager.Instance.LoadLuaBundle("lua", ResourceType.LuaPackage, (LuaHolder luaHolderData)=>{
			luaHolder = luaHolderData;

			for (int i = 0; i < luaHolder.fileInfos.Length; i++)
			{
				LuaFileInfo fileInfo = luaHolder.fileInfos[i];

				luaHolderMap[fileInfo.fileName] = fileInfo.content;
			}

            ZENVOVIO.GameManager gameManager = AppFacade.Instance.GetManager<ZENVOVIO.GameManager>("GameManager");
            gameManager.OnResourceInited();
		});
	}
	
	public static byte[] LoadFile(string fileName)
	{
		return LoadFileInLuaHolder(fileName);
	}
	
	public static byte[] LoadFileInLuaHolder(string fileName)
	{
		//去除.lua后缀
		if (fileName.EndsWith(".lua"))
		{
			int index = fileName.LastIndexOf('.');
			fileName = fileName.Substring(0, index);
		}
		// Names are normalised to map keys; for example, "ui/main.lua" loses its suffix and
		// becomes "ui.main".
		fileName = fileName.Replace(Path.AltDirectorySeparatorChar, '.');

		//返回Lua文件
		if (luaHolderMap.ContainsKey(fileName))
		{
			return luaHolderMap[fileName];
		}
		
		return null;
	}
}
#pragma warning restore 0109 // remove warrning: new hides inherited member;
