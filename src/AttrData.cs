/*
 * Fills a tag and a level-to-value map from a Lua table, keeping only keys that start with
 * "level".
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class AttrData {
    const string LEVEL_ROOT = "level";

	public string tag;
	public Dictionary<int, float> values = new Dictionary<int, float>();
	
	public AttrData(){}

	public void From(LuaTable lt) {
		tag = CommonExtern.GetString(lt, "tag");

		foreach (System.Collections.DictionaryEntry e in lt) {
			string key = Convert.ToString(e.Key);
			if (key.StartsWith(LEVEL_ROOT)) {
				// Replace strips every occurrence of "level", so "level12" maps to 12; a remainder
				// that is not a number makes Convert throw.
				int level = Convert.ToInt32(key.Replace(LEVEL_ROOT, string.Empty));
				float value = Convert.ToSingle(e.Value);
				values[level] = value;
			}
		}
	}
}
