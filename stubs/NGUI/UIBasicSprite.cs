// Stand-in for NGUI's UIBasicSprite (Tasharen): the flip and fill state shared by sprites and
// textures; nothing draws.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Flip
    {
        Nothing,
        Horizontally,
        Vertically,
        Both,
    }

    [SerializeField] protected Flip mFlip = Flip.Nothing;
    [SerializeField] protected float mFillAmount = 1f;

    public Flip flip
    {
        get { return mFlip; }
        set { mFlip = value; }
    }

    /// <summary>Filled part of the sprite, 0 to 1.</summary>
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}
