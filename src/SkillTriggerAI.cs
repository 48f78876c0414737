/*
 * AI trigger that decides on each evaluation whether a player character should dodge, attack or
 * cast an equipped skill, and which state to switch to. Evaluate runs Init every time. Init picks
 * a Strategy by the player's strategy level, rolls a weighted action, shuffles the four skill
 * slots and rolls an SP threshold. The chosen action is tried only once the current animation
 * frame reaches the SkillTrigger's frame for it and its transition mask allows it. If it fails, a
 * plain attack may be tried instead. Each successful Try stores its skill in changeToSkill, and
 * ChangeToTransitionState charges SP for it and enters its state.
 */
using System;
using UnityEngine;
using AIBehavior;

public class SkillTriggerAI : PlayerBaseTrigger
{
    [Serializable]
    public class Strategy
    {
        /// <summary>
        /// These three are relative weights read by CalcNextAction; they need not sum to 1.
        /// </summary>
        public float dodgeProbability = 0.15f;
        public float attackProbability = 0.45f;
        public float skillProbability = 0.4f;

        /// <summary>
        /// 如果触发的招式没有动画，那么默认是否使用普通攻击。
        /// 如果是，那么就会有攻击，否则啥也不会发生
        /// </summary>
        public bool attackByDefault = true;

        /// <summary>
        /// Dodge range, used only against targets that are not Players; Player attackers use their
        /// skill's AI data instead.
        /// </summary>
        public float dodgeDistance = 6f;

        /// <summary>
        /// SP不低于此比例（加随机浮动）才能使用招式
        /// </summary>
        public float skillMinSPRatio = 0.7f;
        /// <summary>
        /// Symmetric jitter: with the defaults, the threshold falls between 0.5 and 0.9 of max SP.
        /// </summary>
        public float skillMinSPRatioRange = 0.2f;
    }
    public enum ActionType
    {
        /// <summary>
        /// No action rolled; Evaluate then relies only on the attackByDefault fallback.
        /// </summary>
        None,
        Dodge,
        Attack,
        Skill,
    }

    /// <summary>
    /// Written by the Try methods and consumed by ChangeToTransitionState.
    /// </summary>
    private SkillInitiativeData changeToSkill;
    /// <summary>
    /// Only skill casts set a real slot; dodge and attack keep the value Init reset it to.
    /// </summary>
    private int changeToSkillSlot;
    private SkillTrigger sklTrigger;

    private ActionType nextAction;
    private Strategy nextStrategy;
    private float requiredSP;

    public Strategy[] strategies = new Strategy[1];
    /// <summary>
    /// Holds slots 0–3 in random order, reshuffled on every Init, and gives the order in which
    /// TrySkill tries equipped skills.
    /// </summary>
    private int[] orderedSkillIndicies = new int[4];

    private static BaseState.InitParam skillInitParam = new BaseState.InitParam();
    /// <summary>
    /// Static scratch pool shared by all instances; ResetSkillSlotOrder always drains it back to
    /// empty.
    /// </summary>
    private static System.Collections.Generic.List<int> indexStorage = new System.Collections.Generic.List<int>();

    protected override void Init(AIBehaviors fsm)
    {
        base.Init(fsm);
        // Returning here leaves the previous roll's strategy, action and skill order in place.
        if (!this.player.aiEnabled || this.player.locked)
        {
            return;
        }

        if (!this.sklTrigger)
        {
            // The SkillTrigger is looked up once and cached; its frame thresholds and masks gate
            // every action.
            this.sklTrigger = FindSkillTrigger(fsm);
            if (!this.sklTrigger)
            {
                return;
            }
        }
        // This guard keeps GetNextStrategy from indexing an empty array.
        if (strategies.Length == 0)
        {
            return;
        }

        this.changeToSkill = null;
        this.changeToSkillSlot = 0;

        // Order matters: CalcNextAction and ResetRequiredSPRation both read nextStrategy.
        this.nextStrategy = GetNextStrategy();
        this.nextAction = CalcNextAction();
        ResetSkillSlotOrder();
        ResetRequiredSPRation();
    }

