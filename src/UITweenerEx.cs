/*
 * Builds NGUI tweens at run time from inspector settings each time the object is enabled. OnEnable
 * prepares relative start points and flags a play. The next Update then starts whichever position,
 * rotation, scale, alpha, widget-size, close and event actions are enabled. Each started action
 * adds to tweenCnt and reports to OnOneTweenFinished, so UI clicks blocked under
 * disableCollidersInTweening come back once all have finished, or earlier on disable. Axis values
 * are strings; an empty one keeps the current value. UITweenerSequence reuses the static helpers
 * and TweenStateAdjustor.
 */
using System;
using UnityEngine;

public class UITweenerEx : MonoBehaviour
{
    /// <summary>
    /// Target local position. Or parses x and y; with relative set they are offsets added to the
    /// position at play time, and z is always kept.
    /// </summary>
    [Serializable]
    public struct Position
    {
        public bool enable;
        public bool relative;
        public string x;
        public string y;
        public float duration;
        public float delay;
    }
    [Serializable]
    public struct Rotation
    {
        public bool enable;
        public bool relative;
        public string x;
        public string y;
        public string z;
        public float duration;
        public float delay;
    }

    [Serializable]
    public struct Scale
    {
        public bool enable;
        public bool relative;
        public string x;
        public string y;
        public float duration;
        public float delay;
    }

    [Serializable]
    public struct Alpha
    {
        public bool enable;
        public float from;
        public float to;
        public float duration;
        public float delay;
    }

    /// <summary>
    /// After delay seconds, deactivates target and counts as one finished action.
    /// </summary>
    [Serializable]
    public struct CloseAction
    {
        public bool enable;
        public GameObject target;
        public float delay;
    }

    [Serializable]
    public struct WidgetSize
    {
        public bool enable;
        public string w;
        public string h;
        public float duration;
        public float delay;
    }

    /// <summary>
    /// Broadcasts eventName through Messenger when played and counts as finished at once.
    /// </summary>
    [Serializable]
    public struct EventAction
    {
        public bool enable;
        public string eventName;
        public float delay;
    }

    /// <summary>
    /// When true, UI clicks are switched off through EnableChildrenColliders while the actions run.
    /// </summary>
    public bool disableCollidersInTweening = false;

    public Position position;

    public Rotation rotation;


    public Scale scaling;

    public Alpha alpha;

    public WidgetSize widgetSize;

    public CloseAction closeAction;

    public EventAction eventAction;

    public UITweener.Method method = UITweener.Method.EaseIn;

    /// <summary>
    /// Set by OnEnable so the tweens start on the next Update instead of inside OnEnable.
    /// </summary>
    private bool needPlayInUpdate = false;
    /// <summary>
    /// tweenCnt counts the actions started in this run and finishCnt counts those that have
    /// reported back; OnEnable resets both.
    /// </summary>
    private int tweenCnt;
    private int finishCnt;

    /// <summary>
    /// For relative settings, moves the transform back by the offset before the tween adds it
    /// again, so the tween ends where the object was placed. It remembers the shifted values so a
    /// later enable can restore them.
    /// </summary>
    public class TweenStateAdjustor
    {
        private Vector3 adjustedPos;
        private Vector3 adjustedScale;
        private Quaternion adjustedRot;

        private bool posAdjusted;
        private bool rotAdjusted;
        private bool scaleAdjusted;

        public void AdjustRelativeOrigin(Transform transform, Position position, Rotation rotation, Scale scaling)
        {
            if (position.enable && position.relative)
            {
                // Shifts only when the transform is not already at the remembered shifted value.
                // Example: x placed at 100 with offset 50 moves to 50 and the tween goes 50 → 100;
                // a later enable restores 50, finds it equal and does not shift again.
                if (!posAdjusted || adjustedPos != transform.localPosition)
                {
                    var v = new Vector3(Or(position.x, 0), Or(position.y, 0), 0);
                    transform.localPosition -= v;
                    adjustedPos = transform.localPosition;
                    posAdjusted = true;
                }
            }

            if (rotation.enable && rotation.relative)
            {
                if (!rotAdjusted || adjustedRot != transform.localRotation)
                {
                    var v = new Vector3(Or(rotation.x, 0), Or(rotation.y, 0), Or(rotation.z, 0));
                    transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles - v);
                    adjustedRot = transform.localRotation;
                    rotAdjusted = true;
                }
            }

            if (scaling.enable && scaling.relative)
            {
                if (!scaleAdjusted || adjustedScale != transform.localScale)
                {
                    var v = new Vector3(Or(scaling.x, 0), Or(scaling.y, 0), 0);
                    transform.localScale -= v;
                    adjustedScale = transform.localScale;
                    scaleAdjusted = true;
                }
            }
        }

