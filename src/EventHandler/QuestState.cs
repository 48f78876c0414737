namespace EventHandler
{
    /// <summary>
    /// A guild quest's state as the server's quest rows carry it ("questState"); 0 is a quest not
    /// taken.
    /// </summary>
    public enum QuestState
    {
        Started = 1,
    }
}
