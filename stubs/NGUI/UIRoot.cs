// Stand-in for NGUI's UIRoot (Tasharen): holds the design size and scales its transform so that
// one unit below it is one UI pixel; nothing draws.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        Flexible,
        Constrained,
        ConstrainedOnMobiles,
    }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth = false;
    public bool fitHeight = true;

    /// <summary>
    /// UI units that span the screen's height: the screen height (clamped) when flexible, else the
    /// manual height, adjusted to the screen's aspect when fitting the width.
    /// </summary>
    public int activeHeight
    {
        get
        {
            float sw = Mathf.Max(1, Screen.width);
            float sh = Mathf.Max(1, Screen.height);
            if (scalingStyle == Scaling.Flexible)
            {
                return Mathf.Clamp((int)sh, minimumHeight, maximumHeight);
            }
            float aspect = sw / sh;
            float initialAspect = (float)manualWidth / manualHeight;
            if (fitWidth && fitHeight)
            {
                return initialAspect > aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
            }
            if (fitWidth) return Mathf.RoundToInt(manualWidth / aspect);
            return manualHeight;
        }
    }

    void Start()
    {
        UpdateScale();
    }

    void Update()
    {
        UpdateScale();
    }

    void UpdateScale()
    {
        float h = activeHeight;
        if (h <= 0f) return;
        float size = 2f / h;
        if (transform.localScale != new Vector3(size, size, size))
        {
            transform.localScale = new Vector3(size, size, size);
        }
    }
}
