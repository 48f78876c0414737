/*
 * Places this transform at the world position of the config whose aspect ratio is closest to the
 * screen's. It then cancels the parent's scale so the object keeps a world scale of one.
 */
using UnityEngine;
using System;

public class UIAvatarTransform : MonoBehaviour
{
    [Serializable]
    public class Config
    {
        public Vector2 resolution;
        public Vector3 position;
    }

    public Config[] configs;

    void Awake()
    {
        ApplyConfig();
    }

    void ApplyConfig()
    {
        if (configs.Length == 0)
        {
            return;
        }

        float resolution = (float)Screen.width / (float)Screen.height;
        Vector3 pos = Vector3.zero;
        float delta = float.MaxValue;
        for (int i = 0; i < configs.Length; ++i)
        {
            Vector2 dev = configs[i].resolution;
            // Configs with a zero or negative width or height are ignored. If none is valid, the
            // position stays at zero.
            if (dev.x > 0 && dev.y > 0)
            {
                float r = configs[i].resolution.x / configs[i].resolution.y;
                float d = Mathf.Abs(resolution - r);
                // The strict comparison keeps the earlier config on a tie. On a 1920x1080 screen
                // (1.778), a 16:9 entry beats a 4:3 entry (1.333).
                if (d < delta)
                {
                    delta = d;
                    pos = configs[i].position;
                }
            }
        }

        transform.position = pos;

        Vector3 scale = transform.parent.lossyScale;
        // A parent lossy scale of 0.5 gives a local scale of 2, so the world scale is 1. The
        // object needs a parent.
        transform.localScale = new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z);
    }
}