    protected override bool Evaluate(AIBehaviors fsm)
    {
        if (!base.Evaluate(fsm))
        {
            return false;
        }

        // Re-rolling here makes every evaluation an independent random decision.
        Init(fsm);

        if (!this.player.aiEnabled ||
            !this.sklTrigger ||
            this.nextStrategy == null)
        {
            return false;
        }

        int frame = GetCurrentAnmFrame(fsm);

        bool ret = false;
        switch(this.nextAction){
        case ActionType.Dodge:
            if (frame >= this.sklTrigger.dodgeFrame &&
                this.sklTrigger.CheckTransitionMask(SkillTrigger.TransitionMask.Dodge))
            {
                ret = TryDodge(fsm);
            }
            break;
        case ActionType.Attack:
            if (frame >= this.sklTrigger.attackFrame &&
                this.sklTrigger.CheckTransitionMask(SkillTrigger.TransitionMask.Attack))
            {
                ret = TryAttack(fsm);
            }
              break;
        case ActionType.Skill:
            if (frame >= this.sklTrigger.skillFrame &&
                this.sklTrigger.CheckTransitionMask(SkillTrigger.TransitionMask.Skill))
            {
                ret = TrySkill(fsm);
            }
            break;
        default:
            //如果什么也不选择
            break;
        }

        // When the rolled action is not yet allowed or fails, including None, a plain attack is
        // still tried if the strategy permits it.
        if (!ret)
        {
            if (this.nextStrategy.attackByDefault &&
                frame >= this.sklTrigger.attackFrame &&
                this.sklTrigger.CheckTransitionMask(SkillTrigger.TransitionMask.Attack))
            {
                ret = TryAttack(fsm);
            }
        }

        return ret;
    }

    private SkillTrigger FindSkillTrigger(AIBehaviors fsm)
    {
        // Returns the first SkillTrigger among the current state's triggers, or null if there is
        // no state or none matches.
        if (fsm.currentState)
        {
            foreach (BaseTrigger trigger in fsm.currentState.triggers)
            {
                SkillTrigger t = trigger as SkillTrigger;
                if (t)
                {
                    return t;
                }
            }
        }
        
        return null;
    }

    private bool IsSPEnough(float value)
    {
        // The IgnoreSPConsumption status bypasses the SP check completely.
        return this.player.ContainsStatus(CharacterStatusMask.IgnoreSPConsumption) ||
               (float)this.player.curSP >= value;
    }

    #region TRY_DODGE

    private bool TryDodge(AIBehaviors fsm)
    {
        if (this.player.isCastingSkillManually)
        {
            return false;
        }

        // A dodge is only considered against a living target that is currently in an attack state.
        FightableCharacter target = this.player.targetToDodge;
        if (target == null || target.isDead || !(target.GetCurrentState() is AttackStateEx))
        {
            return false;
        }

        SkillInitiativeData dodgeSkillData = SkillDataManager.GetDodgeSkillData(this.player);

        if (dodgeSkillData == null)
        {
            return false;
        }

        if (!this.sklTrigger.CheckSkillRequirement(dodgeSkillData))
        {
            return false;
        }

        if (target is Player)
        {
            // Player attackers are judged by their current skill's AI range and shape; others by
            // the strategy's dodgeDistance and facing.
            if (!TryDodgePlayer((Player)target))
            {
                return false;
            }
        }
        else
        {
            if (!TryDodgeNormal(target))
            {
                return false;
            }
        }

        this.changeToSkill = dodgeSkillData;
        return true;
    }

    private bool TryDodgePlayer(Player target)
    {
        SkillAIData data = SkillDataManager.GetSkillAIData(target.GetCurrentStateName(), target);
        if (data == null)
        {
            return false;
        }

        // diff points from the attacker toward this player, so a non-negative dot with the
        // attacker's forward means this player is in its front half.
        Vector3 diff = this.player.transform.position - target.transform.position;
        if (diff.magnitude > data.maxDistance)
        {
            return false;
        }

        // Only front-shaped skills need the facing test; other shapes pass on distance alone.
        if (data.shapType == SkillShapType.Front)
        {
            // When both stand at the same point, the direction is undefined, so the facing test is
            // skipped and the dodge is allowed.
            if (diff != Vector3.zero)
            {
                float dot = Vector3.Dot(target.transform.forward, diff.normalized);
                if (dot < 0)
                {
                    return false;
                }
            }
        }

        return true;
    }

    private bool TryDodgeNormal(FightableCharacter target)
    {
        Vector3 diff = this.player.transform.position - target.transform.position;
        if (diff.magnitude > this.nextStrategy.dodgeDistance)
        {
            return false;
        }

        if (diff != Vector3.zero)
        {
            float dot = Vector3.Dot(target.transform.forward, diff.normalized);
            if (dot < 0)
            {
                //在身后不能闪避
                return false;
            }
        }

        return true;
    }

