/*
 * Turns battle key presses into skill states: dodge, fury, one of four equipped skill slots, or
 * the basic attack. Each is gated by an animation frame and a transition mask. Evaluate picks a
 * skill, with optional ID remapping and a limited-skill mask, and checks its SP and fury. The
 * transition then rechecks, charges SP scaled by buffs, spends fury and switches state, passing
 * the slot index through one static InitParam.
 */
using UnityEngine;
using FSMDefinition;

public class SkillTrigger : PlayerBaseTrigger
{
    [System.Flags]
    public enum TransitionMask
    {
        Dodge  = 0x01 << 0,
        Attack = 0x01 << 1,
        Skill  = 0x01 << 2,
        Fury   = 0x01 << 3,
    }

    [System.Flags]
    public enum SkillMask
    {
        InvincibleSkill  = 0x01 << 0,
    }

    [System.Serializable]
    public class SkillTransform  
    {
        public int fromSkillID;
        public int toSkillID;
    }

    public int dodgeFrame = 0;
    public int furyFrame = 0;
    public int attackFrame = 0;
    public int skillFrame = 0;

    public GameConsts.AttackStateID attackState = GameConsts.AttackStateID.Attack01;

    [EnumFlag]
    public TransitionMask transitionMask = (TransitionMask)0xFFFF;

    [EnumFlag]
    public SkillMask limitedSkillMask = 0;

    public SkillTransform[] skillTransfroms;

    public SkillInitiativeData attackSkillData { get; private set; }
    private SkillInitiativeData changeToSkill;
    private int changeToSkillSlot;

    private static BattleKeyType[] SKILL_KEYS = new BattleKeyType[] { BattleKeyType.Skill1, BattleKeyType.Skill2, BattleKeyType.Skill3, BattleKeyType.Skill4 };
    /// <summary>
    /// Static, so all instances share this InitParam; only intParam is written before each state
    /// change.
    /// </summary>
    private static AIBehavior.BaseState.InitParam skillInitParam = new AIBehavior.BaseState.InitParam();

    protected override void Init(AIBehavior.AIBehaviors fsm)
    {
        base.Init(fsm);

        if (player)
        {
            // The basic attack skill is resolved once at Init, so it does not follow later changes
            // to the player.
            attackSkillData = SkillDataManager.GetAttackSkillData((int)attackState, player);
        }
    }

    protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
    {
        if (!base.Evaluate(fsm))
            return false;

        if (!player.isSelf || player.locked)
            return false;

        if (!TryGetChangeToSkill(fsm))
            return false;

        return CheckSkillRequirement(changeToSkill);
    }

    protected override void ChangeToTransitionState(AIBehavior.AIBehaviors fsm)
    {
        if (!CheckSkillRequirement(changeToSkill))
            return;

        AIBehavior.BaseState state = fsm.GetStateByName(changeToSkill.stateName);

        if (state != null)
        {
            if (!player.ContainsStatus(CharacterStatusMask.IgnoreSPConsumption))
            {
                // The ratio starts at 1 plus the next-skill bonus, and each active discount buff
                // adds to it, never going below 0. Example: a bonus of -0.2 gives 0.8, and a buff
                // of -0.3 gives 0.5.
                float spCostRatio = Mathf.Max(0f, 1f + player.nextSkillEnhancement.spCostBonus);

                if (changeToSkill.spDiscount != null && changeToSkill.spDiscount.Count > 0)
                {
                    for (int i = 0; i < changeToSkill.spDiscount.Count; ++i)
                    {
                        if (player.ContainsStatusEffect(changeToSkill.spDiscount[i].buffName))
                        {
                            spCostRatio = Mathf.Max(0f, spCostRatio + changeToSkill.spDiscount[i].spCost);
                        }
                    }
                }

                float spCost = (int)changeToSkill.spRequirement * spCostRatio;
                float spCostBonus = player.maxSP * changeToSkill.spRequirementBonus * spCostRatio;

                // Example: a flat 40 and 200 max SP with a bonus of 0.05 at ratio 0.5 give 20 + 5
                // = 25.
                spCost += spCostBonus;

                player.ChangeSP(-spCost, ChangeStatus.RecSPCommon);
            }

            // Fury is spent even when SP consumption is ignored.
            player.ChangeFuryValue(-(int)changeToSkill.furyRequirement);

            player.OnCastSkill(changeToSkill, true);

            skillInitParam.intParam = changeToSkillSlot;

            fsm.ChangeActiveState(state, skillInitParam);
        }
        else
        {
            DebugEx.LogErrorFormatted("Cannot find skill state [{0}] for [{1}]", changeToSkill.stateName, fsm.gameObject.name);
        }
    }

