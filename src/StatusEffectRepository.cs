/*
 * Builds a lookup from effect name to StatusEffect, gathered from the StatusEffectManager
 * components on a list of GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;
using StatusEffectNameSpace;

public class StatusEffectRepository
{
    private Dictionary<string, StatusEffect> repository = new Dictionary<string, StatusEffect>();

    public StatusEffectRepository()
    {
    }

    public void Build(List<GameObject> providers)
    {
        // A rebuild starts empty. Null objects and objects without a manager are skipped.
        this.repository.Clear();

        for (int i = 0; i < providers.Count; ++i)
        {
            GameObject go = providers[i];
            if (go)
            {
                StatusEffectManager mgr = go.GetComponent<StatusEffectManager>();
                if (mgr)
                {
                    LoadEffects(mgr);
                }
            }
        }
    }

    private void LoadEffects(StatusEffectManager mgr)
    {
        foreach (StatusEffect effect in mgr.statusEffects)
        {
            // The first effect loaded under a name wins. Later duplicates are only logged, so
            // provider order decides which one is kept.
            if (!this.repository.ContainsKey(effect.name))
            {
                this.repository[effect.name] = effect;
            }
            else
            {
                DebugEx.LogErrorFormatted("Duplicated status effect: {0}", effect.name);
            }
        }        
    }

    public StatusEffect GetStatusEffect(string name)
    {
        // Unknown names return null instead of throwing.
        if (this.repository.ContainsKey(name))
        {
            return this.repository[name];
        }

        return null;
    }
}
