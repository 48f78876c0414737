/*
 * Shows a floating tip with guide-board text above this object, using Messenger broadcasts only.
 * Update polls until the object has an interactive collider, then creates a pivot and registers
 * the tip once. OnDestroy unregisters it. Enabling, disabling, and the local player entering or
 * leaving the trigger map to Condition values. Check sends show with the text looked up by
 * guideBoardID, or hide, when the value matches openCondition or closeCondition.
 */
using UnityEngine;


public class GuideBoardLoader : MonoBehaviour
{
    public string guideBoardID;
    public float tipHeightOffset = 0.1f;

    public Condition openCondition = Condition.OnPlayerEnter;
    public Condition closeCondition = Condition.OnPlayerLeave;

    public enum Condition
    {
        OnEnable,
        OnDisable,
        OnPlayerEnter,
        OnPlayerLeave,
    }

    /// <summary>
    /// Set once the tip is registered, so the add message is sent at most once per component.
    /// </summary>
    private bool isFlatingTipAdded;

    void Update()
    {
        if (!isFlatingTipAdded)
        {
            // The check repeats every frame until an interactive collider is found, then stops.
            Collider col = UtilEx.GetInteractiveCollider(gameObject);
            if (col != null)
            {
                Transform floatingPivot = UtilEx.GetFloatingPivot(col.transform, "HudTextPivot", tipHeightOffset);
                Messenger.Broadcast("OnAddTipText", gameObject, floatingPivot);
                isFlatingTipAdded = true;
            }
        }
    }

    void OnDestroy()
    {
        Messenger.Broadcast("OnRemoveTipText", gameObject);
    }

    void OnEnable()
    {
        Check(Condition.OnEnable);
    }

    void OnDisable()
    {
        Check(Condition.OnDisable);
    }

    void OnTriggerEnter(Collider col)
    {
        Player player = col.GetComponent<Player>();
        // Only the local player's own character opens or closes the tip.
        if (player == CharacterManager.selfPlayer)
        {
            Check(Condition.OnPlayerEnter);
        }
    }

    void OnTriggerExit(Collider col)
    {
        Player player = col.GetComponent<Player>();
        if (player == CharacterManager.selfPlayer)
        {
            Check(Condition.OnPlayerLeave);
        }
    }

    /// <summary>
    /// Both checks run, so when openCondition equals closeCondition a single event sends show and
    /// then hide.
    /// </summary>
    void Check(Condition con)
    {
        CheckOpen(con);
        CheckClose(con);
    }

    void CheckOpen(Condition con)
    {
        if (con == openCondition)
        {
            Messenger.Broadcast("OnShowTipText", gameObject, true, GuideBoardDataManager.GetGuideBoardText(guideBoardID));
        }
    }

    void CheckClose(Condition con)
    {
        if (con == closeCondition)
        {
            Messenger.Broadcast("OnShowTipText", gameObject, false, string.Empty);
        }
    }
}
