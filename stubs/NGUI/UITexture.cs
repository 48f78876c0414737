// Stand-in for NGUI's UITexture (Tasharen): holds its texture, material and shader; nothing draws.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    [SerializeField] Material mMat;
    [SerializeField] Shader mShader;

    public Texture mainTexture
    {
        get
        {
            if (mTexture != null) return mTexture;
            return mMat != null ? mMat.mainTexture : null;
        }
        set { mTexture = value; }
    }

    public Material material
    {
        get { return mMat; }
        set { mMat = value; }
    }

    /// <summary>
    /// The material's shader when a material is set, else the texture's own shader; setting it
    /// changes only the texture's own shader, as in NGUI.
    /// </summary>
    public Shader shader
    {
        get
        {
            if (mMat != null) return mMat.shader;
            if (mShader == null) mShader = Shader.Find("Unlit/Transparent Colored");
            return mShader;
        }
        set { mShader = value; }
    }
}
