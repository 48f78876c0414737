namespace BehaviorSignal
{
    /// <summary>
    /// Which of LogicCondition's checks applies; None always passes.
    /// </summary>
    public enum ConditionType
    {
        None,
        BuffCondition,
        ValueCondition,
        BattleCondition,
    }
}
