/*
 * Runs a scrollable world map: one named child of mapRoot is shown, its stages are gathered, and a
 * camera area is taken from edge markers or the stages' bounds. Two UI scroll bars, each from 0 to
 * 1, are mapped every frame onto the camera root's x and z inside that area, with an optional
 * timed blend and a Lua callback once the camera settles. Camera distance can be animated, and the
 * class also picks stages, highlights selections, places an NPC camera and finds child objects.
 * InitMap must run before scrolling or camera moves take effect.
 */
using UnityEngine;
using System;
using LuaInterface;

public class WorldMap : MonoBehaviour
{
    public static WorldMap Instance { get; private set; }
    public Transform mapRoot;
    public Transform edgeTopLeft;
    public Transform edgeBottomRight;
    public Transform cameraRoot;
    public Transform npcCameraRoot;
    public Transform[] stages { get; private set; }
    public Transform myTransform;
    public Vector3 iniCamBackward { get; private set; }
    public float iniCamDistance { get; private set; }

    Transform[] maps;

    UIScrollBar scrollHBar;
    UIScrollBar scrollVBar;

    Camera camera;
    CameraPositioner positioner;

    Vector3 camTopLeft;
    Vector3 camBottomRight;
    float camRangeH;
    float camRangeV;

    bool isZooming = false;
    float zoomBegin;
    float zoomEnd;
    float zoomTime;
    float zoomDuration;
    Action onZoomCompleted;

    /// <summary>
    /// Start at -1, outside the scroll range, so the first UpdateCamera after InitMap always
    /// positions the camera.
    /// </summary>
    float curH = -1;
    float curV = -1;
    /// <summary>
    /// y is never assigned, so the camera root stays at height 0.
    /// </summary>
    Vector3 camPos = Vector3.zero;
    LuaFunction camMoveCB;

    bool lerpCam = false;
    float lerpStartTime = 0;
    float lerpStartH = 0;
    float lerpStartV = 0;
    public float camLerpTime = 0.5f;

