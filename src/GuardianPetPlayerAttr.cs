/*
 * Pet attributes that apply to the player: a buff name and level, riding bonuses to speed and
 * damage resistance, and a riding battle time. All of them are read with the loose getters.
 */
using LuaInterface;

public class GuardianPetPlayerAttr
{
    public string buffName { get; private set; }
    public EncryptedInt buffLevel { get; private set; }
    public EncryptedFloat ridingSpeedBonus { get; private set; }
    public EncryptedFloat ridingDamResistBonus { get; private set; }
    public EncryptedFloat ridingBattleTime { get; private set; }

    public void From(LuaTable lt)
    {
        // GuardianPet treats a null or empty buffName as having no buff effect to show.
        buffName = CommonExtern.GetStringLoosely(lt, "buffName");
        buffLevel = CommonExtern.GetIntLoosely(lt, "buffLevel");
        ridingSpeedBonus = CommonExtern.GetFloatLoosely(lt, "ridingSpeedBonus");
        ridingDamResistBonus = CommonExtern.GetFloatLoosely(lt, "ridingDamResistBonus");
        ridingBattleTime = CommonExtern.GetFloatLoosely(lt, "ridingBattleTime");
    }
}
