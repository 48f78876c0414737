/*
 * Spawns a timed sequence of child effects. On Start, each part is instantiated after its delay
 * under this object, at its local offset and rotation, and non-looping parts are destroyed after
 * their lifeTime. Unless some part loops, the whole object is destroyed once all delays and
 * lifetimes plus a half-second margin have passed. PreloadFXs instead instantiates every part at
 * once and recurses into nested sequencers.
 */
using UnityEngine;

public class EffectSequencer : MonoBehaviour
{
    [System.Serializable]
    public class ExplosionPart
    {
        public GameObject gameObject;
        public float delay;
        public float lifeTime;
        public bool loop;
        public Vector3 offset = Vector3.zero;
        public Vector3 rotation = Vector3.zero;
    }

    private const float DEFAULT_EXTRA_LIFETIME = 0.5f;

    public ExplosionPart[] noneParticleEffects;

    public void PreloadFXs()
    {
        foreach (ExplosionPart explosionPart in noneParticleEffects)
        {
            CreateEffect(explosionPart, true);
        }
    }

    // Use this for initialization
    void Start()
    {
        bool hasLoop = false;
        float totalLifeTime = DEFAULT_EXTRA_LIFETIME;

        foreach (ExplosionPart explosionPart in noneParticleEffects)
        {
            StartCoroutine(InstantiateEffect(explosionPart));
            hasLoop |= explosionPart.loop;
            // The lifetimes are summed, not maxed: parts (delay 1, life 2) and (delay 0, life 1)
            // give 0.5 + 3 + 1 = 4.5 seconds.
            totalLifeTime += (explosionPart.delay + explosionPart.lifeTime);
        }

        if (!hasLoop)
        {
            Destroy(gameObject, totalLifeTime);
        }
    }

    System.Collections.IEnumerator InstantiateEffect(ExplosionPart info)
    {
        yield return new WaitForSeconds(info.delay);
        GameObject effect = CreateEffect(info);
        // Looping parts are never destroyed here and live as long as this object.
        if (effect != null && !info.loop)
        {
            Destroy(effect, info.lifeTime);
        }
    }

    GameObject CreateEffect(ExplosionPart template, bool preload = false)
    {
        if (template.gameObject != null)
        {
            GameObject effect = Instantiate(template.gameObject) as GameObject;
            effect.transform.parent = transform;
            effect.transform.localPosition = template.offset;
            effect.transform.localEulerAngles = template.rotation;
            CommonExtern.SetLayerIncludeChildren(effect, gameObject.layer);

            if (preload)
            {
                EffectSequencer seq = effect.GetComponent<EffectSequencer>();
                if (seq != null)
                {
                    seq.PreloadFXs();
                }
            }
            return effect;
        }
        else
        {
            return null;
        }
    }
}
