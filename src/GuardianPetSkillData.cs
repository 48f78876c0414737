/*
 * Plain record of the skill level and buff name for a pet ID, filled from a Lua table by From.
 */
using LuaInterface;

public class GuardianPetSkillData
{
    public int petID;
    public int level;
    public string buffName;

    public void From(LuaTable lt)
    {
        petID = CommonExtern.GetInt(lt, "petID");
        level = CommonExtern.GetInt(lt, "level");
        buffName = CommonExtern.GetString(lt, "buffName");
    }
}
