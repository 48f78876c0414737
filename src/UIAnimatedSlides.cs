/*
 * Steps a TweenPosition through the children of a UITable, one slide per tween. Each step shifts
 * by the width or height of the child at curIndex, in the chosen direction. Start records the
 * starting position and arms the first step. Each time the tween finishes, the next step is armed,
 * and the tween is left disabled until it is enabled again. After the last step, a finish resets
 * to the start when loop is set and calls onFinished.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UITable))]
[RequireComponent (typeof(TweenPosition))]
public class UIAnimatedSlides : MonoBehaviour
{
    public TweenPosition tweener
    {
        get;
        private set;
    }

    public UITable table
    {
        get;
        private set;
    }

    public enum Direction
    {
        Left,
        Right,
        Top,
        Bottom,
    }

    /// <summary>
    /// Starts at -1 so the first AdjustToNext arms the step for child 0.
    /// </summary>
    private int curIndex = -1;

    public bool loop = true;
    public delegate void OnFinished(GameObject go); 
    public OnFinished onFinished;

    public Direction dir = Direction.Left;
    Vector3 original;
    private bool waitingLastClick;

    void Awake()
    {
        tweener = GetComponent<TweenPosition>();
        table = GetComponent<UITable>();
    }

    void Start()
    {
        // The position recorded here is where looping returns to.
        original = tweener.value;

        AdjustToNext();

        tweener.SetOnFinished(delegate
            {
                // A finish while waiting at the last slide either restarts from the original
                // position or stays put. onFinished fires either way, so without loop, every later
                // finish fires it again.
                if (waitingLastClick)
                {
                    if (loop)
                    {
                        curIndex = -1;
                        tweener.value = original;
                        waitingLastClick = false;
                        AdjustToNext();
                    }
                    if (onFinished != null)
                    {
                        onFinished(gameObject);
                    }
                }
                else
                {
                    AdjustToNext();
                }
            });
    }

    void AdjustToNext()
    {
        List<Transform> list = table.GetChildList();
        curIndex++;
        // With three children, steps for indices 0 and 1 move the tween, and index 2 reaches the
        // last slide. So there are always Count - 1 moves.
        if (curIndex >= list.Count - 1)
        {
            Vector3 value = tweener.value;
            // The value is saved and restored around the reset so the object stays where it is
            // instead of snapping to the tween's old start.
            tweener.ResetToBeginning();
            tweener.value = value;
            // from and to are both set to the current spot, so a run on the last slide produces a
            // finish without moving.
            tweener.from = tweener.to = value;
            tweener.enabled = false;
            waitingLastClick = true;
        }
        else
        {
            Vector3 value = tweener.value;
            tweener.ResetToBeginning();
            tweener.value = value;
            tweener.from = value;
            tweener.to = GetNewPosition(list[curIndex].GetComponent<UIWidget>(), value);
            tweener.enabled = false;
        }
    }

    /// <summary>
    /// Left and Bottom subtract and Right and Top add, because NGUI's y axis points up. A 200-wide
    /// child at x 0 moving Left gives -200.
    /// </summary>
    Vector3 GetNewPosition(UIWidget next, Vector3 cur)
    {
        int width = next.width;
        int height = next.height;

        switch (dir)
        {
            case Direction.Left:
                {
                    cur.x -= width;
                }
                break;
            case Direction.Right:
                {
                    cur.x += width;
                }
                break;
            case Direction.Top:
                {
                    cur.y += height;
                }
                break;
            case Direction.Bottom:
                {
                    cur.y -= height;
                }
                break;
        }
        return cur;
    }
}
