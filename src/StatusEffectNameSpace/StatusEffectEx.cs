/*
 * Extends StatusEffect with visual effects chosen by character class, audio, repulsion and
 * dependency between effects, and a stack-count tag effect. Validate stores the target's
 * FightableCharacter in the character field, and the later steps read it from there. Without it,
 * they fall back to default durations, the default FX and no dependency checks. OnStart removes
 * repulsive effects, plays the chosen FX and audio, and OnFinish stops them unless keepOnEnd is
 * set. OnUpdate ends the effect once none of the dependent effects remain.
 */
using UnityEngine;
using System;

namespace StatusEffectNameSpace
{
    public class StatusEffectEx : StatusEffect
    {
        [Serializable]
        public class StatusFX : BaseFX
        {
            /// <summary>
            /// When true, the FX stays after the effect ends, unless StopFX is called with force.
            /// </summary>
            public bool keepOnEnd = false;
        }

        [Serializable]
        public class StatusAudio : BaseAudioInfo
        {
            public bool keepOnEnd = false;
        }

        [Serializable]
        public class ClassifiedFX
        {
            public string fxClass;
            public StatusFX fx;
        }

        [EnumFlag]
        public InvincibleStatusMask uselessOnInvincibleStatus = 0;

        public string[] repulsiveStatusEffects = new string[0];
        // if not empty, effect will stopped if none of the given status exists
        public string[] dependentStatusEffects = new string[0];

        public StatusFX statusFX;
        public ClassifiedFX[] classifiedFXs;
        public StatusAudio statusAudio;

        public bool enableAccumulatedTag = false;
        public StatusFX accumulatedTagFX;

        private FightableCharacter character;
        private StatusFX currentFX;

        public override bool Validate(GameObject go)
        {
            if (!base.Validate(go))
            {
                return false;
            }

            character = go.GetComponent<FightableCharacter>();
            // The immunity and dependency checks run only for characters that are not sync slaves.
            // Slave characters accept any effect that passes base validation.
            if (character != null && !character.syncAgent.isSlave)
            {
                if ((character.ContainsInvincibleStatus(InvincibleStatusMask.Machine)
                        || character.TestImmune(this)
                        || character.TestAdditionalStatusEffectImmnue(this.name)
                        || !CheckDependentStatusEffects()))
                {
                    return false;
                }
            }

            return true;
        }

        protected override float GetAdjustedDuration(StatusEffect effect)
        {
            if (character)
            {
                float ratio = character.GetBuffTimeBonus(effect.name);
                float extraRatio = character.GetExtraBuffTimeBonus(effect.name);
                // Both bonuses multiply the base duration. For example, duration 10 with ratio 0.2
                // and extraRatio 0.5 gives 10 × 1.2 × 1.5 = 18. Bonuses that push the result below
                // zero are clamped to 0.
                return Math.Max(0.0f, effect.duration * (1.0f + ratio) * (1.0f + extraRatio));
            }

            return base.GetAdjustedDuration(effect);
        }

        public override void OnStart()
        {
            base.OnStart();

            HandleRepulsiveStatusEffects();

            currentFX = CalcCurrentFX();
            PlayFX(currentFX);

            if (statusAudio.IsValid())
            {
                statusAudio.audioSource = statusAudio.Play(owner);
            }
        }

        public override bool OnUpdate()
        {
            return base.OnUpdate() && CheckDependentStatusEffects();
        }

        public override void OnFinish()
        {
            base.OnFinish();
            StopFX(currentFX);
            StopFX(accumulatedTagFX);

            if (statusAudio.audioSource != null && !statusAudio.keepOnEnd)
            {
                SoundManager.Instance.StopAllSound(statusAudio.audioSource);
            }
        }

        protected override void OnAccumuldate()
        {
            base.OnAccumuldate();
            if (enableAccumulatedTag)
            {
                string[] fxPaths = GameGlobalSettings.Instance.characterOptions.accumulatedTagFXNames;
                // accumulatedTimes 1 uses the first path. The old tag FX is force-stopped even if
                // it has keepOnEnd, so tags never pile up. Out-of-range counts leave the current
                // tag unchanged.
                int index = accumulatedTimes - 1;
                if (index >= 0 && index < fxPaths.Length)
                {
                    StopFX(accumulatedTagFX, true);
                    accumulatedTagFX.stateFXName = fxPaths[index];
                    PlayFX(accumulatedTagFX);
                }
            }
        }

        private void PlayFX(StatusFX fx)
        {
            if (!fx.IsValid())
            {
                return;
            }

            // The instance comes back through a callback. If the effect has already stopped
            // running by then, the instance is stopped at once unless keepOnEnd is set, so no FX
            // is left without an owner.
            FXManager.Instance.Play(fx.ExportFXInfo(owner), instance => {
                if (this.isRunning) {
                    fx.fxInstance = instance;
                } else if (!fx.keepOnEnd) {
                    FXManager.Instance.Stop(instance);
                }
            });
        }

        private void StopFX(StatusFX fx, bool force = false)
        {            
            if (fx.fxInstance != null
                && (force || !fx.keepOnEnd))
            {
               FXManager.Instance.Stop(fx.fxInstance);
            }
        }

        private StatusFX CalcCurrentFX()
        {
            // The first ClassifiedFX whose class matches the character's class wins. With no
            // character, no class or no match, statusFX is used.
            if (character && !String.IsNullOrEmpty(character.fxClass))
            {
                foreach (ClassifiedFX item in classifiedFXs)
                {
                    if (item.fxClass == character.fxClass)
                    {
                        return item.fx;
                    }
                }
            }
            return statusFX;
        }

        private void HandleRepulsiveStatusEffects()
        {
            foreach (string name in repulsiveStatusEffects)
            {
                // An effect never removes itself, even if its own name is in the list.
                if (name != this.name && character)
                {
                    character.RemoveStatusEffect(name);
                }
            }
        }

        private bool CheckDependentStatusEffects()
        {
            // Any single dependent effect on the character is enough to keep this one going.
            if (dependentStatusEffects.Length == 0 || !character)
            {
                return true;
            }

            foreach (string name in dependentStatusEffects)
            {
                if (character.ContainsStatusEffect(name))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
