/*
 * Turns a zoom gesture into CameraPositioner.currentDistance. Update runs a begin, zooming and end
 * cycle around an IZoom, which is the two-finger ZoomTouch as assigned. On begin, the current
 * distance is stored. On each later frame, the gesture's change times zoomFactor is subtracted
 * from the stored distance, and the result is clamped to distanceMin..distanceMax.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(CameraPositioner))]
public class CameraZoomer : MonoBehaviour
{
    public float distanceMin = 10.0f;
    public float distanceMax = 20.0f;
    public float zoomFactor = 0.05f;

    private Camera cam;
    private CameraPositioner positioner;
    private float startDis = 0.0f;
    private bool isZooming = false;

    private IZoom zoom = new ZoomTouch();

    void Awake()
    {
        cam = GetComponent<Camera>();
        positioner = GetComponent<CameraPositioner>();

        isZooming = false;
    }

    void Update()
    {
        // Nothing happens while the GameMainCamera singleton has lockZoom set. A gesture in
        // progress is then neither updated nor ended until the lock clears.
        if (!cam || !positioner || Singleton<GameMainCamera>.Instance.lockZoom)
        {
            return;
        }

        if (zoom.IsZooming())
        {
            if (!isZooming)
            {
                // The first gesture frame only records the starting state; the distance starts
                // changing on the next frame.
                OnZoomBegin();
            }
            else
            {
                OnZooming();
            }
        }
        else 
        {
            if (isZooming)
            {
                OnZoomEnd();
            }
        }
    }

    void OnZoomBegin()
    {
        isZooming = true;
        startDis = positioner.currentDistance;

        zoom.OnZoomBegin();
    }

    void OnZoomEnd()
    {
        isZooming = false;

        zoom.OnZoomEnd();
    }

    void OnZooming()
    {
        float diff = zoom.OnZooming();
        if (diff == 0.0f)
            return;

        // Example: startDis 15, with fingers spread 40 pixels wider and factor 0.05, gives 15 − 2
        // = 13. Spreading the fingers moves the camera closer.
        float dis = startDis - diff * zoomFactor;
        positioner.currentDistance = Mathf.Clamp(dis, distanceMin, distanceMax);
    }

    #region Interface Zoom

    interface IZoom
    {
        bool IsZooming();
        void OnZoomBegin();
        void OnZoomEnd();
        float OnZooming();
    }

    class ZoomMouse : IZoom
    {
        Vector3 startPos;

        public bool IsZooming()
        {
            return Input.GetMouseButton(0);
        }

        public void OnZoomBegin()
        {
            startPos = Input.mousePosition;
        }

        public void OnZoomEnd()
        {
        }

        public float OnZooming()
        {
            Vector3 dir = Input.mousePosition - startPos;
            // The full mouse travel counts, signed by its horizontal direction, so dragging left
            // zooms out.
            return Mathf.Sign(dir.x) * dir.magnitude;
        }
    }

    class ZoomTouch : IZoom
    {
        float startDis;

        public bool IsZooming()
        {
            // Only the first two touches are measured, even when more are down.
            return Input.touchCount >= 2;
        }

        public void OnZoomBegin()
        {
            startDis = GetDistance();
        }

        public void OnZoomEnd()
        {
        }

        public float OnZooming()
        {
            float curDis = GetDistance();

            return curDis - startDis;
        }

        float GetDistance() 
        {
            Touch t1 = Input.GetTouch(0);
            Touch t2 = Input.GetTouch(1);

            return Vector2.Distance(t1.position, t2.position);
        }
    }
    #endregion // Interface Zoom
}
