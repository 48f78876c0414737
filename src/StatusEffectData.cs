/// <summary>
/// Holds one status effect's tuning values, read from a Lua table. From is the only code here that
/// sets them, because every setter is private, and it reads each property from the key with the
/// same name through the CommonExtern getters. Numeric values are kept in the EncryptedFloat and
/// EncryptedInt wrappers, and readers cast them back to plain numbers. For example,
/// AttackAddOnEffects takes triggerRatio from here, and AttributeAdjustLogic takes
/// attributeOriginalValue, attributeTargetValue and limitValue. From is virtual, so a subclass can
/// read extra keys on top of these.
/// </summary>
public class StatusEffectData
{
    public string name { get; private set; }
    public int level { get; private set; }
    public int weaponType { get; private set; }
    public EncryptedFloat time { get; private set; }
    public EncryptedFloat logicCooldownTime { get; private set; }
    public EncryptedFloat logicDuration { get; private set; }
    public EncryptedFloat triggerRatio { get; private set; }
    public EncryptedInt maxTriggerTimes { get; private set; }
    public EncryptedFloat changeHP { get; private set; }
    public EncryptedFloat changeSP { get; private set; }
    public EncryptedFloat changeTP { get; private set; }
    public EncryptedFloat changeFury { get; private set; }
    public EncryptedFloat damageCounteraction { get; private set; }
    public EncryptedFloat hitBloodExtra { get; private set; }
    public EncryptedFloat attackEnhancement { get; private set; }
    public EncryptedFloat defenceEnhancement { get; private set; }
    public EncryptedFloat attackSpeedEnhancement { get; private set; }
    public EncryptedFloat critRatioEnhancement { get; private set; }
    public EncryptedFloat blockRatioEnhancement { get; private set; }
    public EncryptedFloat damResistEnhancement { get; private set; }
    public EncryptedFloat damResistEnhancement2 { get; private set; }
    public EncryptedFloat damBonusEnhancement { get; private set; }
    public EncryptedFloat backDamBonusEnhancement { get; private set; }
    public EncryptedFloat heavyDamBonusEnhancement { get; private set; }
    public EncryptedFloat moveSpeedEnhancement { get; private set; }
    public EncryptedFloat spRecoveryEnhancement { get; private set; }
    public EncryptedFloat tpRecoveryEnhancement { get; private set; }
    public EncryptedFloat parryDamResistEnhancement { get; private set; }
    public EncryptedFloat hpRecoveryBonusEnhancement { get; private set; }
    public EncryptedFloat buffDamBonusEnhancement { get; private set; }
    public EncryptedFloat dragonDamBonusEnhancement { get; private set; }
    public EncryptedFloat skillDamBonusEnhancement { get; private set; }
    public EncryptedFloat critDamEnhancement { get; private set; }
    public EncryptedFloat blockDamEnhancement { get; private set; }

    public EncryptedFloat attrConValueHP { get; private set; }
    public EncryptedFloat attrConValueSP { get; private set; }
    public EncryptedFloat attrConValueTP { get; private set; }
    public EncryptedFloat attrConValueFury { get; private set; }

    public EncryptedFloat attrActValueHP { get; private set; }
    public EncryptedFloat attrActValueSP { get; private set; }
    public EncryptedFloat attrActValueTP { get; private set; }
    public EncryptedFloat attrActValueFury { get; private set; }

    public EncryptedFloat attackEnhancementHero { get; private set; }
    public EncryptedFloat attackSpeedEnhancementHero { get; private set; }
    public EncryptedFloat moveSpeedEnhancementHero { get; private set; }

    public EncryptedFloat extraBuffTimeBonus { get; private set; }

    public EncryptedFloat attributeOriginalValue { get; private set; }
    public EncryptedFloat attributeTargetValue { get; private set; }
    public EncryptedFloat limitValue { get; private set; }

