/*
 * Runs an FSM state that plays one of its animation states through Unity's legacy Animation
 * component and tracks the clip frame by frame. Init picks a random animation state, resolves its
 * clip and resets frame tracking. Each tick, PreAction samples the clip time into curAnimFrame,
 * DoAction fires frame-keyed FX and audio, and PostAction saves the frame as the previous one,
 * which lets IsFrameJustMatched detect when a frame is crossed. With allowLoop, re-entering the
 * same state from inside the loop window resumes at loopBeginFrame and counts loops. An optional
 * customized camera replaces the main camera, hides the GUI and locks all characters' AI until the
 * state ends.
 */
using UnityEngine;
using AIBehavior;

public class AnimationBasedState : GameObjectBaseState
{
    public StateFX[] stateFXs;
    public AudioInfo[] audioInfos;
    public GameObject customizedCamera;

    public float maxAnimLoopTimes;

    public bool allowLoop;
    public int loopBeginFrame;
    public int loopEndFrame;
    public int maxLoopTimes; // the state won't be reset within the exact maxLoopTimes, which is determined by the param modeOnReachMax
    public MaxLoopTimesMode modeOnReachMax;

    protected Animation animation;
    protected AIAnimationState aiAnimState;
    protected AnimationState animState;
    protected int curAnimFrame;
    /// <summary>
    /// Init sets this to -1, meaning no frame has been recorded in this run yet, so frame 0 counts
    /// as just reached on the first tick.
    /// </summary>
    protected int prevAnimFrame;
    protected float curAnimTime;
    protected float prevAnimTime;
    protected float totalAnimTime;
    protected float animFrameRate;

    private bool isAnimPlaying;
    private int animFrameDiff;

    /// <summary>
    /// Number of consecutive loop re-entries counted in Init; 0 after a fresh entry.
    /// </summary>
    protected int stateLoopedTimes;

    private GameObject camInstance;

    /// <summary>
    /// Subclasses may return false to silence the error when the chosen clip is missing.
    /// </summary>
    protected virtual bool logOnMissAnim { get { return true; } }

    /// <summary>
    /// Restores the main camera and stops all FX and audio, since the state's object is going away.
    /// </summary>
    protected virtual void OnDestroy()
    {
        StopCustomizedCamera();
        if (camInstance)
        {
            Destroy(camInstance);
            camInstance = null;
        }

        StopFXs();
        StopAudios();

        customizedCamera = null;
        this.animation = null;
        this.aiAnimState = null;
        this.animState = null;
    }

    public override void PlayRandomAnimation(AIBehaviors fsm)
    {
        if (aiAnimState && animState)
        {
            fsm.PlayAnimation(aiAnimState);

            // On a counted loop re-entry, seeks the clip to curAnimFrame, which Init set to
            // loopBeginFrame. For example, frame 15 at 30 fps gives 0.5 s.
            if (allowLoop && stateLoopedTimes > 0)
            {
                animState.time = curAnimFrame / animFrameRate;
            }
        }
    }

