// Stand-in for UnityEngine's scene render settings, lightmap types, Light, StaticBatchingUtility and GeometryUtility: static state held, frustum tests computed.
using System;

namespace UnityEngine
{
    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    public enum ColorSpace
    {
        Uninitialized = -1,
        Gamma = 0,
        Linear = 1
    }

    public enum LightmapsMode
    {
        NonDirectional = 0,
        CombinedDirectional = 1,
        SeparateDirectional = 2,
        SingleLighting = 0,
        DualLighting = 1,
        Directional = 2
    }

    public sealed partial class LightProbes : Object
    {
    }

    public static partial class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity = 0.01f;
        public static float fogStartDistance = 0f;
        public static float fogEndDistance = 300f;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox;
    }

    public partial class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public static partial class StaticBatchingUtility
    {
        // Nothing is drawn, so batching changes nothing.
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }

    public static partial class GeometryUtility
    {
        // The camera's six view planes (left, right, bottom, top, near, far), normals inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return camera.FrustumPlanes();
        }

        // True when the box is inside or crosses every plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center;
            Vector3 e = bounds.extents;
            for (int i = 0; i < planes.Length; i++)
            {
                Vector3 n = planes[i].normal;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                float d = Vector3.Dot(n, c) + planes[i].distance;
                if (d + r < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
