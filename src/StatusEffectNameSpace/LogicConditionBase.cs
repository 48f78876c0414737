/*
 * Base for condition components that status-effect logics evaluate. HandleInit binds the status
 * effect and initialises the whole subcondition tree, and it must run before evaluation.
 * HandleEvaluate chooses self or args.target as the subject, runs Evaluate, and may invert the
 * result. It then also requires at least one subcondition to pass, so a condition is ANDed with
 * the OR of its children.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    // logic expr
    public abstract class LogicConditionBase : MonoBehaviour
    {
        public StatusEffect statusEffect { get; private set; }
        /// <summary>
        /// Reads through statusEffect, so it is usable only after HandleInit.
        /// </summary>
        public StatusEffectData effectData
        {
            get { return statusEffect.effectData; }
        }

        public bool inverResult;

        public enum CheckTarget
        {
            Self,
            Target
        }
        public CheckTarget checkTarget;
        public LogicConditionBase[] subConditions = new LogicConditionBase[0];

        /// <summary>
        /// Subclasses can return false to make inverResult have no effect.
        /// </summary>
        public virtual bool canInvertResult
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// When false, the subject is always the evaluating character, whatever checkTarget says.
        /// </summary>
        public virtual bool allowSpecifyCheckTarget
        {
            get
            {
                return true;
            }
        }

        protected virtual void Init(FightableCharacter character) { }
        public void HandleInit(FightableCharacter character, StatusEffect effect)
        {
            statusEffect = effect;
            Init(character);

            foreach (var subCondition in subConditions)
            {
                subCondition.HandleInit(character, effect);
            }
        }

        public abstract bool Evaluate(FightableCharacter character, ConditionArgs args);
        public bool HandleEvaluate(FightableCharacter self, ConditionArgs args)
        {
            // Subconditions receive the original self and args, not the chosen subject, so each
            // one picks its own target.
            FightableCharacter character = allowSpecifyCheckTarget ? (checkTarget == CheckTarget.Self ? self : args.target) : self;
            if (character)
            {
                // A disabled component fails instead of being skipped, and inversion does not
                // apply to that failure.
                if (!enabled) return false;

                bool result = Evaluate(character, args);
                if (canInvertResult && inverResult)
                {
                    result = !result;
                }
                // Inversion applies only to this condition's own result. For example, Evaluate
                // false with inverResult gives true, which then passes if any child passes.
                return result && CheckSubConditions(self, args);
            }

            // A null subject, such as Target when args has no target, fails.
            return false;
        }

        public bool CheckSubConditions(FightableCharacter self, ConditionArgs args)
        {
            if (subConditions.Length == 0)
            {
                return true;
            }
            // default is or
            foreach (var condition in subConditions)
            {
                if (condition.HandleEvaluate(self, args))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
