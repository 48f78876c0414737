/*
 * Config row for a treasure box. A keyItemID of 0 makes HasKeyForTreasureBox return true without
 * checking inventory.
 */
using System;

using LuaInterface;

public class TreasureBoxData {
    public int treasureBoxID;
    public int keyItemID;
    public string prefab;

    public void From(LuaTable lt) {
        treasureBoxID = Convert.ToInt32(lt["treasureBoxID"]);
        keyItemID = Convert.ToInt32(lt["keyItemID"]);
        prefab = Convert.ToString(lt["prefab"]);
    }
}
