/*
 * Filters battle events for status effect triggers. The BattleEventFlag bits name the event kinds.
 * Flags groups those bits by which extra filter applies to them. LogicBattleEventCondition
 * intersects its configured events with the incoming one and then runs only the filters relevant
 * to the event that matched. Each filter passes when left at 0 or empty, so only the fields that
 * are set narrow the match.
 */
using System;
using System.Linq;

namespace StatusEffectNameSpace
{
    [Flags]
    public enum BattleEventFlag
    {
        OnHPChanged         = 1 << 0,
        OnSPChanged         = 1 << 1,
        OnTPChanged         = 1 << 2,
        OnFuryChanged       = 1 << 3,
        OnDamaged           = 1 << 4,
        OnAttacked          = 1 << 5,
        OnAttacking         = 1 << 6,
        OnParried           = 1 << 7,
        OnBuffAdded         = 1 << 8,
        OnBuffAccumulated   = 1 << 9,
        OnNewState          = 1 << 10,
        OnAttackingBuff     = 1 << 11,
		OnAddingBuff		= 1 << 12,
    }

    [Flags]
    public enum BuffFlag
    {
        Buff    = 1 << 0,
        Debuff  = 1 << 1,
    }

    /// <summary>
    /// Each group is the set of events for which one filter in LogicBattleEventCondition is
    /// applied. SelfStates and OpponentStates read AttackType and StateType, and static
    /// initializers run in textual order. They must therefore stay declared after those fields, or
    /// they would combine zeros.
    /// </summary>
    public class Flags
    {
        // 攻击状态下被攻击者的状态变化
        public static BattleEventFlag ChangeStatus = MakeFlag(BattleEventFlag.OnHPChanged, BattleEventFlag.OnSPChanged,
            BattleEventFlag.OnTPChanged, BattleEventFlag.OnFuryChanged, BattleEventFlag.OnAttacking,
            BattleEventFlag.OnAttacked, BattleEventFlag.OnDamaged, BattleEventFlag.OnParried, BattleEventFlag.OnAttackingBuff);

        // 攻击状态下的武器类型
        public static BattleEventFlag WeaponType = MakeFlag(BattleEventFlag.OnAttacking, BattleEventFlag.OnAttacked, BattleEventFlag.OnDamaged, BattleEventFlag.OnParried, BattleEventFlag.OnNewState, BattleEventFlag.OnAttackingBuff);

        // 攻击类型
        public static BattleEventFlag AttackType = MakeFlag(BattleEventFlag.OnAttacking, BattleEventFlag.OnAttacked,
                                                            BattleEventFlag.OnDamaged, BattleEventFlag.OnParried, BattleEventFlag.OnAttackingBuff);

        // 角色状态类型
        public static BattleEventFlag StateType = MakeFlag(BattleEventFlag.OnNewState);

        // 角色状态名
        public static BattleEventFlag SelfStates = AttackType | StateType;

        // 被攻击者状态名
        public static BattleEventFlag OpponentStates = AttackType;

        // BUFF 类型
        public static BattleEventFlag BuffType = MakeFlag(BattleEventFlag.OnBuffAdded, BattleEventFlag.OnBuffAccumulated, BattleEventFlag.OnAttackingBuff, BattleEventFlag.OnAddingBuff);

        /// <summary>
        /// ORs every given flag into one mask, starting from 0, so no arguments give 0.
        /// </summary>
        static BattleEventFlag MakeFlag(params BattleEventFlag[] flags)
        {
            BattleEventFlag ret = 0;
            foreach (BattleEventFlag f in flags)
            {
                ret |= f;
            }
            return ret;
        }
    }

    /// <summary>
    /// TriggerActionLogic ORs eventType from every one of these conditions, including
    /// subconditions, to decide which character events to subscribe to. Adding a bit here therefore
    /// also adds a listener there.
    /// </summary>
    public class LogicBattleEventCondition : LogicConditionBase
    {
        // 战斗事件类型
        [EnumFlag]
        public BattleEventFlag eventType = 0;

        // 以下是一些额外的过滤条件，对于不同事件类型是有效的

        // 判断战斗角色的状态变化类型(需求事件类型有OnHPChanged、OnSPChanged或OnTPChanged)
        [EnumFlag]
        public ChangeStatus changeStatus = 0;

        // 判断战斗角色的武器类型(需求事件类型有OnAttacking、OnAttacked、OnDamaged或OnParried)
        [EnumFlag]
        public WeaponFlag weaponType = 0;

        // 判断战斗角色的攻击类型(需求事件类型有OnAttacking、OnAttacked、OnDamaged或OnParried)
        [EnumFlag]
        public AttackFlag attackType = 0;

        // 判断战斗角色释放技能类型(需求事件类型有OnAttacking、OnAttacked、OnDamaged或OnParried)
        [EnumFlag]
        public SkillFlag attackSkillType = 0;

