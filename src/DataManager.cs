/*
 * Keeps two static string-keyed stores of Lua tables, one for table-type records and one for
 * array-type records, shared by the whole program until ClearAll. The same key may exist in both
 * stores; RemoveRecord deletes it from both. Null or empty keys are ignored by setters and make
 * getters return null.
 */
using LuaInterface;
using System.Collections.Generic;

public static class DataManager
{
	/// <summary>
	/// table-type record
	/// </summary>
	static Dictionary<string, LuaTable> database = new Dictionary<string, LuaTable>();

	/// <summary>
	/// array-type record
	/// </summary>
	static Dictionary<string, LuaTable> databaseArray = new Dictionary<string, LuaTable>();

	public static LuaTable GetRecord(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}
		if (database.ContainsKey(key))
		{
			return database[key];
		}
		return null;
	}

	public static void SetRecord(string key, LuaTable obj)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}

		// A null table is still stored after the warning, so a later get returns null for both a
		// stored null and a missing key.
		if (obj == null)
		{
			DebugEx.LogWarningFormatted("try to set a null record \"{0}\"", key);
		}

		if (database.ContainsKey(key))
		{
			database[key] = obj;
		}
		else
		{
			database.Add(key, obj);
		}
	}

	
	public static LuaTable GetRecordArray(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}
		if (databaseArray.ContainsKey(key))
		{
			return databaseArray[key];
		}
		return null;
	}
	
	public static void SetRecordArray(string key, LuaTable array)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		
		if (array == null)
		{
			DebugEx.LogWarningFormatted("try to set a null record \"{0}\"", key);
		}
		
		if (databaseArray.ContainsKey(key))
		{
			databaseArray[key] = array;
		}
		else
		{
			databaseArray.Add(key, array);
		}
	}

	public static void RemoveRecord(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		if (database.ContainsKey(key))
		{
			database.Remove(key);
		}
		if (databaseArray.ContainsKey(key))
		{
			databaseArray.Remove(key);
		}
	}

	public static void ClearAll()
	{
		database.Clear();
		databaseArray.Clear();
	}
}
