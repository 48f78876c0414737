/*
 * Widens the parent UIRoot's manualWidth when the screen is wider than the root's design ratio,
 * keeping manualHeight unchanged.
 */
using UnityEngine;


public class UIAutoScale : MonoBehaviour 
{

    private UIRoot mRoot;
    void Awake () 
    {
        mRoot = NGUITools.FindInParents<UIRoot>(this.gameObject);

        if (mRoot)
        {
            float uiScreenRatio = Screen.width*1.0f/Screen.height;
            float uiRootRatio = mRoot.manualWidth *1.0f / mRoot.manualHeight;
           // A 1280x720 root on a 2340x1080 screen has ratios 1.78 and 2.17, so the width becomes
           // floor(2.1667 × 720) = 1560. Narrower screens are left unchanged.
           if(uiScreenRatio > uiRootRatio)
           {
               mRoot.manualWidth = Mathf.FloorToInt(uiScreenRatio * mRoot.manualHeight);
           }
        
        }
    }
}