    public override bool CanInvertResult()
    {
        return false;
    }

    private bool TryGetChangeToSkill(AIBehavior.AIBehaviors fsm)
    {
        int curFrame = GetCurrentAnmFrame(fsm);
        changeToSkillSlot = 0;

        // Priority order is dodge, fury, skill keys, then attack. The first matching branch
        // returns, even when its skill lookup gives null.
        if (curFrame >= dodgeFrame && CheckTransitionMask(TransitionMask.Dodge) && InputManager.Instance.IsBattleKeyDown(BattleKeyType.Dodge))
        {
            changeToSkill = SkillDataManager.GetDodgeSkillData(player);

            return changeToSkill != null;
        }

        if (curFrame >= furyFrame && CheckTransitionMask(TransitionMask.Fury) && InputManager.Instance.IsBattleKeyDown(BattleKeyType.Fury))
        {
            changeToSkill = SkillDataManager.GetFurySkillData(player);

            return changeToSkill != null;
        }

        if (curFrame >= skillFrame && CheckTransitionMask(TransitionMask.Skill))
        {
            for (int i = 0; i < SKILL_KEYS.Length; ++i)
            {
                if (InputManager.Instance.IsBattleKeyDown(SKILL_KEYS[i]))
                {
                    // After remapping, the slot index is kept for the skill state, and the skill
                    // must pass the limited-skill mask.
                    changeToSkill = SkillDataManager.GetEquippedSkillData(i, player);
                    changeToSkill = TransfromSkill(changeToSkill);
                    changeToSkillSlot = i;
                    return changeToSkill != null && CheckSkillMask((int)changeToSkill.skillMask);
                }
            }
        }

        if (curFrame >= attackFrame && CheckTransitionMask(TransitionMask.Attack) && InputManager.Instance.IsBattleKeyDown(BattleKeyType.Attack))
        {
            changeToSkill = attackSkillData;

            return changeToSkill != null;
        }

        return false;
    }

    public SkillInitiativeData TransfromSkill(SkillInitiativeData skill)
    {
        if (skill != null)
        {
            // The first entry whose source ID matches wins, and the remapped skill keeps the
            // original level; with no match the skill is returned unchanged.
            foreach (SkillTransform transform in skillTransfroms)
            {
                if (transform.fromSkillID == skill.skillID)
                {
                    return SkillDataManager.GetSkillInitiativeData(transform.toSkillID, skill.level, player);
                }
            }
        }

        return skill;
    }

    public bool CheckSkillRequirement(SkillInitiativeData skillData)
    {
        // Uses the same ratio as charging, so the check and the charge agree.
        float spCostRatio = Mathf.Max(0f, 1f + player.nextSkillEnhancement.spCostBonus);

        if (skillData.spDiscount != null && skillData.spDiscount.Count > 0)
        {
            for (int i = 0; i < skillData.spDiscount.Count; ++i)
            {
                if (player.ContainsStatusEffect(skillData.spDiscount[i].buffName))
                {
                    spCostRatio = Mathf.Max(0f, spCostRatio + skillData.spDiscount[i].spCost);
                }
            }
        }

        // As when paying, the two SP parts are summed before the check. Fury is
        // always required.
        return (player.ContainsStatus(CharacterStatusMask.IgnoreSPConsumption) ||
                player.curSP >= (int)(skillData.spRequirement) * spCostRatio +
                player.maxSP * skillData.spRequirementBonus * spCostRatio) &&
                player.furyValue >= (int)(skillData.furyRequirement);
    }

    public bool CheckSkillMask(int mask)
    {
        // Example: a limited mask of InvincibleSkill lets only skills with that bit through.
        return limitedSkillMask == 0 || ((int)limitedSkillMask & mask) != 0;
    }

    public bool CheckTransitionMask(TransitionMask mask)
    {
        return (transitionMask & mask) != 0;
    }
}
