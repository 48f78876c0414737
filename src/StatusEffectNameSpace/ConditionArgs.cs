/*
 * Carries the data a status-effect condition is checked against: target, event type, hit details,
 * state names and buff details. The constructor calls Reset, which sets most fields to zero or
 * empty values.
 */
using UnityEngine;

namespace StatusEffectNameSpace 
{
    public class ConditionArgs
    {
        // basic
        public FightableCharacter target;
        public BattleEventFlag eventType;

        // 硬直
        public ChangeStatus changeStatus;

        // 攻击类
        public WeaponFlag weaponType;
        public AttackFlag attackType;
        public SkillFlag attackSkillType;
        public float damage;
        public float actualDamage;
        public float attackerAttack;

        // 状态检测
        public StateFlag stateType;
        public string selfState;
        public string opponentState;

        // buff检测
        public BuffFlag buffType;
        public string buffName;
        public int buffAccumulatedTimes;   // 检测特定Buff时，用于表示buff的当前叠加层数

        public ConditionArgs()
        {
            Reset();
        }

        /// <summary>
        /// A shared static instance holding the values Reset sets.
        /// </summary>
        public static ConditionArgs INVALID = new ConditionArgs();

        public void Reset()
        {
            target = null;
            eventType = 0;
            changeStatus = 0;
            weaponType = 0;
            attackType = 0;
            attackSkillType = 0;
            damage = 0.0f;
            actualDamage = 0.0f;
            // stateType resets to WAITING rather than 0. attackerAttack and buffAccumulatedTimes
            // are not touched by Reset and keep their earlier values.
            stateType = StateFlag.WAITING;
            selfState = string.Empty;
            opponentState = string.Empty;
            buffType = 0;
            buffName = string.Empty;
        }
    }
}
