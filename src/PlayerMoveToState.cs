/*
 * Moves a player toward a transform and stops at a gap that counts both bodies' collider radii.
 * The callback runs only when the move reports that it reached the target.
 */
using UnityEngine;

public class PlayerMoveToState : MoveToState
{
    public float distanceThreshold = 1.5f;

    private System.Action finishCallback;

    protected override void OnMoveToCompleted(bool reached)
    {
        base.OnMoveToCompleted(reached);

        if (reached && finishCallback != null)
            finishCallback();
    }

    public void Setup(Transform self, Transform target, System.Action finishCallback)
    {
        float distance = distanceThreshold;

        // Example: a threshold of 1.5, a self radius of 0.5 and a target radius of 1 give a stop
        // distance of 3.
        distance += self.gameObject.GetColliderRadius();
        distance += target.gameObject.GetColliderRadius();

        Setup(target, Vector3.zero, false, distance, null);

        this.finishCallback = finishCallback;
    }
}
