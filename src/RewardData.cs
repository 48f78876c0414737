/*
 * Config row for a reward, read field by field from a Lua table. RewardManager keys these rows by
 * rewardID and writes guid per drop.
 */
using LuaInterface;
using System;

public class RewardData
{
    public int rewardID;
    public string prefab;
    public int itemID;

    /// 客户端运行时的ID，拾取接口参数
    public int guid;

    public void From(LuaTable lt)
    {
        rewardID = Convert.ToInt32(lt["rewardID"]);
        prefab = Convert.ToString(lt["prefab"]);
        itemID = Convert.ToInt32(lt["itemID"]);
        guid = Convert.ToInt32(lt["guid"]);
    }
}
