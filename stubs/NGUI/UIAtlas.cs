// Stand-in for NGUI's UIAtlas and UISpriteData (Tasharen): the atlas's material, sprite list,
// pixel size and replacement; nothing draws.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [SerializeField] Material material;
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] float mPixelSize = 1f;
    [SerializeField] UIAtlas mReplacement;

    public Material spriteMaterial
    {
        get { return mReplacement != null ? mReplacement.spriteMaterial : material; }
        set
        {
            if (mReplacement != null) mReplacement.spriteMaterial = value;
            else material = value;
        }
    }

    public List<UISpriteData> spriteList
    {
        get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
        set
        {
            if (mReplacement != null) mReplacement.spriteList = value;
            else mSprites = value;
        }
    }

    public float pixelSize
    {
        get { return mReplacement != null ? mReplacement.pixelSize : mPixelSize; }
        set
        {
            if (mReplacement != null) mReplacement.pixelSize = value;
            else mPixelSize = Mathf.Clamp(value, 0.25f, 4f);
        }
    }

    /// <summary>Another atlas that answers for this one; an atlas never replaces itself.</summary>
    public UIAtlas replacement
    {
        get { return mReplacement; }
        set
        {
            UIAtlas rep = value;
            if (rep == this) rep = null;
            mReplacement = rep;
        }
    }
}

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x = 0;
    public int y = 0;
    public int width = 0;
    public int height = 0;
}
