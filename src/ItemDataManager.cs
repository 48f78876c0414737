/*
 * Static item table. Init reads an array of Lua tables into ItemData records keyed by item ID, and
 * GetItemData looks them up, returning null for unknown IDs.
 */
using System.Collections.Generic;
using LuaInterface;

public class ItemData
{
    public int itemID;
    public string name;

    public void From(LuaTable lt)
    {
        itemID = CommonExtern.GetInt(lt, "itemID");
        name = CommonExtern.GetString(lt, "name");
    }
}

public class ItemDataManager
{
    static Dictionary<int, ItemData> itemDataMap = new Dictionary<int, ItemData>();

    public static void Init(LuaTable lt)
    {
        foreach (LuaTable itemData_lt in CommonExtern.GetArrayEnumerator<LuaTable>(lt))
        {
            ItemData itemData = new ItemData();
            itemData.From(itemData_lt);

            // The first record for an ID is kept, and later duplicates are logged and dropped.
            // Init adds to the existing map, so calling it a second time with the same data logs
            // every item as a duplicate.
            if (!itemDataMap.ContainsKey(itemData.itemID))
            {
                itemDataMap[itemData.itemID] = itemData;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated data for item [{0}]", itemData.itemID);
            }
        }
    }

    public static ItemData GetItemData(int itemID)
    {
        if (itemDataMap.ContainsKey(itemID))
        {
            return itemDataMap[itemID];
        }

        return null;
    }
}
