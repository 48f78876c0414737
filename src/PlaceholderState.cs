/*
 * State with no behaviour of its own, so it does nothing each frame and never finishes by itself.
 */
using UnityEngine;

public class PlaceholderState : GameObjectBaseState {
}
