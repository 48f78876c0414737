/*
 * Adds gender-specific animations from a resource prefab to an Animation component, choosing the
 * man or woman resource name.
 */
using UnityEngine;

/**
 *  Load animation of player from resource and replace the animation component
 **/
public class PlayerAnimationLoader : MonoBehaviour
{
    [System.Serializable]
    public class AnimationPrefab
    {
        public string man;
        public string woman;
    }

    public AnimationPrefab animPrefab;

    public void Load(PlayerGender gender, System.Action loaded)
    {
        Load(gender, GetComponent<Animation>(), loaded);
    }

    /// <summary>
    /// loaded runs once on every path: immediately when there is no destination component or
    /// resource name, otherwise after the load, even if it yielded nothing. AIDetail relies on this
    /// to become ready.
    /// </summary>
    public void Load(PlayerGender gender, Animation destAnm, System.Action loaded)
    {
        if (!destAnm)
        {
            CommonExtern.SafeCall(loaded);
            return;
        }

        string resName = (gender == PlayerGender.Man) ? animPrefab.man : animPrefab.woman;
        if (string.IsNullOrEmpty(resName))
        {
            CommonExtern.SafeCall(loaded);
            return;
        }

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
                        CommonExtern.Extend(destAnm, tempAnim, true);
                    }
                }
            }

            CommonExtern.SafeCall(loaded);
        });
    }
}