    #endregion

    private bool TryAttack(AIBehaviors fsm)
    {
        SkillInitiativeData attackSkillData = this.sklTrigger.attackSkillData;
        // The attack skill's AI max distance is the search radius, so an attack is chosen only
        // when an opponent is in reach.
        SkillAIData data = SkillDataManager.GetSkillAIData(attackSkillData.stateName, this.player);
        if (data == null)
        {
            return false;
        }
        FightableCharacter target = FactionManager.Instance.FindOpponent(this.player, data.maxDistance, CharacterFindMode.Closest);
        if (target == null)
        {
            return false;
        }

        this.changeToSkill = attackSkillData;
        return true;
    }

    private bool TrySkill(AIBehaviors fsm)
    {
        // requiredSP is the jittered threshold from ResetRequiredSPRation, not the skill's own
        // cost.
        if (!IsSPEnough(this.requiredSP))
        {
            return false;
        }

        // The first slot in the shuffled order that passes every check wins.
        for (int i = 0; i < this.orderedSkillIndicies.Length; ++i)
        {
            if (TryUpdateChangeToSkill(this.orderedSkillIndicies[i]))
            {
                return true;
            }
        }

        return false;
    }

    private bool TryUpdateChangeToSkill(int skillIndex)
    {
        SkillInitiativeData skillData = SkillDataManager.GetEquippedSkillData(skillIndex, this.player);
        if (skillData == null)
        {
            return false;
        }

        if (CheckIfSkillIsIgnoredByAI(skillData.skillID))
        {
            return false;
        }

        // The trigger may swap the equipped skill for a variant, and the remaining checks apply to
        // the swapped skill.
        skillData = this.sklTrigger.TransfromSkill(skillData);
        if (skillData == null)
        {
            return false;
        }

        if (!this.sklTrigger.CheckSkillRequirement(skillData))
        {
            return false;
        }

        if (!this.sklTrigger.CheckSkillMask((int)skillData.skillMask))
        {
            return false;
        }

        SkillAIData data = SkillDataManager.GetSkillAIData(skillData.skillID);
        if (data == null)
        {
            return false;
        }

        // Finds the closest opponent at any range so that the skill's own min/max distance can be
        // applied; with no opponent, only skills that don't need a target go on.
        FightableCharacter target = FactionManager.Instance.FindOpponent(this.player, float.MaxValue, CharacterFindMode.Closest);
        if (target == null)
        {
            if (data.needTarget)
            {
                return false;
            }
        }
        else
        {
            float dist = Vector3.Distance(target.transform.position, this.player.transform.position);
            if (dist < data.minDistance || dist > data.maxDistance)
            {
                return false;
            }
        }

        //can't cast skill if there is some status
        for (int j = 0; j < data.noBuffs.Count; ++j)
        {
            if (this.player.ContainsStatusEffect(data.noBuffs[j]))
            {
                return false;
            }
        }

        if (data.checkHP)
        {
            // Example: 30 of 100 HP gives 0.3, which passes when hpLessThan is 0.5 and fails when
            // it is 0.3.
            float hpRatio = (float)this.player.curHP / this.player.maxHP;

            //小于某阈值时才使用大招
            if (hpRatio >= data.hpLessThan)
            {
                return false;
            }
        }

        this.changeToSkill = skillData;
        this.changeToSkillSlot = skillIndex;
        return true;
    }

    private bool CheckIfSkillIsIgnoredByAI(int skillID)
    {
        // When no Lua hook is registered, no skill is ignored.
        if (LuaFunctionHelper.IsSkillIgnoredByAI != null)
        {
            return Convert.ToBoolean(LuaFunctionHelper.IsSkillIgnoredByAI
                .Invoke(skillID, this.player.playerData.luaData));
        }
        return false;
    }

