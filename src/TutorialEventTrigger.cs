/*
 * Maps Unity lifecycle and input callbacks to tutorial event IDs, and broadcasts the mapped ID as
 * a "TutorialEvent" message when the matching callback fires. Awake copies the serialized triggers
 * array into a dictionary before it checks OnAwake. AddTrigger and RemoveTrigger can change the
 * mapping at runtime.
 */
using System 
    ;
using System.Collections.Generic;
using UnityEngine;

public class TutorialEventTrigger : MonoBehaviour
{
    public enum Condition
    {
        OnAwake,
        OnEnable,
        OnDisable,
        OnStart,
        OnDestroy,
        OnClick,
        OnDragStart,
        OnDragEnd,
        OnPress,
    }

    [Serializable]
    public class TriggerInfo
    {
        public string eventID;
        public Condition condition = Condition.OnClick;
    }

    public TriggerInfo[] triggers = new TriggerInfo[0];

    /// <summary>
    /// Holds one ID per condition: if triggers lists the same condition twice, the later entry
    /// overwrites the earlier one.
    /// </summary>
    private Dictionary<Condition, string> events = new Dictionary<Condition, string>();

    private void Awake()
    {
        foreach (var trigger in triggers)
        {
            AddTrigger(trigger.condition, trigger.eventID);
        }
        TriggerIf(Condition.OnAwake);
    }

    private void OnEnable() { TriggerIf(Condition.OnEnable); }

    private void OnDisable() { TriggerIf(Condition.OnDisable); }

    private void Start() { TriggerIf(Condition.OnStart); }

    private void OnDestroy() { TriggerIf(Condition.OnDestroy); }

    private void OnClick() { TriggerIf(Condition.OnClick); }

    private void OnDragStart() { TriggerIf(Condition.OnDragStart); }

    private void OnDragEnd() { TriggerIf(Condition.OnDragEnd); }

    /// <summary>
    /// Only the press-down call fires a trigger; the release call, where pressed is false, is
    /// ignored.
    /// </summary>
    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            TriggerIf(Condition.OnPress);
        }
    }

    private void TriggerIf(Condition condtion)
    {
        if (events.ContainsKey(condtion))
        {
            Messenger.Broadcast<string>("TutorialEvent", events[condtion]);
        }
    }

    public void AddTrigger(Condition condition, string eventID)
    {
        // Null or empty IDs are dropped, so an existing mapping for that condition stays in place.
        if (!string.IsNullOrEmpty(eventID))
        {
            events[condition] = eventID;
        }
    }

    public void RemoveTrigger(Condition condition)
    {
        events.Remove(condition);
    }
}
