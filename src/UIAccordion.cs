/*
 * Switches between a collapse indicator and an expand indicator around a panel that has a
 * UITweener. Start shows collapse, hides expand and registers a finish callback on the panel's
 * tweener. The panel must carry that component, because Start uses it directly. On click, opening
 * swaps the indicators at once. Closing only flips the flag and leaves the indicators to the
 * finish callback.
 */
using UnityEngine;

public class UIAccordion : MonoBehaviour
{
    public GameObject collapse;
    public GameObject expand;

    public GameObject panel;
    bool panelShowed;

    void Start()
    {
        if (collapse != null)
        {
            collapse.SetActive(true);
        }

        if (expand != null)
        {
            expand.SetActive(false);
        }

        panelShowed = false;

        UITweener tweener = panel.GetComponent<UITweener>();
        tweener.SetOnFinished(
            delegate
            {
                // Finishing in reverse means the panel closed, so the flag is cleared before the
                // indicators are synced.
                if (tweener.direction == AnimationOrTween.Direction.Reverse)
                {
                    panelShowed = false;
                }
                if (collapse != null)
                {
                    collapse.SetActive(!panelShowed);
                }

                if (expand != null)
                {
                    expand.SetActive(panelShowed);
                }
            });
    }

    void OnClick()
    {
        panelShowed = !panelShowed;

        if (panelShowed)
        {
            if (collapse != null)
            {
                collapse.SetActive(!panelShowed);
            }

            if (expand != null)
            {
                expand.SetActive(panelShowed);
            }
        }
    }
}
