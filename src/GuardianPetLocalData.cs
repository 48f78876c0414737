/*
 * Per-pet configuration read from a Lua table. It holds the prefabs, the base and riding skill
 * IDs, the attack radius and detect interval used by GuardianPet, a riding attack radius, and an
 * offset for the character info display.
 */
using LuaInterface;

public class GuardianPetLocalData
{
    public int petID { get; private set; }
    public string prefab { get; private set; }
    public EncryptedInt baseSkillID { get; private set; }
    public EncryptedInt ridingSkillID { get; private set; }
    public string ridePrefab { get; private set; }
    /// <summary>
    /// In GuardianPet, attRadius is the opponent search radius around the owner, and
    /// attDetectInterval is the minimum time in seconds between counted owner attacks.
    /// </summary>
    public EncryptedFloat attRadius { get; private set; }
    public EncryptedFloat attDetectInterval { get; private set; }
    public EncryptedFloat ridingAttRadius { get; private set; }
    public float charInfoOffset { get; private set; }

    public void From(LuaTable lt)
    {
        petID = CommonExtern.GetInt(lt, "petID");
        prefab = CommonExtern.GetString(lt, "prefab");
        baseSkillID = CommonExtern.GetInt(lt, "baseSkillID");
        ridingSkillID = CommonExtern.GetInt(lt, "ridingSkillID");
        ridePrefab = CommonExtern.GetString(lt, "ridePrefab");
        attRadius = CommonExtern.GetFloat(lt, "attRadius");
        attDetectInterval = CommonExtern.GetFloat(lt, "attDetectInterval");
        ridingAttRadius = CommonExtern.GetFloat(lt, "ridingAttRadius");
        charInfoOffset = CommonExtern.GetFloat(lt, "charInfoOffset");
    }
}