    public virtual void From(LuaInterface.LuaTable lt)
    {
        name = CommonExtern.GetString(lt, "name");
        level = CommonExtern.GetInt(lt, "level");
        weaponType = CommonExtern.GetInt(lt, "weaponType");
        time = CommonExtern.GetFloat(lt, "time");
        logicCooldownTime = CommonExtern.GetFloat(lt, "logicCooldownTime");
		logicDuration = CommonExtern.GetFloat(lt, "logicDuration");
        triggerRatio = CommonExtern.GetFloat(lt, "triggerRatio");
        maxTriggerTimes = CommonExtern.GetInt(lt, "maxTriggerTimes");
		changeHP = CommonExtern.GetFloat(lt, "changeHP");
		changeSP = CommonExtern.GetFloat(lt, "changeSP");
		changeTP = CommonExtern.GetFloat(lt, "changeTP");
		changeFury = CommonExtern.GetFloat(lt, "changeFury");
		damageCounteraction = CommonExtern.GetFloat(lt, "damageCounteraction");
		hitBloodExtra = CommonExtern.GetFloat(lt, "hitBloodExtra");
		attackEnhancement = CommonExtern.GetFloat(lt, "attackEnhancement");
		defenceEnhancement = CommonExtern.GetFloat(lt, "defenceEnhancement");
		attackSpeedEnhancement = CommonExtern.GetFloat(lt, "attackSpeedEnhancement");
		critRatioEnhancement = CommonExtern.GetFloat(lt, "critRatioEnhancement");
		blockRatioEnhancement = CommonExtern.GetFloat(lt, "blockRatioEnhancement");
		damResistEnhancement = CommonExtern.GetFloat(lt, "damResistEnhancement");
		damResistEnhancement2 = CommonExtern.GetFloat(lt, "damResistEnhancement2");
		damBonusEnhancement = CommonExtern.GetFloat(lt, "damBonusEnhancement");
		backDamBonusEnhancement = CommonExtern.GetFloat(lt, "backDamBonusEnhancement");
		heavyDamBonusEnhancement = CommonExtern.GetFloat(lt, "heavyDamBonusEnhancement");
		moveSpeedEnhancement = CommonExtern.GetFloat(lt, "moveSpeedEnhancement");
		spRecoveryEnhancement = CommonExtern.GetFloat(lt, "spRecoveryEnhancement");
		tpRecoveryEnhancement = CommonExtern.GetFloat(lt, "tpRecoveryEnhancement");
		parryDamResistEnhancement = CommonExtern.GetFloat(lt, "parryDamResistEnhancement");
        hpRecoveryBonusEnhancement = CommonExtern.GetFloat(lt, "hpRecoveryBonusEnhancement");
        buffDamBonusEnhancement = CommonExtern.GetFloat(lt, "buffDamBonusEnhancement");
        skillDamBonusEnhancement = CommonExtern.GetFloat(lt, "skillDamBonusEnhancement");
        dragonDamBonusEnhancement = CommonExtern.GetFloat(lt, "dragonDamBonusEnhancement");
		critDamEnhancement = CommonExtern.GetFloat(lt, "critDamEnhancement");
		blockDamEnhancement = CommonExtern.GetFloat(lt, "blockDamEnhancement");
		attrConValueHP = CommonExtern.GetFloat(lt, "attrConValueHP");
        attrConValueSP = CommonExtern.GetFloat(lt, "attrConValueSP");
        attrConValueTP = CommonExtern.GetFloat(lt, "attrConValueTP");
        attrConValueFury = CommonExtern.GetFloat(lt, "attrConValueFury");
		attrActValueHP = CommonExtern.GetFloat(lt, "attrActValueHP");
		attrActValueSP = CommonExtern.GetFloat(lt, "attrActValueSP");
		attrActValueTP = CommonExtern.GetFloat(lt, "attrActValueTP");
        attrActValueFury = CommonExtern.GetFloat(lt, "attrActValueFury");
        attackEnhancementHero = CommonExtern.GetFloat(lt, "attackEnhancementHero");
        attackSpeedEnhancementHero = CommonExtern.GetFloat(lt, "attackSpeedEnhancementHero");
        moveSpeedEnhancementHero = CommonExtern.GetFloat(lt, "moveSpeedEnhancementHero");
        extraBuffTimeBonus = CommonExtern.GetFloat(lt, "extraBuffTimeBonus");
		attributeOriginalValue = CommonExtern.GetFloat(lt, "attributeOriginalValue");
        attributeTargetValue = CommonExtern.GetFloat(lt, "attributeTargetValue");
        limitValue = CommonExtern.GetFloat(lt, "limitValue");
    }
}
