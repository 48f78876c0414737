/*
 * Adds a pet's battle animations from a resource prefab to its Animation component, but only in a
 * test scene or during the battle stage. Loading finishes in a callback. A missing name, Animation
 * component, resource or prefab component leaves the animations unchanged.
 */
using UnityEngine;

/**
 *  Load animation of pet from resource and replace the animation component
 **/
public class PetAnimationLoader : MonoBehaviour
{
    public string battleAnimPrefab;

    public void Load()
    {
        if (ZENVOVIO.GameManager.Instance.inTestScene || Singleton<BattleManager>.Instance.IsInBattleStage())
        {
            Load(battleAnimPrefab);
        }
    }

    private void Load(string resName)
    {
            if (string.IsNullOrEmpty(resName))
            {
                return;
            }

            var anim = GetComponent<Animation>();
            if (anim == null)
            {
                return;
            }

            // Unlike PlayerAnimationLoader, no completion callback is offered, so callers cannot
            // tell when the clips arrive.
            ResourceManager.Instance.LoadAnimation(resName, (Resource res) =>
            {
                if (res != null)
                {
                    GameObject prefab = res.prefab as GameObject;
                    if (prefab)
                    {
                        Animation tempAnim = prefab.GetComponent<Animation>();
                        if (tempAnim)
                        {
                            CommonExtern.Extend(anim, tempAnim, false);
                        }
                    }
                }
            });
    }
}