    protected override void Init(AIBehaviors fsm, BaseState.InitParam param)
    {
        base.Init(fsm, param);

        animState = null;

        // Each of the three early returns below leaves animState null. PreAction then returns
        // false, so the state does no frame-driven work.
        if (!fsm.gameObject.GetComponentInChildrenAndAssignOnce(ref animation))
        {
            DebugEx.LogErrorFormatted("No animation component is found for [{0}] of game object [{1}]",
                this.GetType(), fsm.gameObject.name);
            return;
        }

        if (animationStates.Length > 0)
        {
            aiAnimState = animationStates[Random.Range(0, animationStates.Length)];
        }

        if (!aiAnimState)
        {
            DebugEx.LogErrorFormatted("No animation state is found for [{0}] of game object [{1}]",
                this.GetType(), fsm.gameObject.name);
            return;
        }

        string animClipName = aiAnimState.name;
        var animClip = animation.GetClip(animClipName);
        if (!animClip)
        {
            if (logOnMissAnim)
            {
                DebugEx.LogErrorFormatted("Cannot find the animation [{0}] when running in the state [{1}] of the game object [{2}]",
                    animClipName, this.name, fsm.name);
            }
            return;
        }

        // Captures the frame the previous run stopped at, before the reset, for the loop-window
        // check below.
        int prevAnimFrame = this.curAnimFrame;  // previous frame before new
        this.curAnimFrame = 0;
        this.prevAnimFrame = -1;
        this.curAnimTime = 0;
        this.prevAnimTime = -1;
        this.animFrameDiff = 0;
        this.isAnimPlaying = true;

        animState = animation[animClipName];
        animFrameRate = animClip.frameRate;
        totalAnimTime = animClip.length;

        if (allowLoop)
        {
            // local state branch, the rest part of state will repeat or stay
            if (fsm.previousState == this &&
                prevAnimFrame >= loopBeginFrame && prevAnimFrame <= loopEndFrame)
            {
                this.curAnimFrame = loopBeginFrame;

                // With maxLoopTimes 3, StayMax yields counts 1, 2, 3, 3, … while Repeat yields 1,
                // 2, 3, 0, 1, …. onNewStateLoop receives the count from before the increment.
                int lastTimes = stateLoopedTimes;
                stateLoopedTimes++;
                if (stateLoopedTimes > maxLoopTimes)
                {
                    stateLoopedTimes = modeOnReachMax == MaxLoopTimesMode.StayMax ? maxLoopTimes : 0;
                }

                onNewStateLoop(lastTimes);
            }
            else // state changed from other state, activate a new state
            {
                stateLoopedTimes = 0;
                // -1 tells onNewStateLoop that this is a fresh entry rather than a loop.
                onNewStateLoop(-1);
            }
        }

        PlayCustomizedCamera();
    }

    protected override void StateEnded(AIBehaviors fsm)
    {
        StopCustomizedCamera();
        // The end and pause paths pass the current frame to the stop helpers. Only OnDestroy uses
        // the int.MaxValue default.
        StopFXs(curAnimFrame);
        StopAudios(curAnimFrame);

        base.StateEnded(fsm);       
    }

    protected override bool PreAction(AIBehaviors fsm)
    {
        if (!base.PreAction(fsm))
        {
            return false;
        }

        if (!animation || !animState || !isAnimPlaying)
        {
            return false;
        }

        // Once the clip has stopped, the time is pinned to the clip length so the frame reads as
        // the last one.
        isAnimPlaying = animation.IsPlaying(animState.name);
        curAnimTime = isAnimPlaying ? animState.time : totalAnimTime;
        curAnimFrame = Mathf.FloorToInt(curAnimTime * animFrameRate);

        // maxAnimLoopTimes counts how many clip lengths may elapse. With a 2 s clip and a limit of
        // 1.5, PreAction returns false once the time reaches 3 s.
        if (maxAnimLoopTimes > 0)
        {
            float playedTimes = curAnimTime / totalAnimTime;
            if (playedTimes >= maxAnimLoopTimes)
            {
                return false;
            }
        }

        return true;
    }

    protected override void PostAction(AIBehaviors fsm)
    {
        base.PostAction(fsm);
        // On the first tick after Init (prevAnimFrame -1) the whole current frame is reported as
        // the difference. Later ticks report the frames advanced since the last tick, so 12 after
        // 9 gives 3.
        animFrameDiff = prevAnimFrame < 0 ? curAnimFrame : curAnimFrame - prevAnimFrame;
        prevAnimTime = curAnimTime;
        prevAnimFrame = curAnimFrame;
    }

    protected override void DoAction(AIBehaviors fsm)
    {
        base.DoAction(fsm);
        PlayFXs(fsm);
        PlayAudios(fsm);
    }

    protected override void OnStateFinished(AIBehaviors fsm)
    {
        base.OnStateFinished(fsm);
        StopCustomizedCamera();
    }

