/*
 * A Character requiring a MoveAgentAI component, adding nothing else itself.
 */
using UnityEngine;

[RequireComponent(typeof(MoveAgentAI))]
public class NPC : Character {
    public NPC() {
    }
}
