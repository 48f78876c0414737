/*
 * Spawns a map indicator from a configured template for a battle target. It hands the target, the
 * indicator and its tuning values to a single MapIndicator, and Update ticks that MapIndicator
 * every frame.
 */
using UnityEngine;

[System.Serializable]
public class MapIndicatorArgs
{
    public GameObject template;

    public bool ignoreHeight = false;
    public float visDisToSpawner = 15f;
    public float invisDisToSpawner = 2f;
    public float invisDisToOpponent = 10f;
    public float visChangeInterval = 2f;
}

public class BattlePVEUI : MonoBehaviour
{
    public MapIndicatorArgs mapIndicator;
    MapIndicator mapIndWrapper = new MapIndicator();

    void Update()
    {
        mapIndWrapper.Update();
    }

    public void AddMapIndicator(GameObject target)
    {
        // Returns without spawning when the global setting is off, the target is missing, or no
        // template is assigned.
        if (!GameSettings.mapIndicator)
        {
            return;
        }
        if (!target || !mapIndicator.template)
        {
            return;
        }

        Transform ind = ((GameObject)GameObject.Instantiate(mapIndicator.template)).transform;
        // The new indicator is attached under the target's parent rather than under the target
        // itself.
        ind.AttachToParent(target.transform.parent, false);

        mapIndWrapper.Setup(target.GetComponent<FightableCharacter>(), ind, mapIndicator);
    }
}
