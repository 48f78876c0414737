/*
 * Drives an arrow that sits on the owner and points toward the nearest live enemy monster spawner
 * in the current level. Callers must call Setup first and then call Update each frame. Update
 * picks a new target when the current one is missing, inactive or fully dead, and asks
 * UpdateIndicator whether to show the arrow. Visibility changes are rate-limited by
 * visChangeInterval so the arrow does not flicker. Spawner distances are stored squared.
 */
using UnityEngine;

public class MapIndicator
{
    private FightableCharacter owner;
    private Transform indicator;

    private float sqrVisDisToSpawner;
    private float sqrInvisDisToSpawner;
    private float invisDisToOpponent;
    private float visChangeInterval;
    private bool ignoreHeight;

    private MonsterSpawner tarSpawner;

    private float nextVisChangeTime;

    public void Setup(FightableCharacter owner, Transform indicator, MapIndicatorArgs args)
    {
        this.owner = owner;
        this.indicator = indicator;

        sqrVisDisToSpawner = args.visDisToSpawner * args.visDisToSpawner;
        sqrInvisDisToSpawner = args.invisDisToSpawner * args.invisDisToSpawner;
        invisDisToOpponent = args.invisDisToOpponent;
        visChangeInterval = args.visChangeInterval;
        ignoreHeight = args.ignoreHeight;

        // A zero next-change time means the first visibility change is not delayed.
        nextVisChangeTime = 0;
        tarSpawner = null;

        if (indicator)
        {
            // The arrow starts hidden and appears only after Update decides it should.
            indicator.gameObject.SetActive(false);
        }
    }

    public void Update()
    {
        if (!owner || !indicator)
        {
            return;
        }

        if (!tarSpawner || !tarSpawner.gameObject.activeSelf || tarSpawner.IsAllDead())
        {
            SetupTarget(owner.transform);
        }

        // With no target, the short-circuit keeps UpdateIndicator from running and the arrow is
        // asked to hide.
        bool newVis = tarSpawner && UpdateIndicator();
        if (newVis != indicator.gameObject.activeSelf)
        {
            // A change that arrives too soon is not queued; it is checked again every frame. With
            // an interval of 1, showing at 10 s blocks hiding until after 11 s.
            if (Time.time > nextVisChangeTime)
            {
                indicator.gameObject.SetActive(newVis);
                nextVisChangeTime = Time.time + visChangeInterval;
            }
        }
    }

    /// <summary>
    /// Leaves tarSpawner null when there is no level or no eligible spawner.
    /// </summary>
    private void SetupTarget(Transform center)
    {
        tarSpawner = null;

        GameObject curLevel = SceneManager.GetCurLevelInstance();
        if (!curLevel)
        {
            return;
        }

        MonsterSpawner[] spawners = curLevel.GetComponentsInChildren<MonsterSpawner>();

        float minDis = float.MaxValue;
        foreach (MonsterSpawner spawner in spawners)
        {
            if (!spawner.gameObject.activeSelf || spawner.IsAllDead())
            {
                continue;
            }

            // Team -1 disables the same-team filter, so every live spawner is a candidate.
            if (owner.characterTeam != -1 && owner.characterTeam == spawner.monsterTeam)
            {
                continue;
            }

            // The nearest spawner by full 3D distance from center wins, and ties keep the first
            // one found.
            float dis = Vector3.Distance(center.position, spawner.transform.position);
            if (dis < minDis)
            {
                minDis = dis;
                tarSpawner = spawner;
            }
        }
    }

    private bool UpdateIndicator()
    {
        Vector3 dir = tarSpawner.transform.position - owner.transform.position;
        // The distance is taken before height is flattened, so the thresholds use true 3D distance
        // even when ignoreHeight is set.
        float sqrDis = dir.sqrMagnitude;

        if (ignoreHeight)
        {
            dir.y = 0;
        }
        // A zero direction falls back to the owner's facing instead of normalizing a zero vector.
        // Position and facing are updated even when the method returns false.
        indicator.forward = dir != Vector3.zero ? dir.normalized : owner.transform.forward;
        indicator.position = owner.transform.position;

        // With an invisible radius of 5 and a visible radius of 20, the arrow hides at 3. At 10 it
        // hides once spawning is complete. At 30 it shows unless an opponent is near.
        if (sqrDis < sqrInvisDisToSpawner)
        {
            return false;
        }
        else if (sqrDis < sqrVisDisToSpawner)
        {
            if (tarSpawner.IsSpawnCompleted())
            {
                return false;
            }
        }

        // The opponent radius is passed unsquared. Any opponent within it hides the arrow whatever
        // the spawner distance.
        if (FactionManager.Instance.FindOpponent(owner, invisDisToOpponent, CharacterFindMode.Closest) != null)
        {
            return false;
        }

        return true;
    }
}
