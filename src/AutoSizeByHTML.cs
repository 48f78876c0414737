/*
 * Resizes the required UIWidget to the HTML text size plus padding on every NGUIHTML update, and
 * subscribes nothing when either reference is missing.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class AutoSizeByHTML : MonoBehaviour {

    public NGUIHTML html;
    UIWidget widget;

    public int paddingWidth = 20;
    public int paddingHeight = 20;

	void Awake () {
        widget = GetComponent<UIWidget>();

        if (widget && html)
        {
            html.onUpdated += OnHTMLUpdated;
        }
	}

    void OnHTMLUpdated()
    {
        Vector2 size = html.GetTextSize();
        // Casting truncates, so a width of 153.7 with padding 20 gives 173.
        widget.width = (int)size.x + paddingWidth;
        widget.height = (int)size.y + paddingHeight;
    }

}
