/*
 * Exposes a bagua object's validity through the state names of its own AIBehaviors machine.
 * SetValid switches to the Valid or Invalid state, and IsValid checks whether the current state is
 * the Valid one.
 */
using UnityEngine;

public class BaguaObject : MonoBehaviour
{
    AIBehavior.AIBehaviors fsm;
    public string stateInvalid = "Invalid";
    public string stateValid = "Valid";
    public string stateBlocked = "Blocked";

    void Awake()
    {
        fsm = GetComponent<AIBehavior.AIBehaviors>();
    }

    public void SetValid(bool valid)
    {
        ChangeState(valid ? stateValid : stateInvalid);
    }

    public bool IsValid()
    {
        return fsm.currentState != null && fsm.currentState.name == stateValid;
    }

    void ChangeState(string stateName)
    {
        // The switch is skipped when the machine is already in the requested state, so repeated
        // SetValid calls do not restart it.
        if (fsm.currentState == null || fsm.currentState.name != stateName)
        {
            fsm.ChangeActiveStateByName(stateName);
        }
    }
}
