// Stand-in for NGUI's UIScrollBar (Tasharen): a slider with a bar size, driven by a scroll view.
using UnityEngine;

public class UIScrollBar : UISlider
{
    [SerializeField] protected float mSize = 1f;

    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); }
    }
}