    /// <summary>
    /// True only on the tick that crosses the frame. With prev 9 and current 12, frame 10 matches;
    /// on the next tick (prev 12) it does not. A frame skipped over between ticks still matches
    /// once.
    /// </summary>
    protected bool IsFrameJustMatched(int frame)
    {
        return curAnimFrame >= frame && prevAnimFrame < frame;
    }

    /// <summary>
    /// Converts the frame to seconds with float division, so frame 45 at 30 fps sets the time to
    /// 1.5 s.
    /// </summary>
    public void SetAnimationFrame(int frame)
    {
        if (animState)
        {
            this.curAnimFrame = frame;
            animState.time = this.curAnimFrame / this.animFrameRate;
        }
    }

    public int GetCurrentAnimationFrame()
    {
        return curAnimFrame;
    }

    public int GetAnimationFrameDiff()
    {
        return animFrameDiff;
    }

    /// <summary>
    /// Disabling the Animation component freezes the clip. Resume re-enables it but does not
    /// restart the stopped FX or audio.
    /// </summary>
    public override void Pause()
    {
        base.Pause();

        if (animation)
        {
            animation.enabled = false;
        }
        StopFXs(curAnimFrame);
        StopAudios(curAnimFrame);
    }

    public override void Resume()
    {
        base.Resume();

        if (animation != null)
        {
            animation.enabled = true;
        }
    }

    protected virtual void PlayFXs(AIBehaviors fsm)
    {
        // manually manage the fx
        fsm.gameObject.PlayFX(curAnimFrame, ref stateFXs);
    }

    protected virtual void StopFXs(int curFrame = int.MaxValue)
    {
        StateComponent.StopFX(ref stateFXs, curFrame);
    }

    protected virtual void PlayAudios(AIBehaviors fsm)
    {
        fsm.gameObject.PlayAudio(curAnimFrame, stateTime, ref audioInfos);
    }

    protected virtual void StopAudios(int curFrame = int.MaxValue)
    {
        StateComponent.StopAudio(ref audioInfos, curFrame);
    }

    /// <summary>
    /// LegacyAnimationCallback adds this to 1 and uses it as a speed multiplier; 0 leaves the speed
    /// unchanged.
    /// </summary>
    public virtual float GetAnimationSpeedEnhancement()
    {
        return 0;
    }

    protected virtual void onNewStateLoop(int lastTimes) { }

    /// <summary>
    /// Instantiates the camera prefab, turns off the main camera and the GUI, and locks all
    /// characters' AI; StopCustomizedCamera undoes this.
    /// </summary>
    private void PlayCustomizedCamera()
    {
        if (customizedCamera)
        {
            camInstance = Instantiate(customizedCamera) as GameObject;
            GameMainCamera.Instance.SetEnabled(false);
            ZENVOVIO.GameManager.Instance.EnableGUI(false);
            CharacterManager.LockAllCharactersAI(true);
        }
    }

    /// <summary>
    /// Guarded by camInstance, so it acts once even though StateEnded, OnStateFinished and
    /// OnDestroy all call it. Unlocking the AI, re-enabling the GUI and broadcasting
    /// OnCustomizedCameraOver wait for the main camera's RecoverFrom callback.
    /// </summary>
    private void StopCustomizedCamera()
    {
        if (camInstance)
        {
            GameMainCamera.Instance.RecoverFrom(camInstance.transform, () =>
            {
                CharacterManager.LockAllCharactersAI(false);
                ZENVOVIO.GameManager.Instance.EnableGUI(true);
                Messenger.Broadcast("OnCustomizedCameraOver");
            });

            GameMainCamera.Instance.SetEnabled(true);
            Destroy(camInstance);
            camInstance = null;
        }
    }

    /// <summary>
    /// Decides what stateLoopedTimes does when it exceeds maxLoopTimes: StayMax holds it at
    /// maxLoopTimes, and Repeat resets it to 0.
    /// </summary>
    public enum MaxLoopTimesMode
    {
        StayMax,
        Repeat,
    }
}