    void Awake()
    {  
        myTransform = transform;
        Instance = this;

        stages = new Transform[0];

        maps = new Transform[mapRoot.childCount];
        for (int i = 0; i < maps.Length; i++)
        {
            maps[i] = mapRoot.GetChild(i);
        }
        camera = cameraRoot.GetComponentInChildren<Camera>();
        positioner = camera.GetComponent<CameraPositioner>();
        // The camera's initial offset direction and length are the reference for zooming back and
        // for placing the camera when no CameraPositioner is present.
        iniCamBackward = camera.transform.localPosition.normalized;
        iniCamDistance = camera.transform.localPosition.magnitude;

        DisableNPCCamera();
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Update()
    {
        UpdateCamera();
        UpdateCameraZoom();
    }

    public void InitMap(string mapName, Transform scrHBar, Transform scrVBar)
    {
        foreach (var map in maps)
        {
            if (map.name == mapName)
            {
                map.gameObject.SetActive(true);
                InitStages(map);
                CalcCameraArea();
            }
            else
            {
                map.gameObject.SetActive(false);
            }
        }

        scrollHBar = scrHBar.GetComponent<UIScrollBar>();
        scrollVBar = scrVBar.GetComponent<UIScrollBar>();
        scrollHBar.value = 0;
        scrollVBar.value = 0;
    }

    public void UpdateCamera()
    {
        if (scrollHBar == null || scrollVBar == null)
            return;

        // Equal values mean the camera has settled: any blend ends and the pending callback runs
        // once, cleared before the call so the callback can register a new one.
        if (Mathf.Approximately(curH, scrollHBar.value) && Mathf.Approximately(curV, scrollVBar.value))
        {
            lerpCam = false;
            if (camMoveCB != null)
            {
                var cb = camMoveCB;
                camMoveCB = null;
                cb.Call();
            }
            return;
        }

        curH = scrollHBar.value;
        curV = scrollVBar.value;

        // While blending, curH and curV hold intermediate values that differ from the bars, so
        // later frames come back here until camLerpTime has passed and the bars' own values are
        // used.
        if (lerpCam)
        {
            var elapsedTime = Time.time - lerpStartTime;
            if(elapsedTime < camLerpTime)
            {
                var t = elapsedTime / camLerpTime;
                curH = Mathf.Lerp(lerpStartH, scrollHBar.value, t);
                curV = Mathf.Lerp(lerpStartV, scrollVBar.value, t);
            }
            else
            {
                lerpCam = false;
            }
        }

        // Example: camTopLeft.x -10 and camRangeH 40 put h 0.25 at x 0. camRangeV is usually
        // negative because the top-left corner has the largest z, so v 0 is the top edge.
        camPos.x = camTopLeft.x + camRangeH * curH;
        camPos.z = camTopLeft.z + camRangeV * curV;
        cameraRoot.position = camPos;
    }

    public bool SetCameraRootPos(Transform tr, LuaFunction func)
    {
        return SetCameraRootPos(tr, true, func);
    }

    public bool SetCameraRootPos(Transform tr)
    {
        return SetCameraRootPos(tr, false, null);
    }

    private bool SetCameraRootPos(Transform tr, bool lerp, LuaFunction func)
    {
        // A zero range would divide by zero below, as happens with a single stage and no edge
        // markers.
        if (scrollHBar == null || scrollVBar == null || camRangeH == 0 || camRangeV == 0)
            return false;
        lerpCam = lerp;
        camMoveCB = func;
        if (lerp)
        {
            lerpStartH = scrollHBar.value;
            lerpStartV = scrollVBar.value;
            lerpStartTime = Time.time;
        }
        // Inverse of the mapping in UpdateCamera, clamped so targets outside the area stop at its
        // edge.
        scrollHBar.value = Mathf.Clamp((tr.position.x - camTopLeft.x) / camRangeH, 0, 1);
        scrollVBar.value = Mathf.Clamp((tr.position.z - camTopLeft.z) / camRangeV, 0, 1);

        // Without blending, this moves the camera in the same frame.
        UpdateCamera();

        return true;
    }

    public Transform PickStage()
    {
        // Returns whatever collider the touch ray hits first, not only stages.
        var ray = camera.ScreenPointToRay(UICamera.currentTouch.pos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            return hit.transform;
        }

        return null;
    }

    void InitStages(Transform map)
    {
        // The map must contain a child named StageRoot whose children are the stages.
        var root = map.Find("StageRoot");
        stages = new Transform[root.childCount];
        for (int i = 0; i < stages.Length; i++)
        {
            stages[i] = root.GetChild(i);
        }
    }

    void CalcCameraArea()
    {
        if (edgeTopLeft && edgeBottomRight)
        {
            camTopLeft = edgeTopLeft.position;
            camBottomRight = edgeBottomRight.position;
        }
        else
        {
            //default
            var firstPos = stages.Length > 0 ? stages[0].position : Vector3.zero;

            camTopLeft = firstPos;
            camBottomRight = firstPos;

            // Top-left takes the smallest x and largest z, bottom-right the largest x and smallest
            // z; with no stages both corners are the origin.
            for (int i = 1; i < stages.Length; i++)
            {
                var pos = stages[i].position;
                if (pos.x < camTopLeft.x)
                    camTopLeft.x = pos.x;
                if (pos.z > camTopLeft.z)
                    camTopLeft.z = pos.z;
                if (pos.x > camBottomRight.x)
                    camBottomRight.x = pos.x;
                if (pos.z < camBottomRight.z)
                    camBottomRight.z = pos.z;
            }
        }

        camRangeH = camBottomRight.x - camTopLeft.x;
        camRangeV = camBottomRight.z - camTopLeft.z;
    }

    void UpdateCameraZoom()
    {
        if (!isZooming)
            return;

        // With a zero duration the first update already takes the else branch and completes the
        // zoom.
        zoomTime += Time.deltaTime;

        if (zoomTime < zoomDuration)
        {
            float curDis = Mathf.Lerp(zoomBegin, zoomEnd, zoomTime / zoomDuration);

            SetCameraPos(curDis, false);
        }
        else
        {
            isZooming = false;
            SetCameraPos(zoomEnd, false);
            if (onZoomCompleted != null)
                onZoomCompleted();
        }
    }

    void ZoomCamera(float begin, float end, float duration, Action onCompleted = null)
    {
        isZooming = true;
        zoomTime = 0;
        zoomBegin = begin;
        zoomEnd = end;
        zoomDuration = duration;
        onZoomCompleted = onCompleted;

        // Forcing a recalculation applies the start distance at once; later frames only set the
        // distance.
        SetCameraPos(begin, true);
    }

    void SetCameraPos(float dis, bool forceUpdate)
    {
        if (positioner)
        {
            positioner.currentDistance = dis;

            if (forceUpdate)
                positioner.RecalcAndApplyTransform();
        }
        else
        {
            // Without a positioner the camera slides along its initial offset direction.
            camera.transform.localPosition = iniCamBackward * dis;
        }
    }

    public void ZoomCameraFrom(float distance, float duration, Action onCompleted = null)
    {
        ZoomCamera(distance, iniCamDistance, duration, onCompleted);
    }

    public void ZoomCameraTo(float distance, float duration, Action onCompleted = null)
    {
        ZoomCamera(iniCamDistance, distance, duration, onCompleted);
    }

    /// <summary>
    /// Starts from the camera's current offset length, so it returns from wherever an earlier zoom
    /// left it.
    /// </summary>
    public void ZoomCameraBack(float duration, Action onCompleted = null)
    {
        ZoomCamera(camera.transform.localPosition.magnitude, iniCamDistance, duration, onCompleted);
    }

    public void EnableNPCCamera(Transform target)
    {
        if (npcCameraRoot && target)
        {
            npcCameraRoot.gameObject.SetActive(true);
            npcCameraRoot.position = target.position;
            npcCameraRoot.rotation = target.rotation;
        }
    }

    public void DisableNPCCamera()
    {
        if (npcCameraRoot)
        {
            npcCameraRoot.gameObject.SetActive(false);
        }
    }

    public void ShowSelEffect(Transform tr)
    {
        // Clears the highlight on every stage first, so a null tr just removes all highlights.
        for (int i = 0; i < stages.Length; i++)
        {
            var select = stages[i].Find("ChooseEffect");
            if (select)
                select.gameObject.SetActive(false);
        }

        if (tr != null)
        {
            var select = tr.Find("ChooseEffect");
            if (select)
                select.gameObject.SetActive(true);
        }
    }

    public void SetGameObjectPosition(string objName, Vector3 position)
    {
        // objName is a path relative to this object, as Transform.Find takes it.
        var obj = myTransform.Find(objName);

        obj.position = position;
    }

    public GameObject GetGameObject(string objName)
    {
        var obj = myTransform.Find(objName);
        if (obj != null)
        {
            return obj.gameObject;
        }
        return null;
    }
}
