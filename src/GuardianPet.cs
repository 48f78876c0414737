/*
 * Companion character that follows a FightableCharacter owner, takes the owner's faction and team,
 * and attacks on its own after the owner lands enough skill attacks. Setup must be called with the
 * owner object before the pet acts. It places the pet around the owner, copies stats from the
 * guardian pet data when the owner is a Player, and subscribes to the owner's onAttacking event.
 * Each Update counts the owner's skill attacks, at most one per detect interval, and switches to
 * Attack once the threshold is met and an opponent is in range. It also shows or hides an effect
 * that mirrors whether the owner has the pet's buff.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GuardianPet : FightableCharacter
{
    /// <summary>
    /// Custom data
    /// </summary>
    [Serializable]
    public class CommandSetting
    {
        /// <summary>
        /// The sound played with a command, as a clip and its playback volume.
        /// </summary>
        [Serializable]
        public class AutoInfo
        {
            public FmodAudioClip audioClip;
            public float volume = 1.0f;
        }

        /// <summary>
        /// The command string the pet reacts to; when it is empty, OnEnable never subscribes to
        /// character commands.
        /// </summary>
        public string listenCommand;
        public BaseFX fxOnCommand;
        public AutoInfo audioOnCommand;
    }

    [Serializable]
    public class BuffSetting
    {
        public BaseFX fxOnBuffAvailable;
    }


    /// <summary>
    /// Inner members
    /// </summary>
    public GuardianPetPointProvider bornPoint;
    public GuardianPet.CommandSetting commandSetting;
    public GuardianPet.BuffSetting buffSetting;

    /// <summary>
    /// Set by OnOwnerAttacking when the owner makes a skill attack, and cleared when
    /// UpdateOwnerAttackTimes counts it.
    /// </summary>
    private bool isOwnerAttacked = false;
    /// <summary>
    /// The earliest Time.time at which another owner attack may be counted; the starting value 0
    /// lets the first attack count at once.
    /// </summary>
    private float nextAttDetectTime = 0;


    /// <summary>
    /// Override properties
    /// </summary>
    public override Faction faction { get { return owner ? owner.faction : base.faction; } }
    public override int characterTeam { get { return owner ? owner.characterTeam : base.characterTeam; } }
    public override bool interactive { get { return false; } }
    public override bool toughnessAffected { get { return true; } }


    /// <summary>
    /// Inner properties
    /// </summary>
    public FightableCharacter owner { get; private set; }
    public GuardianPetData petData { get; private set; }
    /// <summary>
    /// The number of owner skill attacks counted since Setup, the last enable or the pet's last
    /// pre-attack. TryAttack compares it with petData.attOnOwnerAttTimes.
    /// </summary>
    public int ownerAttackTimes { get; private set; }


    /// <summary>
    /// Override methods
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // State and position sync are off by default; TryAttack turns state sync on only around
        // its own switch into Attack.
        syncAgent.enableStateSync = false;
        syncAgent.enablePosSync = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The counters are reset on every enable, so a reused pet starts counting owner attacks
        // from zero.
        ownerAttackTimes = 0;
        isOwnerAttacked = false;
        nextAttDetectTime = 0;

        if (!string.IsNullOrEmpty(commandSetting.listenCommand))
        {
            onCharacterCommand += OnCommand;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (!string.IsNullOrEmpty(commandSetting.listenCommand))
        {
            onCharacterCommand -= OnCommand;
        }
    }

    protected override void OnDestroy()
    {
        // Undoes what Setup registered: the character manager entry and the owner's onAttacking
        // listener.
        CharacterManager.RemoveCharacter(gameObject);

        if (owner)
        {
            owner.onAttacking -= OnOwnerAttacking;
        }

        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();

        ListenOwnerBuff();
        TryAttack();
    }

    protected override bool ChangeStateHandler(AIBehavior.BaseState curState, AIBehavior.BaseState newState, out AIBehavior.BaseState finalState)
    {
        // Every transition request gets false and a null final state, whatever the current and new
        // states are.
        finalState = null;
        return false;
    }

    /// <summary>
    /// Inner methods
    /// </summary>
    public void Setup(GameObject ownerObj)
    {
        // If the owner object has no FightableCharacter, the method logs an error and returns
        // early, leaving the pet unplaced and unsubscribed.
        owner = ownerObj.GetComponent<FightableCharacter>();
        if (owner == null)
        {
            DebugEx.LogErrorFormatted("Cannot find {0} for {1} from its owner object [{2}]", typeof(FightableCharacter), GetType(), ownerObj.name);
            return;
        }

        // The point provider must know the owner before ResetPosition can read its transform.
        bornPoint.Setup(this, owner);
        ResetPosition();

        Player player = owner as Player;
        if (player)
        {
            // petData is assigned only for a Player owner; for any other owner it keeps its
            // earlier value and the stat copy below runs only when it is set.
            petData = player.playerData.currentGuardianPetData;
            // The player ID is appended to the object name, e.g. an ID of 7 turns the name Pet
            // into Pet7.
            name += Convert.ToString(player.playerData.playerID);
        }
        // Registers the pet as the owner's subordinate and starts listening for the owner's
        // attacks; OnDestroy removes the listener.
        owner.AddSubordinate(this);
        owner.onAttacking += OnOwnerAttacking;

        ownerAttackTimes = 0;

        if (petData != null)
        {
            maxHP = petData.maxHP;
            attack = petData.attack;
            defence = petData.defence;
            // Current HP starts full at the data's max HP.
            curHP = petData.maxHP;
        }

        CharacterManager.AddCharacter(gameObject, true);
    }

    public void ResetPosition()
    {
        // Must run after bornPoint.Setup, because targetTr is only assigned there.
        transform.position = bornPoint.targetTr.position + bornPoint.CalcPoint();
    }

    public override void OnPreAttack(PreAttackContext context)
    {
        base.OnPreAttack(context);
        // Each pre-attack resets the owner attack count, so a full new round of owner attacks is
        // needed before TryAttack fires again.
        ownerAttackTimes = 0;
    }

    public override bool TryGetSkillDetailByStateName(string stateName, int weaponSlot, int attackIndex, ref SkillDetail detail)
    {
        // Falls back to the base lookup when the state is not Attack, the pet has no data, or no
        // basic skill data exists for the skill.
        SkillInitiativeData skillData = GetSkillInitiativeDataByStateName(stateName);
        if (skillData == null)
        {
            return base.TryGetSkillDetailByStateName(stateName, weaponSlot, attackIndex, ref detail);
        }

        SkillBasicData basicData = SkillDataManager.GetSkillBasicData(skillData.skillID);
        if (basicData == null)
        {
            return base.TryGetSkillDetailByStateName(stateName, weaponSlot, attackIndex, ref detail);
        }

        // detail is passed by reference and may still hold an earlier skill, so it is cleared
        // before being filled.
        detail.Reset();

        detail.attackType = basicData.attackType;
        detail.attackSkillType = basicData.attackSkillType;

        // Projectile values are picked by attack index, so each hit of a multi-hit skill can have
        // its own damage, efficiency and effect.
        detail.projectileTPDamage = skillData.projectileTPDamages.GetValueByIndex<EncryptedFloat>(attackIndex);
        detail.projectileEfficiency = skillData.projectileEfficiencies.GetValueByIndex<EncryptedFloat>(attackIndex);
        detail.projectileEffectID = skillData.projectileEffectIDs.GetValueByIndex<EncryptedInt>(attackIndex);

        detail.critRatio = skillData.critRatio;
        detail.critDamBonus = skillData.critDamBonus;

        detail.buffAgainstBonusEffects.AddRange(skillData.statusEffectAgainstBonusEffects);

        return true;
    }

    public override bool GenerateStatusEffectByStateName(string stateName, int weaponSlot, int prevFrame, int curFrame, Character _owner, NextSkillEnhancement enh = null)
    {
        SkillInitiativeData skillData = GetSkillInitiativeDataByStateName(stateName);
        if (skillData == null)
        {
            return false;
        }

        bool generated = false;
        // When the pet itself is passed as owner, the buff goes to the pet's owner instead.
        Character owner = (_owner == this) ? this.owner : _owner;

        for (int i = 0; i < skillData.statusEffects.Count; ++i)
        {
            StatusEffectInfo effectInfo = skillData.statusEffects[i];
            // An effect fires only when its startFrame lies in (prevFrame, curFrame]. For example,
            // startFrame 10 fires for a step from 9 to 12 but not again for 12 to 15.
            if (curFrame >= effectInfo.startFrame && prevFrame < effectInfo.startFrame)
            {
                if (!string.IsNullOrEmpty(effectInfo.effectName))
                {
                    owner.AddBuff(effectInfo.effectName, skillData.level, StatusEffectNameSpace.BuffType.None, gameObject);
                    generated = true;
                }
                else
                {
                    DebugEx.LogErrorFormatted("Tring to generate status effect for [{0}] of [{1}] with empty status effect name.", stateName, gameObject.name);
                }
            }
        }

        return generated;
    }

    public override void RemoveStatusEffectByStateName(string stateName, int weaponSlot, int prevFrame, Character _owner)
    {
        SkillInitiativeData skillData = GetSkillInitiativeDataByStateName(stateName);
        if (skillData == null)
        {
            return;
        }

        Character owner = (_owner == this) ? this.owner : _owner;

        for (int i = 0; i < skillData.statusEffects.Count; ++i)
        {
            StatusEffectInfo effectInfo = skillData.statusEffects[i];
            // Only effects marked autoRemove that had already started by prevFrame are removed.
            if (effectInfo.autoRemove && prevFrame >= effectInfo.startFrame && !string.IsNullOrEmpty(effectInfo.effectName))
            {
                owner.RemoveStatusEffect(effectInfo.effectName);
            }
        }
    }


    /// <summary>
    /// Inner methods
    /// </summary>
    private SkillInitiativeData GetSkillInitiativeDataByStateName(string stateName)
    {
        // Only the Attack state has pet skill data. The skill is found from the pet's base skill
        // ID at its star level.
        if (petData == null || stateName != "Attack")
        {
            return null;
        }

        return SkillDataManager.GetSkillInitiativeData(petData.local.baseSkillID, petData.starLevel);
    }

    private void TryAttack()
    {
        if (!Singleton<BattleManager>.Instance.IsInBattleStage())
        {
            return;
        }

        if (petData == null)
        {
            return;
        }

        // Owner attacks are counted first, so an attack counted this frame can already reach the
        // threshold.
        UpdateOwnerAttackTimes();
        if (ownerAttackTimes < petData.attOnOwnerAttTimes)
        {
            return;
        }

        // The opponent search is centred on the owner, not the pet, and uses the pet's attack
        // radius.
        if (FactionManager.Instance.FindOpponent(owner, petData.local.attRadius))
        {
            // State sync is enabled only for this switch into Attack and turned off right after,
            // keeping the default set in Awake.
            syncAgent.enableStateSync = true;
            ChangeStateByName("Attack");
            syncAgent.enableStateSync = false;
        }
    }

    private void UpdateOwnerAttackTimes()
    {
        // Counts at most one owner attack per attDetectInterval. With an interval of 1, attacks at
        // 0, 0.2 and 0.4 seconds count once at once. The flag set by the later attacks stays
        // pending and adds one more at 1 second.
        if (isOwnerAttacked && Time.time >= nextAttDetectTime)
        {
            ++ownerAttackTimes;
            isOwnerAttacked = false;
            nextAttDetectTime = Time.time + petData.local.attDetectInterval;
        }
    }

    private void OnOwnerAttacking(FightContext context)
    {
        // Only skill attacks made while the pet is active set the flag; other attack types are
        // ignored.
        if (gameObject.activeSelf && context.attackType == AttackType.SkillAttack)
        {
            isOwnerAttacked = true;
        }
    }

    private void OnCommand(string cmd)
    {
        // When the command matches exactly, the command's effect and sound play on the pet.
        if (cmd == commandSetting.listenCommand)
        {
            FXManager.Instance.Play(commandSetting.fxOnCommand.ExportFXInfo(gameObject));
            CommandSetting.AutoInfo autoInfo = commandSetting.audioOnCommand;
            SoundManager.Instance.PlaySound(gameObject, autoInfo.audioClip, autoInfo.volume, 0, 0);
        }
    }

    private void ListenOwnerBuff()
    {
        if (!Singleton<BattleManager>.Instance.isBattleStarted)
        {
            return;
        }

        // Skipped when there is no owner or when the owner's sync agent reports isSlave.
        if (!owner || owner.syncAgent.isSlave)
        {
            return;
        }

        // Without a buff name there is no buff effect to mirror.
        if (string.IsNullOrEmpty(petData.playerAttr.buffName))
        {
            return;
        }

        if (owner.IsBuffAvailable(petData.playerAttr.buffName))
        {
            PlayBuffFX();
        }
        else
        {
            StopBuffFX();
        }
    }

    private void PlayBuffFX()
    {
        BaseFX fx = buffSetting.fxOnBuffAvailable;
        // isPlaying is set before the effect is requested, so calls made before the callback runs
        // do not request a second instance.
        if (!fx.isPlaying)
        {
            fx.isPlaying = true;
            FXManager.Instance.Play(fx.ExportFXInfo(gameObject), delegate(GameObject fxInstance)
            {
                // If StopBuffFX has already cleared isPlaying when the instance arrives, the late
                // instance is stopped instead of kept.
                if (fx.isPlaying)
                {
                    fx.fxInstance = fxInstance;
                }
                else
                {
                    FXManager.Instance.Stop(fxInstance);
                }
            });
        }
    }

    private void StopBuffFX()
    {
        BaseFX fx = buffSetting.fxOnBuffAvailable;
        if (fx.isPlaying)
        {
            // The instance is stopped only if one has already been delivered by the play callback.
            if (fx.fxInstance)
            {
                FXManager.Instance.Stop(fx.fxInstance);
            }

            fx.Reset();
        }
    }

    public void OnRiding(bool isRiding)
    {
        // Mounting hides the buff effect. Dismounting does nothing here, and a later Update may
        // show the effect again.
        if (isRiding)
        {
            StopBuffFX();
        }
    }
}
