/*
 * Defines the shared base for effect actions and the numeric arguments passed to them. An owner
 * first calls HandleInit to bind the status effect and let the subclass prepare. It then calls
 * HandleExecute per trigger, which picks the self or target character and calls Execute.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class ActionArgs
    {
        public float damage;
        public float actualDamage;
        public float attackerAttack;
    }

    public abstract class LogicActionBase : MonoBehaviour
    {
        public enum ActionTarget
        {
            Self,
            Target,
        }

        public ActionTarget actionTarget = ActionTarget.Self;

        /// <summary>
        /// Set only by HandleInit. effectData and ownerObject read through it, so both depend on
        /// HandleInit having run.
        /// </summary>
        public StatusEffect statusEffect { get; private set; }
        public StatusEffectData effectData
        {
            get { return statusEffect.effectData;}
        }
        public GameObject ownerObject
        {
            get { return statusEffect.owner; }
        }

        protected virtual void Init(FightableCharacter character) { }
        public void HandleInit(FightableCharacter character, StatusEffect effect)
        {
            this.statusEffect = effect;
            Init(character);
        }
		public void HandleExecute(FightableCharacter self, FightableCharacter target, ActionArgs args)
		{
			// Picks the character by actionTarget. The Unity bool check skips Execute when the
			// chosen character is missing, such as an event that carried no target.
			FightableCharacter character = (actionTarget == ActionTarget.Self)? self : target;
			if(character)
			{
				Execute(character, args);
			}
		}

        protected abstract void Execute(FightableCharacter character, ActionArgs args);
    }
}
