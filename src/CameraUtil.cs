using UnityEngine;

public static class CameraUtil
{
    /// <summary>
    /// Where camera must stand, keeping its rotation and its depth to worldPos, for worldPos to be
    /// at the centre of the screen; offset is added to that position.
    /// </summary>
    public static Vector3 CameraOnScreen(Vector3 worldPos, Vector3 offset, Camera camera)
    {
        Transform tr = camera.transform;
        Vector3 toTarget = worldPos - tr.position;
        Vector3 centre = tr.position + tr.forward * Vector3.Dot(toTarget, tr.forward);
        return tr.position + (worldPos - centre) + offset;
    }
}
