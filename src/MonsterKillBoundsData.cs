/*
 * Holds monster kill bonus settings: a slaughter rule (duration, killCount) and an instant kill
 * rule (percentageOfHP). RewardManager.InitMonsterKillBonus fills them from a Lua table.
 */
using LuaInterface;


public class MonsterKillBoundsData {
    public class SlaughterData {
        public float duration;
        public int killCount;

        public void From(LuaTable lt) {
            duration = CommonExtern.GetFloat(lt, "duration");
            killCount = CommonExtern.GetInt(lt, "killCount");
        }
    }

    public class InstantKillData {
        public float percentageOfHP;

        public void From(LuaTable lt) {
            percentageOfHP = CommonExtern.GetFloat(lt, "percentageOfHP");
        }
    }

    public SlaughterData slaughterData = new SlaughterData();
    public InstantKillData instantKillData = new InstantKillData();

    /// <summary>
    /// Both sub-tables are optional. A missing key leaves that part at its default or at previously
    /// loaded values.
    /// </summary>
    public void From(LuaTable lt) {
        LuaTable child;
        if (lt.TryGetValue("slaughter", out child)) {
            slaughterData.From(child);
        }
        if (lt.TryGetValue("instantKill", out child)) {
            instantKillData.From(child);
        }
    }
}
