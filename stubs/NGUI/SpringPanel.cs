// Stand-in for NGUI's SpringPanel (Tasharen): only its OnFinished delegate type is used.
public class SpringPanel
{
    public delegate void OnFinished();
}
