/*
 * An animation-based state that adds no behaviour of its own.
 */
using UnityEngine;

public class BlankState : AnimationBasedState
{
}
