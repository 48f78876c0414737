/*
 * Each frame moves this object to the point UIUtils.TryGetFXPos gives for uiObject on fxPlane, and
 * leaves it in place when that fails.
 */
using UnityEngine;

public class UIFollowUIObject : MonoBehaviour
{
    public GameObject uiObject;
    public Plane fxPlane;

    void Update()
    {
        Vector3 fxPos;
        if (uiObject != null && UIUtils.TryGetFXPos(gameObject, fxPlane, uiObject, out fxPos))
        {
            transform.position = fxPos;
        }
    }
}
