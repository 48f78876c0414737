/*
 * Holds the game's configuration texts in memory and hands them out by file name. Init loads a
 * config bundle, XORs every file's bytes with encryKey, and decodes them as UTF-8 into a
 * name-to-text map. For CSV files it also parses a Lua table once, up front. The Load methods then
 * read those maps and call their callback synchronously. The component makes itself a
 * scene-persistent singleton in Awake, feeds localization text to Localization through a stored
 * byte array, and can fetch config files by path through WWW, either in a coroutine or
 * synchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using LuaInterface;
using SimpleJson;

#pragma warning disable 0414
public class ConfigLoader : MonoBehaviour
{
	/// <summary>
	/// 配置文件编码的密钥
	/// </summary>
	public const byte encryKey = 88;

	/// <summary>
	/// 全部配置的清单文件
	/// </summary>
	private static JsonObject configCataLog;

	/// <summary>
	/// Bundle data kept after Init has decoded it.
	/// </summary>
	private static ConfigHolder configHolder;
	/// <summary>
	/// Maps file name to decoded text and is filled by Init; a repeated file name keeps the last
	/// entry.
	/// </summary>
	private static Dictionary<string, string> configHolderMap = new Dictionary<string, string>();
	/// <summary>
	/// Only CSV files that parsed without error get an entry here.
	/// </summary>
	private static Dictionary<string, LuaTable> configCSVLuaTableMap = new Dictionary<string, LuaTable>();
	/// <summary>
	/// GetFile throws while this or the catalog is null.
	/// </summary>
	private static byte[] data = null;
	private static byte[] localizationData = null;
	private static ConfigLoader _instance;
	
	public static ConfigLoader Instance
	{
		get
		{
            // Throws instead of returning null when Awake has not run or the object no longer
            // exists.
            if (_instance == null)
			{
                throw new Exception("config loader is not started or deleted");
			}
			return _instance;
		}
	}

	/// <summary>
	/// 初始化
	/// </summary>
	void Awake ()
	{
		// The object survives scene loads, and the most recent Awake becomes the instance.
		DontDestroyOnLoad(this.gameObject);
		_instance = this;
	}

	/// <summary>
	/// The path is ignored; Localization always gets the bytes last stored by LoadLocalization.
	/// </summary>
	private static byte[] LoadLocalizationFunc(string path)
	{
		return localizationData;
	}

	public static void LoadLocalization(string data)
	{
		localizationData = Encoding.UTF8.GetBytes(data);
		// The flag is reset and the load function swapped before the language is assigned, so that
		// assignment is served by LoadLocalizationFunc with the new bytes.
		Localization.localizationHasBeenSet = false;
		Localization.loadFunction = LoadLocalizationFunc;
		Localization.language = "Localization";
	}

    public static void Init(Action loaded)
    {
        //载入清单文件
        ResourceManager.Instance.LoadConfigBundle("config", ResourceType.ConfigPackage, (ConfigHolder configHolderData) =>
            {
                configHolder = configHolderData;
                for (int i = 0; i < configHolder.fileInfos.Length; i++)
                {
                    ConfigFileInfo fileInfo = configHolder.fileInfos[i];
                    int contentLength = fileInfo.content.Length;
                    // The content is copied before the XOR so the holder's stored bytes stay
                    // encoded. XOR with the same key both encodes and decodes: since 88 is 0x58, a
                    // byte 0x58 becomes 0x00 and goes back to 0x58 on a second pass.
                    byte[] cont = new byte[contentLength];
                    Array.Copy(fileInfo.content, cont, contentLength);
                    for (int j = 0; j < cont.Length; j++)
                    {
                        cont[j] = (byte)(cont[j] ^ encryKey);
                    }
                    configHolderMap[fileInfo.fileName] = Encoding.UTF8.GetString(cont);
                    // CSV files are parsed into Lua once, here. On a parse error the error is
                    // logged and the text stays in configHolderMap, and LoadCSVFileInLua later
                    // gets null for that name.
                    if (fileInfo.fileType == ConfigFileType.Csv)
                    {
                        string fileText = configHolderMap[fileInfo.fileName];
                        try
                        {
                            LuaTable luaTable = CSVParser.ParseInLua(fileText);
                            configCSVLuaTableMap[fileInfo.fileName] = luaTable;
                        }
                        catch (Exception ex)
                        {
                            LuaTable luaTable = UtilEx.NewLuaTable();
                            DebugEx.LogErrorFormatted("config: {0} is incorrect! {1}", fileInfo.fileName, ex.ToString());
                        }
                    }
                }
                // Runs only after every file has been decoded.
                if (loaded != null)
                {
                    loaded();
                }
            });
    }

	/// <summary>
	/// 读取文件
	/// </summary>
	/// <param name="fileName"> 文件名 </param>
	public void LoadJsonFile(string fileName, Action<JsonObject> loaded)
	{
        // The overload picks T. If the JSON's top level is not that type, the cast fails, the
        // error is logged and loaded is not called.
        LoadJsonFileImpl(fileName, loaded);
	}

    public void LoadJsonFile(string fileName, Action<JsonArray> loaded)
    {
        LoadJsonFileImpl(fileName, loaded);
    }

    private void LoadJsonFileImpl<T>(string fileName, Action<T> loaded)
    {
        Action<string> readConfig = delegate(string text)
        {
            try
            {
                // An unknown file name yields an empty string, so text[0] throws and the error is
                // logged instead. A leading character with either of these two values is removed
                // before parsing.
                if (text[0] == 65279 || text[0] == 65534)
                {
                    text = text.Substring(1);
                }
                T configTable = (T)SimpleJson.SimpleJson.DeserializeObject(text);
                CommonExtern.SafeCall(loaded, configTable);
            }
            catch (Exception ex)
            {
                DebugEx.LogErrorFormatted("config:{0}.json is incorrect! {1}", fileName, ex);
            }
        };
        // Everything runs before this method returns; the callback is not deferred.
        string configContent = GetConfigFileContent(fileName);
        readConfig(configContent);
    }

    public void LoadCSVFileInJson(string fileName, System.Action<JsonArray> loaded)
    {
        LoadCSVFile(fileName, delegate(string text)
            {
                JsonArray configTable;
                try
                {
                    // loaded is called only after a successful parse. An exception thrown inside
                    // loaded is also caught and logged as an incorrect CSV.
                    configTable = CSVParser.ParseInJson(text);
                    loaded(configTable);
                }
                catch (Exception ex)
                {
                    configTable = new JsonArray();
                    DebugEx.LogErrorFormatted("config: {0}.csv is incorrect! {1}", fileName, ex.ToString());
                }
            });
    }

    public void LoadCSVFileInLua(string fileName, System.Action<LuaTable> loaded)
    {
        // Gives loaded null when the file is unknown or failed to parse in Init.
        LuaTable configTable = GetConfigCSVLuaTable(fileName);
        loaded(configTable);
    }

    private void LoadCSVFile(string fileName, System.Action<string> loaded)
    {
        string fileContent = GetConfigFileContent(fileName);
        loaded(fileContent);
    }

    public void LoadTxtFile(string fileName, System.Action<string> loaded)
    {
        string fileContent = GetConfigFileContent(fileName);
        loaded(fileContent);
    }
	
	/// <summary>
	/// 读取配置文件，并给予配置文件按值返回的功能
	/// </summary>
	/// <param name="fileName"></param>
	/// <returns></returns>
	private static string GetConfigFileContent(string fileName)
	{
        // Checks ContainsKey first, so an unknown name gives LoadCSVFile, LoadTxtFile and the JSON
        // loaders an empty string instead of an exception.
        if (configHolderMap.ContainsKey(fileName))
            return configHolderMap[fileName];
        return string.Empty;
	}

    private static LuaTable GetConfigCSVLuaTable(string fileName)
    {
        if (configCSVLuaTableMap.ContainsKey(fileName))
            return configCSVLuaTableMap[fileName];
        return null;
    }
	/// <summary>
	/// 通过清单文件和数据文件读取文件并返回字符串
	/// </summary>
	/// <param name="fileName"></param>
	/// <returns></returns>
	private static string GetFile(string fileName)
	{
        // Reads a file from a packed blob. The dotted name walks nested catalog objects, e.g.
        // "ui.main" reads catalog["ui"]["main"]["file_info"]. Its start_pos and file_length select
        // the bytes in data, which are then XOR-decoded with encryKey.
        if (configCataLog == null || data == null)
        {
            throw new Exception("Config data is not init completed!");
        }
		
		//读取清单文件
		JsonObject cataLog = configCataLog;
		//根据名字取出对应配置文档信息
		string[] arrStr = fileName.Split('.');
		foreach (string str in arrStr)
		{
			// A missing name part throws, and the message gives the full file name.
			if (cataLog.ContainsKey(str))
			{
				cataLog = cataLog[str] as JsonObject;
			}
			else
			{
				throw new UnityException("not found config file:" + fileName);
			}
		}
		//载入文件
		cataLog = cataLog["file_info"] as JsonObject;
		object startval = cataLog["start_pos"];
		object lenval = cataLog["file_length"];
		int startPos = Convert.ToInt32(startval);
		int fileLen = Convert.ToInt32(lenval);
		
		// Bounds check before copying: with start 100 and length 50, data must hold at least 150
		// bytes.
		if (data.Length < startPos + fileLen)
		{
			string str = string.Format("lua:{0}, {1}-{2}, out of range", fileName, startPos, fileLen);
			throw new UnityException(str);
		}
		
		byte[] content = new byte[fileLen];
		
		Array.Copy(data, startPos, content, 0, fileLen);
		for (int i = 0; i < content.Length; i++)
		{
			content[i] = (byte)(content[i] ^ encryKey);
		}
		
		return Encoding.UTF8.GetString(content);
	}
	
	/// <summary>
	/// 以文件路径读取配置文件
	/// </summary>
	private IEnumerator LoadConfigText(string fpath, Action<string> func)
	{
		WWW www = new WWW(fpath);
		yield return www;
		// On error the callback still runs, with an empty string.
		if (string.IsNullOrEmpty(www.error))
		{
			func(www.text);
		}
		else
		{
			DebugEx.LogError (www.error);
			func(string.Empty);
		}
	}

    private void GetConfigFileText(string configName, string extention, Action<string> func)
    {
        // A dotted name becomes a path. For example, "ui.main" with extension "json" becomes
        // ui/main.json using the platform separator. That path is resolved as a Config resource
        // and given a local file URL before the coroutine loads it.
        string filePathName = configName;
        string[] parts = configName.Split('.');
        if (parts != null && parts.Length > 1)
        {
            filePathName = ResourcePathUtil.CombinePath(parts);
        }
        string filepath = ResourcePathUtil.GetResFullPath(string.Format("{0}.{1}", filePathName, extention), ResourceType.Config);
        StartCoroutine(LoadConfigText(filepath, func));
    }
	
	/// <summary>
	/// 以配置名同步读取文件
	/// </summary>
	public static string LoadConfigTextSync(string configName, string extention)
	{
		// Builds the path the same way as GetConfigFileText but returns the text instead of
		// calling back; a failed load logs the error and returns an empty string.
		var filePathName = configName;
		var parts = configName.Split('.');
		if (parts != null && parts.Length > 1)
		{
			filePathName = ResourcePathUtil.CombinePath(parts);
		}
		string filepath = ResourcePathUtil.GetResFullPath(string.Format("{0}.{1}", filePathName, extention), ResourceType.Config);
		WWW www = new WWW(filepath);
		CommonExtern.LoadWWWSync(www);
		if (string.IsNullOrEmpty(www.error))
		{
			return www.text;
		}
		else
		{
			Debug.LogError(www.error);
			return string.Empty;
		}
	}
}
#pragma warning restore 0414
