/*
 * Keeps a character's status effects, ticks them each frame and notifies listeners when effects
 * are added or removed. AddStatus merges an effect into an existing one of the same name or
 * replaces it. Removal paths call OnFinish and then onEffectRemoved, and Update skips all ticking
 * while the owner's sync agent is a slave. Two static lists, shared by every controller, serve as
 * scratch space: one snapshots the effects for iteration, and one batches removed effects for
 * ProcessRemovedStatus to finish, notify and clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using StatusEffectNameSpace;

public class StatusController : MonoBehaviour
{
    public Action<StatusEffect, GameObject> onEffectAdded;
    public Action<StatusEffect, bool> onEffectRemoved;

    private Character owner;
    /// <summary>
    /// Static scratch buffers reused by every instance; both are emptied at the end of the methods
    /// that fill them.
    /// </summary>
    private static List<StatusEffect> currentStatuses = new List<StatusEffect>();
    private static List<StatusEffect> removedStatus = new List<StatusEffect>();
    private List<StatusEffect> statusEffects = new List<StatusEffect>();

    public void Setup(Character owner = null)
    {
        this.owner = owner;
    }

    private void OnEffectAdded(StatusEffect effect, GameObject goMaker)
    {
        if (onEffectAdded != null)
        {
            onEffectAdded(effect, goMaker);
        }
    }

    private void OnEffectRemoved(StatusEffect effect, bool removeRemotely)
    {
        if (onEffectRemoved != null)
        {
            onEffectRemoved(effect, removeRemotely);
        }
    }

    private void Update()
    {
        // With no owner set, effects are always ticked.
        if (owner && owner.syncAgent.isSlave)
        {
            return;
        }

        // Iterates a snapshot because RemoveStatus deletes from statusEffects, which would shift
        // indices mid-loop. An effect whose OnUpdate returns false is removed by name, which takes
        // the first effect with that name.
        currentStatuses.AddRange(statusEffects);
        for (int i = 0; i < currentStatuses.Count; i++)
        {
            var status = currentStatuses[i];
            if (!status.OnUpdate())
            {
                RemoveStatus(status.name);
            }
        }
        currentStatuses.Clear();
    }

    private void ProcessRemovedStatus()
    {
        int count = removedStatus.Count;
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                var status = removedStatus[i];
                status.OnFinish();
                // Batched removals always report removeRemotely as false.
                OnEffectRemoved(status, false);
            }
            removedStatus.Clear();
        }
    }

    /// <summary>
    /// Adds a status effect, merging it into an existing one of the same name when possible
    /// </summary>
    public bool AddStatus(StatusEffect effect, GameObject goMaker = null)
    {
        if (effect == null)
        {
            return false;
        }
        if (!effect.Validate(gameObject))
        {
            return false;
        }

        // Only the first effect with the same name is considered. A successful Merge ends the
        // call; otherwise the old effect is queued and finished before the new one is set up, even
        // if that setup later fails.
        for (int i = 0; i < statusEffects.Count; i++)
        {
            var status = statusEffects[i];
            if (status.name == effect.name)
            {
                if (status.Merge(effect))
                {
                    return true;
                }

                statusEffects.RemoveAt(i);
                removedStatus.Add(status);
                break;
            }
        }

        ProcessRemovedStatus();
        if (effect.Setup(gameObject, goMaker))
        {
            effect.OnStart();
            statusEffects.Add(effect);
            OnEffectAdded(effect, goMaker);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes a specific status effect
    /// </summary>
    /// <param name="statusEffectName">The name of the effect we want to remove</param>
    public bool RemoveStatus(string statusEffectName, bool isSlave = false, bool removeRemotely = false)
    {
        for (int i = 0; i < statusEffects.Count; i++)
        {
            var status = statusEffects[i];
            if (status.name == statusEffectName)
            {
                // On a slave asked to remove remotely, the first call only marks the effect and
                // leaves it in place; a later call with the same flags finds it marked and removes
                // it.
                if (isSlave && removeRemotely)
                {
                    if (!status.markedAsRemoveRemotely)
                    {
                        status.markedAsRemoveRemotely = true;
                        return true;
                    }
                }
                                
                statusEffects.RemoveAt(i);

                status.OnFinish();
                OnEffectRemoved(status, removeRemotely);
                
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes all status effect
    /// </summary>
    public void RemoveAllStatuses()
    {
        removedStatus.AddRange(statusEffects);
        statusEffects.Clear();

        ProcessRemovedStatus();
    }

    public void RemoveAllStatuses(Predicate<StatusEffect> check)
    {
        // The index only advances past kept effects, because RemoveAt moves the next effect into
        // slot i; for example, removing A from [A, B, C] leaves B at index 0 for the next check.
        for (int i = 0; i < statusEffects.Count; )
        {
            var status = statusEffects[i];
            if (check(statusEffects[i]))
            {
                statusEffects.RemoveAt(i);
                removedStatus.Add(status);
            }
            else
            {
                ++i;
            }
        }

        ProcessRemovedStatus();
    }

    /// <summary>
    /// Get the status effect object.
    /// </summary>
    public StatusEffect GetStatus(string statusEffectName)
    {
        for (int i = 0; i < statusEffects.Count; i++)
        {
            var s = statusEffects[i];
            if (s.name == statusEffectName)
            {
                return s;
            }
        }

        return null;
    }

    /// <summary>
    /// Determines whether this instance contains the status effect.
    /// </summary>
    public bool ContainsStatus(string statusEffectName)
    {
        return GetStatus(statusEffectName) != null;
    }

    /// <summary>
    /// Determines whether this instance contains the status effect
    /// and the status is available.
    /// </summary>
    public bool IsStatusAvailable(string statusEffectName)
    {
        for (var i = 0; i < statusEffects.Count; ++i)
        {
            var s = statusEffects[i];
            if (s.name == statusEffectName)
            {
                // Only the first effect with this name decides the result.
                return s.IsAnyLogicAvailable();
            }
        }

        return false;
    }

    /// <summary>
    /// Gets the all status.
    /// </summary>
    public List<StatusEffect> GetAllStatuses()
    {
        // Returns the live list rather than a copy, so changes made by the caller alter the
        // controller's effects.
        return statusEffects;
    }


    /// <summary>
    /// Certain debuff status effect exists in status effect list
    /// </summary>
    public bool ContainsDebuff()
    {
        for (int i = 0; i < statusEffects.Count; i++)
        {
            var s = statusEffects[i];
            if (s.effectType == StatusEffectType.Debuff)
            {
                return true;
            }
        }

        return false;
    }

    public void RemoveAllDebuffs()
    {
        for (int i = 0; i < statusEffects.Count; )
        {
            var s = statusEffects[i];
            if (s.effectType == StatusEffectType.Debuff)
            {
                statusEffects.RemoveAt(i);
                removedStatus.Add(s);
            }
            else
            {
                ++i;
            }
        }

        ProcessRemovedStatus();
    }
}