        /// <summary>
        /// Puts back the shifted start values recorded by AdjustRelativeOrigin, so a re-enabled
        /// object restarts from the same point instead of where the last run stopped.
        /// </summary>
        public void RecoverToOrigianl(Transform transform)
        {
            if (posAdjusted)
            {
                transform.localPosition = adjustedPos;
            }

            if (scaleAdjusted)
            {
                transform.localScale = adjustedScale;
            }

            if (rotAdjusted)
            {
                transform.localRotation = adjustedRot;
            }
        }
    }
    private TweenStateAdjustor adjustor = new TweenStateAdjustor();

    void OnEnable()
    {
        // Restore runs before adjust so that the adjust check finds the remembered value and does
        // not subtract a second time.
        adjustor.RecoverToOrigianl(transform);
        adjustor.AdjustRelativeOrigin(transform, position, rotation, scaling);

        needPlayInUpdate = true;
        tweenCnt = finishCnt = 0;
    }

    void OnDisable()
    {
        // When disabled mid-run, the tweeners below are turned off and will not report, so clicks
        // are switched back on here.
        if (disableCollidersInTweening && finishCnt < tweenCnt)
        {
            EnableChildrenColliders(transform, true);
        }
        // Resets and disables every UITweener on the object, including ones this component did not
        // start.
        var tweens = GetComponents<UITweener>();
        foreach (var t in tweens)
        {
            t.ResetToBeginning();
            t.enabled = false;
        }
    }

    void Update()
    {
        if (!needPlayInUpdate)
        {
            return;
        }
        needPlayInUpdate = false;
        // Runs again in case the transform moved after OnEnable; values still at the remembered
        // shift are skipped.
        adjustor.AdjustRelativeOrigin(transform, position, rotation, scaling);
        if (disableCollidersInTweening)
        {
            EnableChildrenColliders(transform, false);
        }

        if (position.enable)
        {
            ++tweenCnt;
            PlayTweenPosition(position, transform, method, OnOneTweenFinished);
        }

        if (rotation.enable)
        {
            ++tweenCnt;
            PlayTweenRotation(rotation, transform, method, OnOneTweenFinished);
        }

        if (scaling.enable)
        {
            ++tweenCnt;
            PlayTweenScaling(scaling, transform, method, OnOneTweenFinished);
        }

        if (alpha.enable)
        {
            ++tweenCnt;
            PlayTweenAlpha(alpha, transform, method, OnOneTweenFinished);
        }

        if (widgetSize.enable)
        {
            ++tweenCnt;
            PlayTweenWidgetSize(widgetSize, transform, method, OnOneTweenFinished);
        }

        if (closeAction.enable)
        {
            ++tweenCnt;
            PlayCloseTween(transform, closeAction.delay, closeAction.target, OnOneTweenFinished);
        }

        // The count goes up before PlayEventTween calls back at once. With position and event
        // enabled, tweenCnt is already 2 when the event makes finishCnt 1.
        if (eventAction.enable)
        {
            ++tweenCnt;
            PlayEventTween(eventAction.eventName, eventAction.delay, OnOneTweenFinished);
        }
    }

    private void OnOneTweenFinished()
    {
        // Clicks return when the finished count reaches the started count. For example, with alpha
        // and event enabled, the event reports 1 of 2 at once and the alpha tween's callback makes
        // 2.
        if (++finishCnt >= tweenCnt)
        {
            if (disableCollidersInTweening)
            {
                EnableChildrenColliders(transform, true);
            }
        }
    }

    /// <summary>
    /// In absolute mode an empty axis keeps its current value and z is always kept. In relative
    /// mode, current (50, 0) with x "50" and an empty y gives (100, 0).
    /// </summary>
    public static void PlayTweenPosition(Position position, Transform transform, UITweener.Method method,
        Action onDone)
    {
        var orgPos = transform.localPosition;
        var dstPos = new Vector3(Or(position.x, orgPos.x), Or(position.y, orgPos.y), transform.localPosition.z);
        if (position.relative)
        {
            dstPos.x = Or(position.x, 0) + orgPos.x;
            dstPos.y = Or(position.y, 0) + orgPos.y;
        }
        var p = TweenPosition.Begin(transform.gameObject, position.duration, dstPos);
        // False makes the tween follow Time.timeScale.
        p.ignoreTimeScale = false;
        p.method = method;
        p.delay = position.delay;
        p.SetOnFinished(() => onDone());
    }
    public static void PlayTweenRotation(Rotation rotation, Transform transform, UITweener.Method method,
        Action onDone)
    {
        var orgRot = transform.localRotation.eulerAngles;
        var dstRot = new Vector3(Or(rotation.x, orgRot.x), Or(rotation.y, orgRot.y), Or(rotation.z, orgRot.z));
        if (rotation.relative)
        {
            dstRot.x = Or(rotation.x, 0) + orgRot.x;
            dstRot.y = Or(rotation.y, 0) + orgRot.y;
            dstRot.z = Or(rotation.z, 0) + orgRot.z;
        }
        // Begin receives identity, and then to is overwritten with the target Euler angles.
        var r = TweenRotation.Begin(transform.gameObject, rotation.duration, Quaternion.Euler(0f, 0f, 0f));
        r.ignoreTimeScale = false;
        r.to = dstRot;
        r.method = method;
        r.delay = rotation.delay;
        r.SetOnFinished(() => onDone());
    }
    public static void PlayTweenScaling(Scale scaling, Transform transform, UITweener.Method method,
        Action onDone)
    {
        var orgScale = transform.localScale;
        // The z scale is always set to 1. In relative mode, scale (1, 1) with x "0.5" gives (1.5,
        // 1).
        var dstScale = new Vector3(Or(scaling.x, orgScale.x), Or(scaling.y, orgScale.y), 1f);
        if (scaling.relative)
        {
            dstScale.x = Or(scaling.x, 0) + orgScale.x;
            dstScale.y = Or(scaling.y, 0) + orgScale.y;
        }
        var s = TweenScale.Begin(transform.gameObject, scaling.duration, dstScale);
        s.ignoreTimeScale = false;
        s.method = method;
        s.delay = scaling.delay;
        s.SetOnFinished(() => onDone());
    }

    public static void PlayTweenAlpha(Alpha alpha, Transform transform, UITweener.Method method,
        Action onDone)
    {
        // from is set after Begin, so the fade starts at alpha.from instead of the current alpha.
        var a = TweenAlpha.Begin(transform.gameObject, alpha.duration, alpha.to);
        a.ignoreTimeScale = false;
        a.from = alpha.from;
        a.method = method;
        a.delay = alpha.delay;
        a.SetOnFinished(() => onDone());
    }

    public static void PlayTweenWidgetSize(WidgetSize size, Transform transform, UITweener.Method method,
        Action onDone)
    {
        // Width and height run as separate tweens. These counters are captured by both callbacks,
        // so onDone fires when the last started tween finishes.
        int finishCnt = 0, cnt = 0;
        var widget = transform.GetComponent<UIWidget>();
        if (!string.IsNullOrEmpty(size.w))
        {
            // Convert.ToInt32 throws FormatException for text that is not a whole number.
            var w = Convert.ToInt32(size.w);
            var tween = TweenWidth.Begin(widget, size.duration, w);
            tween.method = method;
            tween.delay = size.delay;
            tween.ignoreTimeScale = false;
            ++cnt;
            tween.SetOnFinished(() =>
            {
                if (++finishCnt == cnt)
                {
                    onDone();
                }
            });
        }
        if (!string.IsNullOrEmpty(size.h))
        {
            var h = Convert.ToInt32(size.h);
            var tween = TweenHeight.Begin(widget, size.duration, h);
            tween.method = method;
            tween.delay = size.delay;
            tween.ignoreTimeScale = false;
            ++cnt;
            tween.SetOnFinished(() =>
            {
                if (++finishCnt == cnt)
                {
                    onDone();
                }
            });
        }
    }

    /// <summary>
    /// A one-shot timer: the delay is converted to milliseconds (0.5 s → 500), and the callback
    /// stops its own timer before running onDone.
    /// </summary>
    public static void PlayDelayTween(Transform transform, float delay,
        Action onDone)
    {
        long id = 0;
        id = TimeInfoManager.StartTimer((long)(delay * 1000), (rest) =>
        {
            TimeInfoManager.StopTimer(id);
            onDone();
        });
    }

    public static void PlayCloseTween(Transform transform, float delay, GameObject target,
        Action cb)
    {
        // UITweenerEx passes closeAction.target unchanged; UITweenerSequence substitutes its own
        // object when no target is set.
        PlayDelayTween(transform, delay, () =>
        {
            target.SetActive(false);
            cb();
        });
    }
       
    public static void PlayEventTween(string eventName, float delay, Action cb)
    {
        // The broadcast and the callback both run at once, so this action finishes during the same
        // Update that starts it.
        Messenger.Broadcast(eventName);
        cb();
    }

    public static void EnableChildrenColliders(Transform t, bool enable)
    {
        // Switches clickability for the whole UI through GameManager, not for individual child
        // colliders.
        ZENVOVIO.GameManager.Instance.SetUIClickable(enable);
    }

    public static float Or(string s, float v)
    {
        // Empty or null strings fall back to v; any other string goes through Convert.ToSingle,
        // which follows the current culture and throws FormatException on non-numeric text. Or("",
        // 3) is 3; Or("2.5", 3) is 2.5.
        return string.IsNullOrEmpty(s) ? v : Convert.ToSingle(s);
    }
}
