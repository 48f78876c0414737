/*
 * Flickers this object each frame by picking a random uniform scale and a random z rotation within
 * the set ranges, keeping the x and y angles.
 */
using UnityEngine;

public class FireEffect : MonoBehaviour
{
    private Transform tr;
    public float localScaleRandomMin = 0.2f;
    public float localScaleRandomMax = 1.5f;
    public float localEulerAnglesRandomMin = 0.0f;
    public float localEulerAnglesRandomMax = 120.0f;

    // Use this for initialization
    void Start()
    {
        // Caches the Transform for Update.
        tr = transform;
    }

    void Update()
    {
        tr.localScale = Vector3.one * Random.Range(localScaleRandomMin, localScaleRandomMax);
        Vector3 euler = tr.localEulerAngles;
        euler.z= Random.Range(localEulerAnglesRandomMin, localEulerAnglesRandomMax);
        tr.localEulerAngles = euler;
    }
}
