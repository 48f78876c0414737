/*
 * Pairs a slider with a trailing shadow slider. When the value drops, the shadow falls toward it
 * step by step, and when it rises, the shadow jumps up at once. Awake starts both at full.
 */
using UnityEngine;

public class UIAnimatedSlider : MonoBehaviour
{
    private UISlider slider;
    public UISlider shandow;

    public float shandowAnimSpeed = 0.01f;

    void Awake()
    {
        slider = GetComponent<UISlider>();
        // Setting through the property also raises the shadow to full.
        value = 1f;
    }

    public float value
    {
        get
        {
            if (slider != null)
            {
                return slider.value;
            }
            // Reads as 0 when the object has no UISlider.
            return 0f;
        }
        set
        {
            if (!slider)
            {
                return;
            }

            // Equal values are skipped, so the shadow is not touched.
            if (value != this.value)
            {
                slider.value = value;
                if (shandow && value > shandow.value)
                {
                    shandow.value = value;
                }
            }
        }
    }

    void Update()
    {
        if (!shandow)
        {
            return;
        }

        if (!slider)
        {
            return;
        }

        if (shandow.value > slider.value)
        {
            // The shadow falls shandowAnimSpeed per frame, not per second, and Max keeps it from
            // passing the slider. A drop from 1 to 0.5 at 0.01 takes 50 frames.
            shandow.value = Mathf.Max(slider.value, shandow.value - shandowAnimSpeed);
        }
    }

    void OnDestroy()
    {

    }
}
