/*
 * Plays an array of steps one after another, each built from UITweenerEx settings. A step's
 * enabled actions start together in Update through UITweenerEx's static helpers, and OnFinish
 * moves current to the next step once every action of that step has reported back. The private
 * properties read the step at current, so their values change as the sequence advances. Clicks go
 * off when the first step starts and come back after the last, or on disable if a step was running
 * or another was queued.
 */
using System;
using UnityEngine;

public class UITweenerSequence : MonoBehaviour {

    [Serializable]
    public class Tween
    {
        public UITweenerEx.Position position;
        public UITweenerEx.Rotation rotation;
        public UITweenerEx.Scale scaling;
        public UITweenerEx.Alpha alpha;
        public UITweenerEx.CloseAction close;
        public UITweenerEx.WidgetSize size;
        public UITweenerEx.EventAction eventAction;
        public UITweener.Method method = UITweener.Method.EaseIn;
    }



    public bool disableCollidersInTweening = false;
    /// <summary>
    /// Must hold at least one step, because the properties index into it from OnEnable on.
    /// </summary>
    public Tween[] tweens;

    private int tweenCount;
    private int finishCount;
    /// <summary>
    /// Index of the step being played; OnFinish advances it.
    /// </summary>
    int current = 0;
    private bool needPlayInUpdate = false;
    /// <summary>
    /// Limits the adjustment in Update to the first step played after an enable.
    /// </summary>
    private bool firstAdjustInUpdate = true;

    private UITweenerEx.TweenStateAdjustor adjustor = new UITweenerEx.TweenStateAdjustor();

    UITweenerEx.Position position
    {
        get { return tweens[current].position; }
    }

    UITweenerEx.Rotation rotation
    {
        get { return tweens[current].rotation; }
    }

    UITweenerEx.Scale scaling
    {
        get { return tweens[current].scaling; }
    }

    UITweenerEx.Alpha alpha
    {
        get { return tweens[current].alpha; }
    }

    UITweenerEx.CloseAction close
    {
        get { return tweens[current].close; }
    }

    UITweenerEx.WidgetSize size
    {
        get { return tweens[current].size; }
    }

    UITweener.Method method
    {
        get { return tweens[current].method; }
    }

    UITweenerEx.EventAction eventAction
    {
        get { return tweens[current].eventAction; }
    }


    void OnEnable()
    {
        adjustor.RecoverToOrigianl(transform);
        adjustor.AdjustRelativeOrigin(transform, position, rotation, scaling);
        firstAdjustInUpdate = true;
        needPlayInUpdate = true;
        current = 0;
        tweenCount = finishCount = 0;
    }

    void OnDisable()
    {
        // Closed while a step runs or between steps: clicks come back as the last step would give them.
        if (disableCollidersInTweening && (finishCount < tweenCount || current > 0 && needPlayInUpdate))
        {
            UITweenerEx.EnableChildrenColliders(transform, true);
        }
        // Only resets the tweeners; UITweenerEx also disables them.
        var tweens = GetComponents<UITweener>();
        foreach (var t in tweens)
        {
            t.ResetToBeginning();
        }
    }

    void Update()
    {
        if (!needPlayInUpdate)
        {
            return;
        }
        needPlayInUpdate = false;

        // Clicks are switched off only as the first step starts; later steps keep them off.
        if(current == 0 && disableCollidersInTweening)
        {
            UITweenerEx.EnableChildrenColliders(transform, false);
        }

        if (firstAdjustInUpdate)
        {
            adjustor.AdjustRelativeOrigin(transform, position, rotation, scaling);
            firstAdjustInUpdate = false;
        }

        

        if (position.enable)
        {
            UITweenerEx.PlayTweenPosition(position, transform, method, OnFinish);
            ++tweenCount;
        }

        if (rotation.enable)
        {
            ++tweenCount;
            UITweenerEx.PlayTweenRotation(rotation, transform, method, OnFinish);
        }

        if (scaling.enable)
        {
            ++tweenCount;
            UITweenerEx.PlayTweenScaling(scaling, transform, method, OnFinish);
        }

        if (alpha.enable)
        {
            ++tweenCount;
            UITweenerEx.PlayTweenAlpha(alpha, transform, method, OnFinish);
        }

        if (size.enable)
        {
            ++tweenCount;
            UITweenerEx.PlayTweenWidgetSize(size, transform, method, OnFinish);
        }

        if (close.enable)
        {
            ++tweenCount;
            // With no target set, the close action deactivates this object itself, which in turn
            // runs OnDisable.
            UITweenerEx.PlayCloseTween(transform, close.delay, close.target ? close.target : gameObject, OnFinish);
        }

        if (eventAction.enable)
        {
            // Counted before PlayEventTween calls OnFinish at once, so an event-only step
            // completes inside this Update and the next step starts on the following frame.
            ++tweenCount;
            UITweenerEx.PlayEventTween(eventAction.eventName, eventAction.delay, OnFinish);
        }
    }

    private void OnFinish()
    {
        // With three steps, the last report from step 0 sets current to 1, resets the counters and
        // queues step 1 for the next Update; after step 2 reports, OnAllFinished runs.
        if (++finishCount == tweenCount)
        {
            if (current < tweens.Length - 1)
            {
                ++current;
                tweenCount = finishCount = 0;
                needPlayInUpdate = true;
            }
            else
            {
                OnAllFinished();
            }
        }
    }

    private void OnAllFinished()
    {
        // Apart from OnDisable, this is the only place a sequence turns clicks back on.
        if (disableCollidersInTweening)
        {
            UITweenerEx.EnableChildrenColliders(transform, true);
        }
    }
    
}
