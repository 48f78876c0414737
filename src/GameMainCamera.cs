/*
 * Drives one shared main camera from LateUpdate. It either follows a target at an offset, taken
 * from a CameraPositioner or from the camera's starting pose, or runs a timed free move that lerps
 * position and rotation between two stored poses. SetCamera must run first, because the other
 * methods use the camera and transform it stores. StartFreeMove leaves follow mode, StopFreeMove
 * and RecoverFrom ease back to the follow pose, and a pending render-texture switch is applied
 * after the camera has been placed.
 */
using UnityEngine;

public class GameMainCamera : Singleton<GameMainCamera>
{
    private Camera _camera;
    public Camera camera { get { return _camera; } }
    private Transform camTr;
    private Vector3 originalPosition;
    private Vector3 originEulerAngles;
    private CameraPositioner positioner;

    private CameraShaker shaker;
    private BlurEffect blur;

    /// <summary>
    /// Length in seconds of the move that RecoverFrom starts back to the follow pose.
    /// </summary>
    private const float RECOVER_TIME = 0.8f;

    private Transform followTarget;
    /// <summary>
    /// When SetCamera receives this target, it replaces followTarget, and SetFollowTarget then
    /// ignores its argument.
    /// </summary>
    public Transform forcedFollowTarget;

    private bool _enableSmoothing = true;
    /// <summary>
    /// The setter first snaps the camera with Follow(0f) under the old setting, and only then
    /// stores the new value.
    /// </summary>
    public bool enableSmoothing { get { return _enableSmoothing; } set { Follow(0f); _enableSmoothing = value; } }

    public bool lockZoom { get; private set; }

    /// <summary>
    /// isMoving keeps this true during the return move that StopFreeMove starts, so Follow stays
    /// off until that move finishes.
    /// </summary>
    public bool isInFreeMoveMode { get { return isFreeMoveMode || isMoving; } }
    public bool isValid { get { return camera && camera.enabled && !isInFreeMoveMode; } }

    FreeMoveInfo moveInfo = new FreeMoveInfo();
    public class FreeMoveInfo
    {
        public Vector3 posBegin;
        public Vector3 posEnd;
        public Quaternion rotBegin;
        public Quaternion rotEnd;
    }

    bool isFreeMoveMode = false;
    bool isMoving = false;
    float moveDuration = 0f;
    float moveTime = 0f;
    System.Action onFreeMoveCompleted;

    /// <summary>
    /// Resets free move and the zoom lock. Stores the camera's current local position and world
    /// angles as the offset used when no CameraPositioner exists. Adds a disabled brightness filter
    /// at brightness 1 if none is present, and turns off any ColorRGB adjust effect.
    /// </summary>
    public void SetCamera(Camera mainCamera, Transform forcedFollowTarget = null)
    {
        _camera = mainCamera;
        isFreeMoveMode = false;
        isMoving = false;
        lockZoom = false;

        this.forcedFollowTarget = forcedFollowTarget;
        if (forcedFollowTarget)
            followTarget = forcedFollowTarget;

        if (_camera != null)
        {
            camTr = _camera.transform;
            originalPosition = camTr.localPosition;
            originEulerAngles = camTr.eulerAngles;
            positioner = _camera.GetComponent<CameraPositioner>();
            shaker = _camera.GetComponent<CameraShaker>();
            blur = _camera.GetComponent<BlurEffect>();
            var brightness = _camera.gameObject.GetComponent<CameraFilterPack_Colors_Brightness>();
            if (brightness == null)
            {
                brightness = _camera.gameObject.AddComponent<CameraFilterPack_Colors_Brightness>();
                brightness._Brightness = 1f;
                brightness.enabled = false;
            }

            var effect = _camera.GetComponent<CameraFilterPack_Colors_Adjust_ColorRGB>();
            if (effect != null)
                effect.enabled = false;
        }
    }


    public void SetFollowTarget(Transform target)
    {
        if (!forcedFollowTarget)
            followTarget = target;
    }

    public void EnableZoom(bool enabled)
    {
        lockZoom = !enabled;
    }

    public void EnableBlur(bool enabled)
    {
        if (blur != null)
            blur.enabled = enabled;
    }

    public void Shake()
    {
        if (shaker != null)
            shaker.Shake();
    }

    public void LateUpdate()
    {
        if (camera == null)
            return;

        if (isInFreeMoveMode)
            FreeMove();
        else
            Follow();

        ApplyRenderTarget();
    }

    void Follow(float? smoothTime = null)
    {
        if (camTr == null)
            return;

        // A positioner with autoUpdate set moves the camera itself, so Follow leaves the camera
        // alone.
        if (positioner && positioner.autoUpdate)
            return;

        // The pose is built up as an offset: the positioner's pose or the stored original pose,
        // plus any shake offsets, plus the target's world position. For example, offset (0,5,-8)
        // with the target at (10,0,0) gives (10,5,-8).
        Vector3 localPosition = Vector3.zero;
        Vector3 localEulerAngles = Vector3.zero;
        GetPositionerInfo(ref localPosition, ref localEulerAngles);

        bool isShaking = shaker != null && shaker.isShaking;
        if (isShaking)
        {
            localPosition += shaker.localPosition;
            localEulerAngles += shaker.localEulerAngles;
        }

        if (followTarget != null)
            localPosition += followTarget.position;

        // Smoothing is used only when the camera is not shaking, smoothing is on, and a positioner
        // exists with rotation disabled; otherwise the position is set directly.
        if (!isShaking && enableSmoothing && positioner && !positioner.enableRotation)
            camTr.position = positioner.SmoothMove(camTr.position, localPosition, smoothTime);
        else
            camTr.position = localPosition;

        camTr.eulerAngles = localEulerAngles;
    }

