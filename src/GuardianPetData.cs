/*
 * Guardian pet record filled from a Lua table by From. It reads the ID, star level, stats and
 * owner-attack threshold, and the player attributes when present. It then links the local data for
 * the pet ID.
 */
using LuaInterface;

public class GuardianPetData
{
    public GuardianPetLocalData local { get; private set; }
    public int petID { get; private set; }
    public EncryptedInt starLevel { get; private set; }
    public EncryptedFloat maxHP { get; private set; }
    public EncryptedFloat attack { get; private set; }
    public EncryptedFloat defence { get; private set; }
    public EncryptedInt attOnOwnerAttTimes { get; private set; }
    public GuardianPetPlayerAttr playerAttr { get; private set; }

    public GuardianPetData()
    {
        // playerAttr is created here and only ever replaced through its own From, so it is never
        // null, even when the table has no playerAttr entry.
        playerAttr = new GuardianPetPlayerAttr();
    }

    public void From(LuaTable lt)
    {
        petID = CommonExtern.GetInt(lt, "petID");
        starLevel = CommonExtern.GetInt(lt, "starLevel");
        // The stats are read as integers and stored as EncryptedFloat values.
        maxHP = CommonExtern.GetInt(lt, "maxHP");
        attack = CommonExtern.GetInt(lt, "attack");
        defence = CommonExtern.GetInt(lt, "defence");
        attOnOwnerAttTimes = CommonExtern.GetIntLoosely(lt, "attOnOwnerAttTimes");

        LuaTable lt_playerAttr = lt["playerAttr"] as LuaTable;
        if (lt_playerAttr != null)
        {
            playerAttr.From(lt_playerAttr);
        }

        local = GuardianPetDataManager.GetPetLocalData(petID);
        // When no local entry matches the pet ID, an error is logged and local is left null.
        if (local == null)
        {
            DebugEx.LogErrorFormatted("Cannot find pet local data with pet ID [{0}]", petID);
        }
    }
}
