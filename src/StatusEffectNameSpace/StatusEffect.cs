/*
 * A buff or debuff component that owns a set of sub-logics and runs them through one lifecycle.
 * The caller runs Setup first, which validates the effect and binds the owner and maker. OnStart
 * resets the timer and the stack count, OnUpdate runs every frame until it returns false, and
 * OnFinish ends the effect. When the same effect is applied again, Merge uses the incoming
 * effect's duplicateDealType to refresh the duration, extend it, stack the effect, or signal a
 * restart.
 */
namespace StatusEffectNameSpace
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml.XPath;
    using UnityEngine;

    public abstract class StatusEffect : MonoBehaviour
    {
        public Lifecycle lifecycle;
        public StatusEffectType effectType = StatusEffectType.Buff;
        public float duration;
        public int maxAccumulateTimes = 1;
        public string[] effectTags;
        public DuplicateDealType duplicateDealType;
        public BuffAssistData assistData = new BuffAssistData();
        public BaseSubLogic[] subLogics = new BaseSubLogic[0];
        public StatusEffectData effectData;
        public bool isEnabled = true;
        public string name = string.Empty;
        protected bool isRunning;
        public float originDuration { get; private set; }
        private float remainingDuration;

        protected StatusEffect()
        {
        }

        /// <summary>
        /// Converts arithmetic into an XPath number() call: it puts spaces around +, - and *, and
        /// swaps / for div and % for mod. The result is evaluated against a throwaway empty
        /// document. For example, "3*4/2" becomes "number(3 * 4 div 2)", which gives 6.
        /// </summary>
        public static double Evaluate(string expression)
        {
            string xpath = string.Format("number({0})", new Regex(@"([\+\-\*])").Replace(expression, " ${1} ").Replace("/", " div ").Replace("%", " mod "));
            return (double) new XPathDocument(new StringReader("<r/>")).CreateNavigator().Evaluate(xpath);
        }

        private void Awake()
        {
            // Keeps the duration set in the Inspector before any later change.
            this.originDuration = this.duration;
            this.assistData.Reset();
        }

        public virtual bool Validate(GameObject go)
        {
            // A timed effect needs a positive duration, and AllLogicDone needs at least one
            // sub-logic, or it could never finish.
            if ((this.lifecycle == Lifecycle.Duration) && (this.duration <= 0f))
            {
                return false;
            }
            if ((this.lifecycle == Lifecycle.AllLogicDone) && (this.subLogics.Length == 0))
            {
                return false;
            }
            return true;
        }

        public virtual bool Setup(GameObject go, GameObject goMaker)
        {
            if (!this.Validate(go))
            {
                return false;
            }

            this.owner = go;
            this.maker = goMaker;
            // Clears the state left by any earlier use of this component before it is set up
            // again.
            this.markedAsRemoveRemotely = false;
            this.isRunning = false;
            foreach (BaseSubLogic logic in this.subLogics)
            {
                // Stops at the first sub-logic that fails; the ones before it stay set up.
                if (!logic.Setup(go, this))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false only for Restart; every other type leaves this running instance in place
        /// and returns true.
        /// </summary>
        public virtual bool Merge(StatusEffect other)
        {
            switch (other.duplicateDealType)
            {
                case DuplicateDealType.Discard:
                    break;

                case DuplicateDealType.ResetDuration:
                    this.remainingDuration = this.GetAdjustedDuration(other);
                    break;

                case DuplicateDealType.AddDuration:
                    // This adds to the time left. For example, 2 seconds left plus a new duration
                    // of 5 gives 7.
                    this.remainingDuration += this.GetAdjustedDuration(other);
                    break;

                case DuplicateDealType.Restart:
                    return false;

                case DuplicateDealType.Accumulate:
                    this.remainingDuration = this.GetAdjustedDuration(other);
                    // Each stack resets the timer, but only the first maxAccumulateTimes merges
                    // add a stack. With the default of 1, the first merge raises accumulatedTimes
                    // from 0 to 1; later merges only refresh the duration.
                    if (this.accumulatedTimes < this.maxAccumulateTimes)
                    {
                        this.Accumulate();
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// A hook that lets subclasses scale the duration; Merge and OnStart both read the duration
        /// through it.
        /// </summary>
        protected virtual float GetAdjustedDuration(StatusEffect effect)
        {
            return effect.duration;
        }

        private void Accumulate()
        {
            this.accumulatedTimes++;
            this.OnAccumuldate();
            foreach (BaseSubLogic logic in this.subLogics)
            {
                logic.OnAccumulate();
            }
        }

        protected virtual void OnAccumuldate()
        {
        }

        public virtual void OnStart()
        {
            this.isRunning = true;
            this.remainingDuration = this.GetAdjustedDuration(this);
            this.accumulatedTimes = 0;
            foreach (BaseSubLogic logic in this.subLogics)
            {
                logic.OnStart();
            }
        }

        public virtual void OnFinish()
        {
            foreach (BaseSubLogic logic in this.subLogics)
            {
                logic.OnFinish();
            }
            this.isRunning = false;
        }

        public virtual bool OnUpdate()
        {
            bool anyDoneableRunning = false;
            bool hasDoneableLogic = false;
            // Every sub-logic is updated each frame, whatever the lifecycle type.
            foreach (BaseSubLogic logic in this.subLogics)
            {
                bool running = logic.OnUpdate();
                if (logic.doneable)
                {
                    if (running)
                    {
                        anyDoneableRunning = true;
                    }
                    hasDoneableLogic = true;
                }
            }
            switch (this.lifecycle)
            {
                case Lifecycle.Duration:
                    // For example, with 0.01 left and a frame of 0.016, the remaining time drops
                    // below zero and the effect ends.
                    this.remainingDuration -= Time.deltaTime;
                    return (this.remainingDuration > 0f);

                case Lifecycle.Once:
                    return false;

                case Lifecycle.AllLogicDone:
                    // The effect keeps going while any doneable logic still reports that it is
                    // running; if no sub-logic is doneable, it never ends here.
                    return !hasDoneableLogic || anyDoneableRunning;
            }
            // Forever, and any value not handled above, keeps the effect running.
            return true;
        }

        public bool IsAnyLogicAvailable()
        {
            foreach (BaseSubLogic logic in this.subLogics)
            {
                if (logic.IsAvailable())
                {
                    return true;
                }
            }
            return false;
        }

        public GameObject owner { get; private set; }

        public GameObject maker { get; private set; }

        public int accumulatedTimes { get; private set; }

        /// <summary>
        /// This code clears the flag only in Setup.
        /// </summary>
        public bool markedAsRemoveRemotely { get; set; }

        public enum DuplicateDealType
        {
            Discard,
            ResetDuration,
            AddDuration,
            Restart,
            Accumulate
        }

        public enum Lifecycle
        {
            Duration,
            Once,
            Forever,
            AllLogicDone
        }
    }
}
