using System;
using UnityEngine;

public static class GeometryUtilityUser
{
    /// <summary>
    /// GeometryUtility.CalculateFrustumPlanes into a kept array, so a caller testing every frame
    /// reuses one array; it is made (six planes) only when missing or of another size.
    /// </summary>
    public static void CalculateFrustumPlanes(Camera camera, ref Plane[] planes)
    {
        Plane[] computed = GeometryUtility.CalculateFrustumPlanes(camera);
        if (planes == null || planes.Length != computed.Length)
        {
            planes = new Plane[computed.Length];
        }
        Array.Copy(computed, planes, computed.Length);
    }
}