        // 判断角色的阶段类型(需求事件类型有OnNewState)
        [EnumFlag]
        public StateFlag stateType = 0;

        // 判断战斗角色的状态名(需求事件类型有OnAttacking、OnAttacked、OnDamaged或OnParried)
        public string[] selfStates = null;

        // 判断被攻击者的状态名(需求事件类型有OnAttacked或OnDamaged或，此时OnDamaged的实施效果者是被攻击者，selfState是被攻击者状态)
        public string[] opponentStates = null;

        // 判断BUFF的类型(需求事件类型有OnBuffAdded或OnBuffAccumulated)
        [EnumFlag]
        public BuffFlag buffType = 0;

        // 判断BUFF的名称(需求事件类型有OnBuffAdded或OnBuffAccumulated)
        public string[] buffNames = null;

        // 判断BUFF的叠加次数(需求事件类型有OnBuffAccumulated)
        public int buffAccumulatedTimes = 0;

        public override bool canInvertResult
        {
            get
            {
                return false;
            }
        }

        public override bool allowSpecifyCheckTarget
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// With no event bits set, the condition always passes. For example, with eventType set to
        /// OnAttacked|OnBuffAdded and an incoming OnAttacked event, flag is OnAttacked alone. The
        /// change-status, weapon, attack, self-state and opponent-state filters then apply, but the
        /// buff filter does not.
        /// </summary>
        public override bool Evaluate(FightableCharacter character, ConditionArgs args)
        {
            if (eventType == 0) { return true; }

            // args.eventType carries the single event being reported, so an event outside the
            // configured set fails here before any filter runs.
            BattleEventFlag flag = eventType & args.eventType;
            if (flag == 0) { return false; }

            // Filters run in sequence and the first failing one rejects the event; a filter only
            // runs when the matched event belongs to its group.
            if (CheckFlag(flag, Flags.ChangeStatus) && !CheckChangeStatus(args)) return false;

            if (CheckFlag(flag, Flags.WeaponType) && !CheckWeaponType(args)) return false;

            if (CheckFlag(flag, Flags.AttackType) && !CheckAttackType(args)) return false;

            if (CheckFlag(flag, Flags.StateType) && !CheckStateType(args)) return false;

            if (CheckFlag(flag, Flags.SelfStates) && !CheckSelfStates(args)) return false;

            if (CheckFlag(flag, Flags.OpponentStates) && !CheckOpponentStates(args)) return false;

            if (CheckFlag(flag, Flags.BuffType) && !CheckBuffType(args)) return false;

            return true;
        }

        bool CheckChangeStatus(ConditionArgs args)
        {
            // A 0 mask accepts any change status; otherwise at least one configured bit must also
            // be set in the event.
            return changeStatus == 0 || (changeStatus & args.changeStatus) != 0;
        }

        bool CheckWeaponType(ConditionArgs args)
        {
            return weaponType == 0 || (weaponType & args.weaponType) != 0;
        }

        bool CheckAttackType(ConditionArgs args)
        {
            if (attackType == 0) { return true; }

            if ((attackType & args.attackType) == 0) { return false; }

            // The skill type filter only narrows the match when the configured attack mask
            // includes SkillAttack and a skill mask is set. Otherwise, any matching attack type
            // passes.
            return (attackType & AttackFlag.SkillAttack) == 0 || attackSkillType == 0 || (attackSkillType & args.attackSkillType) != 0;
        }

        bool CheckStateType(ConditionArgs args)
        {
            return stateType == 0 || (stateType & args.stateType) != 0;
        }

        bool CheckSelfStates(ConditionArgs args)
        {
            // An empty list accepts any state; otherwise the event's state name must appear
            // exactly in the list, compared by Linq Contains.
            return selfStates.Length == 0 || selfStates.Contains(args.selfState);
        }

        bool CheckOpponentStates(ConditionArgs args)
        {
            return opponentStates.Length == 0 || opponentStates.Contains(args.opponentState);
        }

        bool CheckBuffType(ConditionArgs args)
        {
            // All three parts must pass. The type mask must overlap the event's buff type, the
            // name must be listed, and the stack count must reach at least buffAccumulatedTimes.
            // For example, a threshold of 3 passes at 3 or more stacks, and 0 means any count.
            return (buffType == 0 || (buffType & args.buffType) != 0) &&
                (buffNames.Length == 0 || buffNames.Contains(args.buffName)) &&
                (buffAccumulatedTimes == 0 || args.buffAccumulatedTimes >= buffAccumulatedTimes);
        }

        /// <summary>
        /// True when the two masks share at least one bit.
        /// </summary>
        static bool CheckFlag(BattleEventFlag a, BattleEventFlag b)
        {
            return 0 != (a & b);
        }
    }
}
