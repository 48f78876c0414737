/*
 * Configuration for a puppet NPC, read from a Lua table by the virtual From. Every property has a
 * private setter, so within this class only From assigns them, and subclass overrides reach them
 * only through base.From.
 */
using System;
using System.Text;
using System.Xml.Serialization;

using LuaInterface;
using System.Xml.Schema;

/// <summary>
/// PuppetNPC配置数据
/// </summary>
public class PuppetData {
    /// <summary>
    /// AI类型
    /// </summary>
    public string puppetType {
        get;
        private set;
    }

    /// <summary>
    /// NPC预制体资源名称
    /// </summary>
    public string prefab {
        get;
        private set;
    }

    /// <summary>
    /// NPC名称
    /// </summary>
    public string name {
        get;
        private set;
    }

    /// <summary>
    /// NPC血量
    /// </summary>
    public EncryptedFloat hpOfOwner {
        get;
        private set;
    }

    /// <summary>
    /// NPC攻击力
    /// </summary>
    public EncryptedFloat attackOfOwner {
        get;
        private set;
    }

    /// <summary>
    /// 权重
    /// </summary>
    public MonsterWeight weight {
        get;
        private set;
    }

    public virtual void From(LuaTable lt) {
        puppetType = CommonExtern.GetString(lt, "puppetType");
        prefab = CommonExtern.GetString(lt, "prefab");
        name = CommonExtern.GetString(lt, "name");
        hpOfOwner = (EncryptedFloat)CommonExtern.GetFloat(lt, "hpOfOwner");
        attackOfOwner = (EncryptedFloat)CommonExtern.GetFloat(lt, "attackOfOwner");
        // A missing or empty string leaves weight unchanged. A name that is not a MonsterWeight
        // member makes Enum.Parse throw, and the match is case-sensitive.
        string weightValue = CommonExtern.GetString(lt, "weight");
        if (!string.IsNullOrEmpty(weightValue)) {
            weight = (MonsterWeight)System.Enum.Parse(typeof(MonsterWeight), weightValue);
        }
    }
}
