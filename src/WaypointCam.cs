/*
 * Gathers every Transform under this object, including its own, into the static array that FlyCam
 * follows, and draws sphere gizmos at each one in the editor.
 */
using UnityEngine;

public class WaypointCam : MonoBehaviour {

    public static Transform[] waypoints;
    public Color WaypointsColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
    public bool draw = true;
    void Awake()
    {
        waypoints = gameObject.GetComponentsInChildren<Transform>();
    }

    void OnDrawGizmos()
    {
        if (draw)
        {
            // Refreshes the array each time gizmos draw, so waypoints edited in the editor show up
            // without entering play mode.
            waypoints = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform t in waypoints)
            {
                Gizmos.color = WaypointsColor;
                Gizmos.DrawSphere(t.position, 1f);
                Gizmos.color = WaypointsColor;
                Gizmos.DrawWireSphere(t.position, 6f);
            }
        }
    }
}
