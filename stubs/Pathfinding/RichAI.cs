// Stand-in for the A* Pathfinding Project's RichAI mover (namespace Pathfinding): keeps its settings and heads straight for its target at maxSpeed each frame.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// The path the mover follows; here it only marks one journey (a new RichPath is a new path).
    /// </summary>
    public class RichPath
    {
    }

    [RequireComponent(typeof(Seeker))]
    public class RichAI : MonoBehaviour
    {
        public Transform target;
        public bool repeatedlySearchPaths = false;
        public float repathRate = 0.5f;
        public float maxSpeed = 1f;
        public float acceleration = 5f;
        public float slowdownTime = 0.5f;
        public float rotationSpeed = 360f;
        public float endReachedDistance = 0.01f;
        public bool slowWhenNotFacingTarget = true;
        public Vector3 gravity = new Vector3(float.NaN, float.NaN, float.NaN);
        public LayerMask groundMask = -1;

        protected RichPath rp = new RichPath();
        protected float lastRepath = -9999f;
        protected Transform tr;

        // The path on which the end was last reported, so each path reports it once.
        private RichPath reachedOn;

        protected virtual void Awake()
        {
            tr = transform;
        }

        /// <summary>
        /// Called once per path when the mover comes within endReachedDistance of the target.
        /// </summary>
        protected virtual void OnTargetReached()
        {
        }

        protected virtual void Update()
        {
            if (tr == null)
                tr = transform;
            if (target == null)
                return;

            // A path search is due: there is no graph, so the "path" is the straight line.
            if (repeatedlySearchPaths && Time.time - lastRepath >= repathRate)
                lastRepath = Time.time;

            Vector3 delta = target.position - tr.position;
            float distance = delta.magnitude;
            if (distance > endReachedDistance)
            {
                float step = maxSpeed * Time.deltaTime;
                tr.position = step >= distance ? target.position : tr.position + delta * (step / distance);

                Vector3 flat = new Vector3(delta.x, 0f, delta.z);
                if (flat.sqrMagnitude > 0.000001f)
                    tr.rotation = Quaternion.RotateTowards(tr.rotation, Quaternion.LookRotation(flat), rotationSpeed * Time.deltaTime);

                distance = (target.position - tr.position).magnitude;
            }

            if (distance <= endReachedDistance && reachedOn != rp)
            {
                reachedOn = rp;
                OnTargetReached();
            }
        }
    }
}
