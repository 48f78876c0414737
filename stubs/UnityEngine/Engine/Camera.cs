// Stand-in for UnityEngine.Camera: holds its settings and converts points from its transform, field of view and Screen's size; renders nothing.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera tagged "MainCamera" in the scene.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam != null && cam.isActiveAndEnabled && cam.gameObject.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = TargetWidth;
                float h = TargetHeight;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        private float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
        }

        private float TargetWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private float TargetHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        /// <summary>
        /// Draws nothing, unlike Unity, where calling Render draws the camera's view by hand.
        /// </summary>
        public void Render()
        {
        }

        // Camera space: x right, y up, z forward along the camera's view.
        private Vector3 ToCameraSpace(Vector3 world)
        {
            return Quaternion.Inverse(transform.rotation) * (world - transform.position);
        }

        private Vector3 FromCameraSpace(Vector3 local)
        {
            return transform.position + transform.rotation * local;
        }

        // Half extents of the view at distance 1 (perspective) or at any distance (orthographic).
        private void HalfExtents(out float halfW, out float halfH)
        {
            if (orthographic)
            {
                halfH = orthographicSize;
            }
            else
            {
                halfH = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            }
            halfW = halfH * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToCameraSpace(position);
            float halfW, halfH;
            HalfExtents(out halfW, out halfH);
            float x, y;
            if (orthographic)
            {
                x = local.x / halfW;
                y = local.y / halfH;
            }
            else
            {
                float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
                x = local.x / (z * halfW);
                y = local.y / (z * halfH);
            }
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfW, halfH;
            HalfExtents(out halfW, out halfH);
            float x = position.x * 2f - 1f;
            float y = position.y * 2f - 1f;
            Vector3 local;
            if (orthographic)
            {
                local = new Vector3(x * halfW, y * halfH, position.z);
            }
            else
            {
                local = new Vector3(x * halfW * position.z, y * halfH * position.z, position.z);
            }
            return FromCameraSpace(local);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float w = r.width > 0f ? r.width : 1f;
            float h = r.height > 0f ? r.height : 1f;
            return new Vector3((position.x - r.x) / w, (position.y - r.y) / h, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, (far - near).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        // The six view planes (left, right, bottom, top, near, far) with normals pointing inwards.
        internal Plane[] FrustumPlanes()
        {
            Vector3 pos = transform.position;
            Quaternion rot = transform.rotation;
            Vector3 f = rot * Vector3.forward;
            Vector3 r = rot * Vector3.right;
            Vector3 u = rot * Vector3.up;
            float halfW, halfH;
            HalfExtents(out halfW, out halfH);
            Plane[] planes = new Plane[6];
            if (orthographic)
            {
                planes[0] = new Plane(r, pos - r * halfW);
                planes[1] = new Plane(-r, pos + r * halfW);
                planes[2] = new Plane(u, pos - u * halfH);
                planes[3] = new Plane(-u, pos + u * halfH);
            }
            else
            {
                planes[0] = new Plane((r + f * halfW).normalized, pos);
                planes[1] = new Plane((-r + f * halfW).normalized, pos);
                planes[2] = new Plane((u + f * halfH).normalized, pos);
                planes[3] = new Plane((-u + f * halfH).normalized, pos);
            }
            planes[4] = new Plane(f, pos + f * nearClipPlane);
            planes[5] = new Plane(-f, pos + f * farClipPlane);
            return planes;
        }
    }
}
