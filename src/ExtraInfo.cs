/*
 * Attaches an arbitrary object to a GameObject and drops the reference when it is destroyed.
 */
using UnityEngine;

class ExtraInfo : MonoBehaviour
{
    public object info;

    private void OnDestroy()
    {
        info = null;
    }
}
