// Stand-in for NGUI's UIDrawCall (Tasharen): only its Clipping enum is used.
public class UIDrawCall
{
    public enum Clipping
    {
        None = 0,
        TextureMask = 1,
        SoftClip = 3,
        ConstrainButDontClip = 4,
    }
}
