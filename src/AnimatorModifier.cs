/*
 * Copies the speed field onto the required Animator once in Awake; later edits to speed have no
 * effect.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorModifier : MonoBehaviour
{
    private Animator animator;
    public float speed = 1f;

    void Awake()
    {
        animator = GetComponent<Animator>();
        animator.speed = speed;
    }
}