    protected override void ChangeToTransitionState(AIBehaviors fsm)
    {
        // Requirements are checked again at transition time before any SP is spent.
        if (!this.sklTrigger.CheckSkillRequirement(this.changeToSkill))
        {
            return;
        }

        BaseState nextState = fsm.GetStateByName(this.changeToSkill.stateName);
        if (nextState != null)
        {
            if (!this.player.ContainsStatus(CharacterStatusMask.IgnoreSPConsumption))
            {
                // Example: spCostBonus -0.2 gives ratio 0.8; a matching discount with spCost -0.3
                // makes it 0.5. Clamping after each step keeps the ratio from going negative.
                float costRatio = Mathf.Max(0f, 1 + this.player.nextSkillEnhancement.spCostBonus);

                if (this.changeToSkill.spDiscount != null && this.changeToSkill.spDiscount.Count > 0)
                {
                    for (int j = 0; j < this.changeToSkill.spDiscount.Count; ++j)
                    {
                        if (this.player.ContainsStatusEffect(this.changeToSkill.spDiscount[j].buffName))
                        {
                            costRatio = Mathf.Max(0f, costRatio + this.changeToSkill.spDiscount[j].spCost);
                        }
                    }
                }

                // The flat requirement is cast to int, then scaled. Continuing the example, 30 ×
                // 0.5 plus maxSP 200 × spRequirementBonus 0.1 × 0.5 gives 15 + 10 = 25 SP.
                float cost = (int)this.changeToSkill.spRequirement * costRatio;
                float costFromRatio = this.player.maxSP * this.changeToSkill.spRequirementBonus * costRatio;
                cost += costFromRatio;

                this.player.ChangeSP(-cost, ChangeStatus.RecSPCommon);
            }

            // OnCastSkill runs before the state change. The slot reaches the new state through the
            // shared static init param.
            this.player.OnCastSkill(this.changeToSkill, false);
            skillInitParam.intParam = this.changeToSkillSlot;
            fsm.ChangeActiveState(nextState, skillInitParam);
        }
        else
        {
            DebugEx.LogErrorFormatted("Cannot find skill state [{0}] for [{1}]",
                    this.changeToSkill.stateName,
                    fsm.gameObject.name);
        }
    }
    #region Strategy Getter

    private Strategy GetNextStrategy()
    {
        // Levels past the last strategy clamp to it: with 3 strategies, level 5 uses index 2.
        int index = this.player.strategyLevel < this.strategies.Length ? 
                this.player.strategyLevel : this.strategies.Length - 1;

        return this.strategies[index];
    }

    private ActionType CalcNextAction()
    {
        float attackPct = this.nextStrategy.attackProbability;
        float skillPct = this.nextStrategy.skillProbability;
        float dodgePct = this.player.ignoreDodgeInAI ? 0f : this.nextStrategy.dodgeProbability;

        // Clamping the total to at least 1 leaves leftover weight for None. With dodge ignored,
        // the weights sum to 0.85, so a roll of 0.9 returns None.
        float sum = Mathf.Max(1f, attackPct + skillPct + dodgePct);

        float rand = MathHelper.RandomRatio(sum);
        float sumTemp = 0f;

        // Cumulative walk in the order attack, skill, dodge: with the defaults, a roll of 0.6
        // passes 0.45 and stops at 0.85, giving Skill.
        sumTemp += attackPct;
        if(sumTemp > rand){
            return ActionType.Attack;
        }

        sumTemp += skillPct;
        if(sumTemp > rand){
            return ActionType.Skill;
        }

        sumTemp += dodgePct;
        if(sumTemp > rand){
            return ActionType.Dodge;
        }

        return ActionType.None;
    }

    private void ResetSkillSlotOrder()
    {
        for (int i = 0; i < this.orderedSkillIndicies.Length; ++i)
        {
            indexStorage.Add(i);
        }

        while (indexStorage.Count > 0)
        {
            // Unity's integer Range excludes the max, so this draws from the remaining pool. Slots
            // are filled from the end: pool [0,1,2,3] with pick 2 puts 2 into slot 3.
            int randomIndex = UnityEngine.Random.Range(0, indexStorage.Count);
            this.orderedSkillIndicies[indexStorage.Count - 1] = indexStorage[randomIndex];
            indexStorage.RemoveAt(randomIndex);
        }
    }

    private void ResetRequiredSPRation()
    {
        float minSP = this.nextStrategy.skillMinSPRatio + 
            UnityEngine.Random.Range(-this.nextStrategy.skillMinSPRatioRange,
                                    this.nextStrategy.skillMinSPRatioRange);

        // Example: maxSP 100 with jitter -0.1 on the 0.7 default needs 60 SP to try a skill.
        this.requiredSP = this.player.maxSP * minSP;
    }
    #endregion

    public override bool CanInvertResult()
    {
        // This trigger opts out of result inversion.
        return false;
    }
}
