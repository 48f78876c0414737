/*
 * Listens to character battle events and runs a list of actions when any condition passes, the
 * cooldown allows it and a probability roll succeeds. Awake walks the condition tree once to find
 * which events matter. OnStart initialises conditions and actions with the owning effect and
 * subscribes only to those events. OnFinish unsubscribes. Every handler fills one shared
 * ConditionArgs instance, and successful triggers copy damage figures into one shared ActionArgs
 * for the actions. A trigger limit can remove the owning status effect after enough successes.
 */
using System;
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class TriggerActionLogic : CharacterCooldownLogic
    {
        public float triggerRatio = 1f;
        /// <summary>
        /// 0 means no limit on how many successful triggers may happen.
        /// </summary>
        public int maxTriggerTimes = 0;
        /// <summary>
        /// When set, a failed probability roll does not start the cooldown, so the next matching
        /// event can try again at once.
        /// </summary>
        public bool cooldownOnlyOnTriggered = false;
        public LogicConditionBase[] conditions = new LogicConditionBase[0];
        public LogicActionBase[] actions = new LogicActionBase[0];

        ConditionArgs conArgs = new ConditionArgs();
        ActionArgs actArgs = new ActionArgs();

        /// <summary>
        /// Computed only in Awake. Register and unregister both read it, so it must not change
        /// between OnStart and OnFinish, or handlers would be left subscribed.
        /// </summary>
        BattleEventFlag listeningBattleEvents;
        int triggeredTimes = 0;

        void Awake()
        {
            listeningBattleEvents = (BattleEventFlag)0;
            foreach (LogicConditionBase condition in conditions)
            {
                MergeListeningBattleEvents(condition);
            }
        }

        /// <summary>
        /// Recurses through subConditions, so event bits nested at any depth are included.
        /// Conditions of other kinds add no bits and only pass recursion down.
        /// </summary>
        void MergeListeningBattleEvents(LogicConditionBase con)
        {
            LogicBattleEventCondition eventCondition = con as LogicBattleEventCondition;
            if (eventCondition)
            {
                listeningBattleEvents |= eventCondition.eventType;
            }
            foreach (var subCondition in con.subConditions)
            {
                MergeListeningBattleEvents(subCondition);
            }
        }

        /// <summary>
        /// Config data replaces the serialized ratio and limit. Conditions and actions are bound
        /// before listeners are registered, so no event can reach them uninitialised. The trigger
        /// count restarts on every start.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            if(effectData != null)
            {
                triggerRatio = (float)effectData.triggerRatio;
                maxTriggerTimes = (int)effectData.maxTriggerTimes;
            }

            foreach (LogicConditionBase condition in conditions)
            {
                condition.HandleInit(character, statusEffect);
            }
            foreach (LogicActionBase action in actions)
            {
                action.HandleInit(character, statusEffect);
            }

            triggeredTimes = 0;
            RegisterListeners();
        }

        /// <summary>
        /// Unsubscribes before the base finish runs, so no event handler fires during or after
        /// teardown.
        /// </summary>
        public override void OnFinish()
        {
            UnregisterListeners();
            base.OnFinish();
        }

        /// <summary>
        /// The roll uses triggerRatio through MathHelper.TestRatio; the default of 1 is meant to
        /// fire on every allowed event. With maxTriggerTimes 3, the third success removes the
        /// owning status effect by name. The cooldown then still starts, because allowCooldown is
        /// already true.
        /// </summary>
        protected override void OnTriggered()
        {
            bool allowCooldown = !cooldownOnlyOnTriggered;
            if (MathHelper.TestRatio(triggerRatio))
            {
                allowCooldown = true;
                ExecuteActions(conArgs);
                ++triggeredTimes;
                if (maxTriggerTimes > 0 && triggeredTimes >= maxTriggerTimes)
                {
                    character.RemoveStatusEffect(statusEffect.name, false);
                }
            }
            if (allowCooldown)
            {
                base.OnTriggered();
            }
        }

        /// <summary>
        /// Each handler is subscribed only when some condition asks for its event bit.
        /// UnregisterListeners repeats the same checks so every += has a matching -=.
        /// </summary>
        void RegisterListeners()
        {
            if (IsListening(BattleEventFlag.OnHPChanged))
            {
                character.onHPChanged += OnHPChanged;
            }
            if (IsListening(BattleEventFlag.OnSPChanged))
            {
                character.onSPChanged += OnSPChanged;
            }
            if (IsListening(BattleEventFlag.OnTPChanged))
            {
                character.onTPChanged += OnTPChanged;
            }
            if (IsListening(BattleEventFlag.OnFuryChanged))
            {
                character.onFuryChanged += OnFuryChanged;
            }

            if (IsListening(BattleEventFlag.OnAttacking))
            {
                character.onAttacking += OnAttacking;
            }
            if (IsListening(BattleEventFlag.OnAttacked))
            {
                character.onAttacked += OnAttacked;
            }
            if (IsListening(BattleEventFlag.OnDamaged))
            {
                character.onDamaged += OnDamaged;
            }
            if (IsListening(BattleEventFlag.OnParried))
            {
                character.onParried += OnParried;
            }

            if (IsListening(BattleEventFlag.OnBuffAdded))
            {
                character.onBuffAdded += OnBuffAdded;
            }
            if (IsListening(BattleEventFlag.OnNewState))
            {
                character.onNewState += OnNewState;
            }

            if (IsListening(BattleEventFlag.OnAttackingBuff))
            {
                character.onAttackingBuff += OnAttackingBuff;
            }
			if (IsListening(BattleEventFlag.OnAddingBuff))
			{
				character.onAddingBuff += OnAddingBuff;
			}

        }

        void UnregisterListeners()
        {
            if (IsListening(BattleEventFlag.OnHPChanged))
            {
                character.onHPChanged -= OnHPChanged;
            }
            if (IsListening(BattleEventFlag.OnSPChanged))
            {
                character.onSPChanged -= OnSPChanged;
            }
            if (IsListening(BattleEventFlag.OnTPChanged))
            {
                character.onTPChanged -= OnTPChanged;
            }
            if (IsListening(BattleEventFlag.OnFuryChanged))
            {
                character.onFuryChanged -= OnFuryChanged;
            }

            if (IsListening(BattleEventFlag.OnAttacking))
            {
                character.onAttacking -= OnAttacking;
            }
            if (IsListening(BattleEventFlag.OnAttacked))
            {
                character.onAttacked -= OnAttacked;
            }
            if (IsListening(BattleEventFlag.OnDamaged))
            {
                character.onDamaged -= OnDamaged;
            }
            if (IsListening(BattleEventFlag.OnParried))
            {
                character.onParried -= OnParried;
            }

            if (IsListening(BattleEventFlag.OnBuffAdded))
            {
                character.onBuffAdded -= OnBuffAdded;
            }
            if (IsListening(BattleEventFlag.OnNewState))
            {
                character.onNewState -= OnNewState;
            }

            if (IsListening(BattleEventFlag.OnAttackingBuff))
            {
                character.onAttackingBuff -= OnAttackingBuff;
            }
			if (IsListening(BattleEventFlag.OnAddingBuff))
			{
				character.onAddingBuff -= OnAddingBuff;
			}
        }

        bool IsListening(BattleEventFlag flag)
        {
            return 0 != (listeningBattleEvents & flag);
        }


        /// <summary>
        /// IsAvailable comes from the cooldown base. Conditions are evaluated only when it allows a
        /// trigger.
        /// </summary>
        void CheckTrigger(ConditionArgs args)
        {
            if (IsAvailable() && EvaluateConditions(args))
            {
                OnTriggered();
            }
        }

        /// <summary>
        /// Conditions are OR-combined: the first one that passes is enough, and an empty array
        /// always passes.
        /// </summary>
        bool EvaluateConditions(ConditionArgs args)
        {
            if (conditions.Length == 0)
            {
                return true;
            }
            foreach (LogicConditionBase condition in conditions)
            {
                if (condition.HandleEvaluate(character, args))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Damage figures are copied into the shared ActionArgs. The event's target is passed as
        /// the target, so actions aimed at Target are skipped when the event carried none.
        /// </summary>
        void ExecuteActions(ConditionArgs args)
        {
            actArgs.damage = args.damage;
            actArgs.actualDamage = args.actualDamage;
            actArgs.attackerAttack = args.attackerAttack;
            foreach (LogicActionBase action in actions)
            {
                action.HandleExecute(character, args.target, actArgs);
            }
        }

        /// <summary>
        /// Every handler follows the same order: Reset the shared args, set the event bit, fill the
        /// fields that event provides, then check the trigger.
        /// </summary>
        void OnHPChanged(ChangeStatus changeStatus)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnHPChanged;
            conArgs.changeStatus = changeStatus;
            CheckTrigger(conArgs);
        }

        void OnSPChanged(ChangeStatus changeStatus)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnSPChanged;
            conArgs.changeStatus = changeStatus;
            CheckTrigger(conArgs);
        }

        void OnTPChanged(ChangeStatus changeStatus)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnTPChanged;
            conArgs.changeStatus = changeStatus;
            CheckTrigger(conArgs);
        }

        void OnFuryChanged(ChangeStatus changeStatus)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnFuryChanged;
            conArgs.changeStatus = changeStatus;
            CheckTrigger(conArgs);
        }

        void OnAttacking(FightContext context)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnAttacking;
            FillArgs(conArgs, context);
            CheckTrigger(conArgs);
        }

        void OnAttacked(FightContext context)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnAttacked;
            FillArgs(conArgs, context);
            CheckTrigger(conArgs);
        }

        void OnDamaged(FightContext context)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnDamaged;
            FillArgs(conArgs, context);
            CheckTrigger(conArgs);
        }

        void OnParried(FightContext context)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnParried;
            FillArgs(conArgs, context);
            CheckTrigger(conArgs);
        }

        /// <summary>
        /// For a received buff, target is the character that applied it.
        /// </summary>
        void OnBuffAdded(FightableCharacter maker, string buffName, int accumulatedTimes, StatusEffectType type)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnBuffAdded;
            conArgs.target = maker;
            conArgs.buffName = buffName;
            conArgs.buffAccumulatedTimes = accumulatedTimes;
            conArgs.buffType = Convert(type);
            CheckTrigger(conArgs);
        }

		/// <summary>
		/// For a buff this character applies, target is the character receiving it.
		/// </summary>
		void OnAddingBuff(FightableCharacter target, string buffName, int accumulatedTimes, StatusEffectType type)
		{
			conArgs.Reset();
			conArgs.eventType = BattleEventFlag.OnAddingBuff;
			conArgs.target = target;
			conArgs.buffName = buffName;
			conArgs.buffAccumulatedTimes = accumulatedTimes;
			conArgs.buffType = Convert(type);
			CheckTrigger(conArgs);
		}

		/// <summary>
		/// A new state carries no opponent, so target is not set and Target-aimed actions do not
		/// run for this event.
		/// </summary>
		void OnNewState(string stateName, WeaponType weaponType, StateFlag type)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnNewState;
            conArgs.weaponType = WeaponTypeConverter.ToFlag(weaponType);
            conArgs.selfState = stateName;
            conArgs.stateType = type;
            CheckTrigger(conArgs);
        }

        void OnAttackingBuff(FightContext context, string buffName, int accumulatedTimes, StatusEffectType type)
        {
            conArgs.Reset();
            conArgs.eventType = BattleEventFlag.OnAttackingBuff;
            FillArgs(conArgs, context);
            conArgs.buffName = buffName;
            conArgs.buffAccumulatedTimes = accumulatedTimes;
            conArgs.buffType = Convert(type);
            CheckTrigger(conArgs);
        }

        /// <summary>
        /// Copies every field of the fight context, converting weapon, attack and skill types to
        /// their flag forms. The damage values copied here later feed ChangeAttrAction ratio
        /// sources.
        /// </summary>
        static void FillArgs(ConditionArgs args, FightContext context)
        {
            args.target = context.character;
            args.changeStatus = context.changeStatus;
            args.weaponType = WeaponTypeConverter.ToFlag(context.weaponType);
            args.attackType = AttackTypeConverter.ToFlag(context.attackType);
            args.attackSkillType = SkillTypeConverter.ToFlag(context.attackSkillType);
            args.selfState = context.selfState;
            args.opponentState = context.opponentState;
            args.damage = context.damage;
            args.actualDamage = context.actualDamage;
            args.attackerAttack = context.attackerAttack;
        }

        /// <summary>
        /// Types other than Buff and Debuff map to 0. That fails CheckBuffType whenever a buff type
        /// mask is set, and passes when it is left at 0.
        /// </summary>
        static BuffFlag Convert(StatusEffectType type)
        {
            switch (type)
            {
                case StatusEffectType.Buff:
                    return BuffFlag.Buff;
                case StatusEffectType.Debuff:
                    return BuffFlag.Debuff;
            }
            return 0;
        }
    }
}
