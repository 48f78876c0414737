namespace EventHandler
{
    /// <summary>
    /// Whether a TriggerCondition passes on a trigger's enter or on its exit.
    /// </summary>
    public enum TriggerFlag
    {
        Enter,
        Exit,
    }
}