    public void StartFreeMoveByPath(string targetPath, float duration, bool keepOffset)
    {
        GameObject obj = GameObject.Find(targetPath);
        if (obj != null)
            StartFreeMove(obj.transform, duration, keepOffset);
    }

    public void StartFreeMove(Transform target, float duration, bool keepOffset)
    {
        if (target == null)
            return;

        isFreeMoveMode = true;

        // set move info
        isMoving = true;
        moveDuration = duration;
        moveTime = 0;

        moveInfo.posBegin = camTr.position;
        moveInfo.rotBegin = camTr.rotation;

        // With keepOffset, the end pose is the follow pose around the target. Without it, the
        // camera goes to the target's own position and rotation.
        if (!keepOffset)
        {
            moveInfo.posEnd = target.position;
            moveInfo.rotEnd = target.rotation;
        }
        else
        {
            GetFinalInfo(target, out moveInfo.posEnd, out moveInfo.rotEnd);
        }
    }

    public void StopFreeMove(float duration)
    {
        // Only a running free move can be stopped. The return move goes from the current pose to
        // the follow pose around followTarget over duration seconds.
        if (!isFreeMoveMode)
            return;

        isFreeMoveMode = false;

        // set move info
        isMoving = true;
        moveDuration = duration;
        moveTime = 0;
        moveInfo.posBegin = camTr.position;
        moveInfo.rotBegin = camTr.rotation;
        GetFinalInfo(followTarget, out moveInfo.posEnd, out moveInfo.rotEnd);
    }

    void FreeMove()
    {
        if (!isMoving)
            return;

        moveTime += Time.deltaTime;

        // t runs from 0 to 1. With moveDuration 0.8 and moveTime 0.4, t is 0.5. Once moveTime
        // reaches moveDuration, or at once if duration is zero or less, t is 1 and the move ends.
        float t = 1f;
        System.Action completed = null;
        if (moveTime < moveDuration)
        {
            t = moveTime / moveDuration;
        }
        else
        {
            isMoving = false;
            // The callback is cleared so it fires only once, and runs after the final pose is
            // written below, so a move it starts keeps its own callback and pose.
            completed = onFreeMoveCompleted;
            onFreeMoveCompleted = null;
        }

        camTr.position = Vector3.Lerp(moveInfo.posBegin, moveInfo.posEnd, t);
        camTr.rotation = Quaternion.Lerp(moveInfo.rotBegin, moveInfo.rotEnd, t);
        if (completed != null)
        {
            completed();
        }
    }

    void GetFinalInfo(Transform target, out Vector3 pos, out Quaternion rot)
    {
        Vector3 localPosition = Vector3.zero;
        Vector3 localEulerAngles = Vector3.zero;
        GetPositionerInfo(ref localPosition, ref localEulerAngles);
        if (target != null)
            localPosition += target.position;

        pos = localPosition;
        rot = Quaternion.Euler(localEulerAngles);
    }

    void GetPositionerInfo(ref Vector3 position, ref Vector3 eulerAngles)
    {
        if (positioner != null)
        {
            position += positioner.localPosition;
            eulerAngles += positioner.localEulerAngles;
        }
        else
        {
            position += originalPosition;
            eulerAngles += originEulerAngles;
        }
    }

    public void SetEnabled(bool enabled)
    {
        if (camera != null)
            camera.enabled = enabled;
    }

    public void RecoverFrom(Transform src, System.Action onCompleted = null)
    {
        // isFreeMoveMode is set first so that StopFreeMove does not return early. The camera jumps
        // to src and then eases back over RECOVER_TIME; the callback snaps with Follow(0f) before
        // calling onCompleted.
        isFreeMoveMode = true;
        onFreeMoveCompleted = () => { Follow(0f); if (onCompleted != null) onCompleted(); };
        camTr.position = src.position;
        camTr.rotation = src.rotation;
        StopFreeMove(RECOVER_TIME);

        Messenger.Broadcast("CameraAnimationStop");
    }

    public void ResetToInitPosition()
    {
        if (positioner)
            positioner.Reset(followTarget);
    }

    public void Rotate2D(Vector2 delta)
    {
        if (positioner)
            positioner.Rotate2D(delta);
    }

    public void EnableFreeCamera(bool enabled)
    {
        if (positioner)
        {
            positioner.EnableRotation(enabled, followTarget);
            Follow(0f);
        }
    }

    bool targetTexChanged = false;
    int targetTexDelay = 0;
    RenderTexture targetTex = null;
    public void SetRenderTarget(RenderTexture tex)
    {
        if (camera == null)
            return;

        targetTexChanged = true;
        targetTex = tex;

        // A texture gets one immediate render into it, after which the camera's targetTexture is
        // cleared. A delay of 1 makes the next ApplyRenderTarget call wait.
        if (targetTex)
        {
            targetTexDelay = 1;
            camera.targetTexture = targetTex;
            camera.Render();
            camera.targetTexture = null;
        }
        else
        {
            targetTexDelay = 0;
            ApplyRenderTarget();
        }
    }

    /// <summary>
    /// Called from LateUpdate. After SetRenderTarget(tex), the first call only counts the delay
    /// down, and the next assigns the texture and disables the camera. Passing null applies at once
    /// and re-enables the camera.
    /// </summary>
    void ApplyRenderTarget()
    {
        if (!targetTexChanged)
            return;

        if (targetTexDelay > 0)
        {
            targetTexDelay -= 1;
            return;
        }

        camera.targetTexture = targetTex;
        camera.enabled = targetTex == null;
        targetTex = null;
        targetTexChanged = false;
    }
}
