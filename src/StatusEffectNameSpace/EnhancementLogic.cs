/*
 * Applies a set of stat enhancements to the character while any of its conditions hold. OnStart
 * fills enhancement from effectData and seeds accumulatedEnhancement with one copy. OnUpdate
 * registers the total under the status effect's name when the conditions pass and unregisters it
 * when they fail, with isEnhanced tracking which state applies. Each stack merges another copy and
 * registers it again if it is active.
 */
using UnityEngine;

namespace StatusEffectNameSpace
{
    public class EnhancementLogic : CharacterBaseLogic
    {
        public LogicConditionBase[] conditions = new LogicConditionBase[0];

        public CharacterEnhancement enhancement;

        CharacterEnhancement accumulatedEnhancement = new CharacterEnhancement();

        /// <summary>
        /// Mirrors whether the registration is currently on the character, so register and
        /// unregister calls stay paired.
        /// </summary>
        bool isEnhanced;

        public override void OnStart()
        {
            if (effectData != null)
            {
                enhancement.From(effectData,character);
            }

            foreach (var condition in conditions)
            {
                condition.HandleInit(character, statusEffect);
            }

            // Reset before merging, so a restart begins from one stack rather than from the
            // previous total.
            accumulatedEnhancement.Reset();
            accumulatedEnhancement.Merge(enhancement);

            isEnhanced = false;
        }

        public override void OnFinish()
        {
            if (isEnhanced)
            {
                character.UnregisterEnhancement(statusEffect.name);
            }
        }

        public override bool OnUpdate()
        {
            bool enhancable = EvaluateConditions();

            if (enhancable)
            {
                if (!isEnhanced)
                {
                    character.RegisterEnhancement(statusEffect.name, accumulatedEnhancement);
                    isEnhanced = true;
                }
            }
            else
            {
                if (isEnhanced)
                {
                    character.UnregisterEnhancement(statusEffect.name);
                    isEnhanced = false;
                }
            }

            return true;
        }

        public override void OnAccumulate()
        {
            base.OnAccumulate();
            accumulatedEnhancement.Merge(enhancement);
            if (isEnhanced)
            {
                // Registering again pushes the larger total while the enhancement is active; when
                // it is inactive, the next OnUpdate registers the new total.
                character.RegisterEnhancement(statusEffect.name, accumulatedEnhancement);
            }
        }

        public override bool IsAvailable()
        {
            // The conditions also gate availability, so the logic reports unavailable whenever
            // they fail at the time of the check.
            bool enhancable = EvaluateConditions();
            return base.IsAvailable() && enhancable;
        }

        /// <summary>
        /// ORs the conditions with no extra arguments; an empty array counts as passing.
        /// </summary>
        bool EvaluateConditions()
        {
            if (conditions.Length == 0)
            {
                return true;
            }

            foreach (var condition in conditions)
            {
                if (condition.HandleEvaluate(character, ConditionArgs.INVALID))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
