/*
 * Draws red wireframe boxes in the editor scene view around this object's box or mesh collider,
 * sized by the collider's world-space bounds.
 */
using UnityEngine;

public class BlockBox : MonoBehaviour {

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        BoxCollider bc = collider as BoxCollider;
        if (bc != null)
        {
            Gizmos.DrawWireCube(transform.position + bc.center, bc.bounds.size);
        }
        MeshCollider mc = collider as MeshCollider;
        if (mc != null)
        {
            Gizmos.DrawWireCube(transform.position, mc.bounds.size);
        }
    }
}
