/*
 * Places a camera in its parent's local space as an orbit. Euler angles in curRot become
 * localRotation, and the position is that rotation's backward direction times a distance, plus
 * positionOffset. Reset and Rotate2D update the angles and the distance, then call Recalc. When
 * autoUpdate is on, LateUpdate snaps the rotation and smooths the position toward those values.
 * With rotation enabled, the distance follows pitch linearly between rotDisMin and rotDisMax;
 * otherwise it is positionDistance.
 */
using UnityEngine;

public class CameraPositioner : MonoBehaviour
{
    public enum InitDirMode
    {
        None,
        LookToFace,
        LookToBack,
    }
    public Vector3 rotation;
    public float positionDistance = 1.0f;
    public float smoothTime = 0.25f; //smooth time

    public bool autoUpdate = false;
    public bool enableRotation = false;

    public float rotXMin = -5;
    public float rotXMax = 35;

    public float rotDisMin = 4;
    public float rotDisMax = 12;

    public float initRotX = 20;
    
    public InitDirMode initDirMode;

    /// <summary>
    /// 镜头相对于玩家的位置偏移
    /// </summary>
    public Vector3 positionOffset;

    //临时变量
    private Vector3 cameraVelocity = Vector3.zero;
    
    private Vector3 curRot;
    private Vector3 curPos;
    private float _curDis = 0.0f;

    #region Properties

    public Vector3 localPosition { get { return curPos; } }
    public Vector3 localEulerAngles { get { return curRot; } }
    public Quaternion localRotation { get; private set; }
    public float currentDistance 
    {
        get { return _curDis; }
        // The setter recomputes only the position, using the existing rotation; the next Reset or
        // Rotate2D replaces this distance with one derived from pitch.
        set { _curDis = value; CalcLocalPosition(); }
    }

    #endregion

    #region Internal

    void Awake()
    {
        // Clamping keeps the pitch-to-distance fraction in ResetCurDis within 0 to 1.
        initRotX = Mathf.Clamp(initRotX, rotXMin, rotXMax);

        Reset();

        if(autoUpdate)
     	   ApplyTransform();
    }

    void LateUpdate()
    {
        if (autoUpdate)
        {
            if (transform.localRotation != localRotation)
            {
                transform.localRotation = localRotation;
            }
            if (transform.localPosition != localPosition)
            {
                // SmoothDamp carries cameraVelocity between frames, so the position eases toward
                // its target while the rotation jumps straight to its own.
                transform.localPosition = SmoothMove(transform.localPosition, localPosition, smoothTime);
            }
        }
    }

    void CalcLocalRotation()
    {
        localRotation = Quaternion.Euler(curRot);
    }

    void CalcLocalPosition()
    {
        // Example: identity rotation, distance 4 and offset (0,1,0) give (0,1,-4), so the camera
        // sits behind and above the pivot.
        curPos = localRotation * -Vector3.forward * currentDistance + positionOffset;
    }

    void Recalc()
    {
        CalcLocalRotation();
        CalcLocalPosition();
    }

    void ApplyTransform()
    {
        transform.localRotation = localRotation;
        transform.localPosition = localPosition;
    }

    #endregion

    #region External

    public Vector3 SmoothMove(Vector3 src, Vector3 target, float? time)
    {
        // A null time falls back to smoothTime; every caller shares the one cameraVelocity.
        return Vector3.SmoothDamp(src, target, ref cameraVelocity, time.HasValue ? time.Value : smoothTime);
    }
    
    /// <summary>
    /// 重置
    /// </summary>
    /// <param name="target">Be used for rotating to look infront of the target. Can be null if initDirMode==None.</param>
    public void Reset(Transform target = null)
    {
        ResetCurRot(target);
        ResetCurDis();
        Recalc();
    }

    public void RecalcAndApplyTransform()
    {
        Recalc();
        ApplyTransform();
    }

    public void EnableRotation(bool enabled, Transform target = null)
    {
        enableRotation = enabled;
        Reset(target);
    }
    
    /// <summary>
    /// 轮盘拖放
    /// </summary>
    /// <param name="delta"></param>
    public void Rotate2D(Vector2 delta)
    {
        if (enableRotation && delta != Vector2.zero)
        {
            curRot.y += delta.x;
            // Positive vertical drag lowers the pitch, and the result stays clamped to
            // rotXMin..rotXMax.
            curRot.x = Mathf.Clamp(curRot.x - delta.y, rotXMin, rotXMax);
            // The distance is derived again from the new pitch, which discards any distance set
            // through currentDistance.
            ResetCurDis();
            Recalc();
        }
    }

    #endregion

    void ResetCurRot(Transform target)
    {
        curRot = rotation;

        if (enableRotation)
        {
            curRot.x = initRotX;
            if (target && initDirMode != InitDirMode.None)
            {
                // LookToBack points the camera the same way the target faces, and LookToFace
                // points it the opposite way. The yaw is then read back from the transform.
                transform.forward = initDirMode == InitDirMode.LookToBack ? target.forward : -target.forward;
                curRot.y = transform.localEulerAngles.y;
            }
        }
    }

    void ResetCurDis()
    {
        if (enableRotation)
        {
            // Example: rotXMin -5, rotXMax 35 and pitch 20 give a fraction of 0.625, so the
            // distance is 4 + 0.625 × 8 = 9.
            float percent = (curRot.x - rotXMin) / (rotXMax - rotXMin);
            _curDis = percent * (rotDisMax - rotDisMin) + rotDisMin;
        }
        else
        {
            _curDis = positionDistance;
        }
    }
}
