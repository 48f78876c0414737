/*
 * Keeps this object's text block positioned against a target transform whenever the linked
 * NGUIHTML reports an update. It reads the text size and takes the target's position into this
 * transform's matrix space. It then shifts that point by the chosen anchors and writes it back as
 * the world position.
 */
using UnityEngine;

public class AutoPositionByHTML : MonoBehaviour {

    public enum AnchorX
    {
        Left,
        Center,
        Right,
    }
    public enum AnchorY
    {
        Top,
        Center,
        Bottom,
    }

    public NGUIHTML html;
    public Transform anchorTarget;
    public AnchorX anchorX;
    public AnchorY anchorY;

    void Awake()
    {
        // Without both references no handler is registered, so the component never moves anything.
        if (html && anchorTarget)
        {
            html.onUpdated += OnHTMLUpdated;
        }
    }

    void OnHTMLUpdated()
    {
        Vector2 size = html.GetTextSize();
        Vector4 pos = transform.worldToLocalMatrix * anchorTarget.position;

        // Left keeps the anchor at the text's left edge. Center shifts left by half the width, so
        // 200 wide gives x -= 100. Right shifts by the full width.
        switch (anchorX)
        {
            case AnchorX.Left:
                break;
            case AnchorX.Center:
                pos.x -= size.x * 0.5f;
                break;
            case AnchorX.Right:
                pos.x -= size.x;
                break;
            default:
                break;
        }
        // Y is added, not subtracted, so Top leaves the anchor at the top edge and Bottom raises
        // the point by the full text height.
        switch (anchorY)
        {
            case AnchorY.Top:
                break;
            case AnchorY.Center:
                pos.y += size.y * 0.5f;
                break;
            case AnchorY.Bottom:
                pos.y += size.y;
                break;
            default:
                break;
        }

        transform.position = transform.localToWorldMatrix * pos;
    }
}
