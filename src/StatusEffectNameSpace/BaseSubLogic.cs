/*
 * Abstract base for the behaviour parts that a StatusEffect owns and drives. Setup binds each part
 * to the target object, that object's AIBehaviors component and the effect. The effect then calls
 * OnStart, OnUpdate every frame, OnAccumulate when the effect stacks, and OnFinish.
 */
namespace StatusEffectNameSpace
{
    using AIBehavior;
    using UnityEngine;

    public abstract class BaseSubLogic : MonoBehaviour
    {
        protected GameObject owner;
        protected AIBehaviors fsm;
        protected StatusEffect statusEffect;

        protected BaseSubLogic()
        {
        }

        public abstract void OnStart();
        public abstract void OnFinish();
        public abstract bool OnUpdate();

        public virtual bool Setup(GameObject go, StatusEffect effect)
        {
            this.owner = go;
            // Unity's GetComponent gives null when the object has no AIBehaviors component.
            this.fsm = go.GetComponent<AIBehaviors>();
            this.statusEffect = effect;
            return true;
        }

        public virtual bool IsAvailable()
        {
            return true;
        }

        public virtual void OnAccumulate()
        {
        }

        /// <summary>
        /// When this returns true, the value that OnUpdate returns decides how long an AllLogicDone
        /// effect keeps running.
        /// </summary>
        public virtual bool doneable
        {
            get
            {
                return false;
            }
        }

        protected StatusEffectData effectData
        {
            get
            {
                return this.statusEffect.effectData;
            }
        }
    }
}
