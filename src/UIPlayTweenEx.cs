/*
 * Replays every UITweener on this object when a lifecycle callback matches startCondition. The
 * direction setting picks forward or reverse for all of them. Awake caches the tweeners once, so
 * components added later are not played.
 */
using UnityEngine;

public class UIPlayTweenEx : MonoBehaviour
{
    public enum Conditon
    {
        None,
        OnEnable,
        OnDisable,
        OnStart,
        OnDestroy
    }

    public enum Direction
    {
        Forward,
        Reverse
    }

    public Direction direction;
    public Conditon startCondition = Conditon.OnEnable;

    private UITweener[] tweenerList;

    void Awake()
    {
        // PlayIf walks this cached array, so an object with no tweeners does nothing.
        tweenerList = GetComponents<UITweener>();
    }

    void OnDestroy()
    {
        Check(Conditon.OnDestroy);
    }

    void OnEnable()
    {
        Check(Conditon.OnEnable);
    }

    void OnDisable()
    {
        Check(Conditon.OnDisable);
    }

    private void Start()
    {
        Check(Conditon.OnStart);
    }

    private void Check(Conditon con)
    {
        PlayIf(con);
    }

    private void PlayIf(Conditon con)
    {
        if (con == startCondition)
        {
            var cnt = tweenerList.Length;
            for (int i = 0; i < cnt; i++)
            {
                var t = tweenerList[i];
                // Forward plays each tweener from its from value toward its to value; Reverse
                // plays the other way.
                if(direction == Direction.Forward)
                {
                    t.PlayForward();
                }
                else
                {
                    t.PlayReverse();
                }
                // Reset after the direction is set, so every trigger replays from that direction's
                // start instead of resuming.
                t.ResetToBeginning();
            }
        }
    }
}
