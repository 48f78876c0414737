/*
 * When the "OnCharacterCreationLookPos" message names a child object, cameraRoot is animated from
 * its current world pose to that child's pose over duration seconds. Two animation curves shape
 * the position progress and the rotation progress separately.
 */
using UnityEngine;

public class CharacterCreation : MonoBehaviour
{
    public Transform cameraRoot;//相机根节点

    bool isChanging;
    float time;
    public float duration = 1.0f;
    /// <summary>
    /// The default keyframes run from (0,0) to (1,1) with flat outer tangents, an ease-in-out.
    /// </summary>
    public AnimationCurve positionCurve = new AnimationCurve(
        new Keyframe(0.0f, 0.0f, 0.0f, 1.0f),
        new Keyframe(1.0f, 1.0f, 1.0f, 0.0f)
    );
    public AnimationCurve rotationCurve = new AnimationCurve(
        new Keyframe(0.0f, 0.0f, 0.0f, 1.0f),
        new Keyframe(1.0f, 1.0f, 1.0f, 0.0f)
    );

    PointInfo from = new PointInfo();
    PointInfo to = new PointInfo();

    void Awake()
    {
        Messenger.AddListener<string>("OnCharacterCreationLookPos", OnCharacterCreationLookPos);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<string>("OnCharacterCreationLookPos", OnCharacterCreationLookPos);
    }
    
    void Update()
    {
        // Without a cameraRoot, no transition advances.
        if (cameraRoot == null)
            return;

        if (isChanging)
        {
            time += Time.deltaTime;

            if (time < duration)
            {
                // Elapsed time is normalized before the curves are sampled; for example, duration
                // 1 and time 0.25 give 0.25.
                Interpolate(time / duration);
            }
            else
            {
                // The last frame samples exactly 1, so the camera ends on the target pose even
                // when time overshoots duration.
                Interpolate(1.0f);
                this.isChanging = false;
            }
        }
    }

    void Interpolate(float t)
    {
        float tPos = positionCurve.Evaluate(t);
        cameraRoot.position = Vector3.Lerp(from.pos,to.pos,tPos);

        float tRot = rotationCurve.Evaluate(t);
        cameraRoot.rotation = Quaternion.Lerp(from.rot,to.rot,tRot);
    }

    void OnCharacterCreationLookPos(string modelName)
    {
        GameObject go = CommonExtern.FindChild(gameObject, modelName);

        if(go != null)
        {
            isChanging = true;
            time = 0.0f;
            // The start pose is taken from where the root is now, so a new request during a
            // transition continues smoothly from the middle of it.
            from.From(cameraRoot);
            to.From(go.transform);
        }
    }

    
    class PointInfo
    {
        public Vector3 pos;
        public Quaternion rot;

        public PointInfo()
        {
        }

        public void From(Transform tr)
        {
            pos = tr.position;
            rot = tr.rotation;
        }
    }
}
