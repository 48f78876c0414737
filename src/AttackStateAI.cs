/*
 * Attack state that picks a target on entry. Each tick it then faces, rotates or moves the
 * character according to its settings, and it can show a frame-timed sign effect. On a master,
 * Init searches for an opponent within targetFindRadius, optionally filtered by a buff, and writes
 * the target's network ID, its starting position and the rotation-axis sign into initParam. On a
 * slave, Init reads those same three values back instead of searching. PreAction halts all work
 * while the target is invalid, and the last two overrides hand the target and its starting
 * position to AttackStateEx.
 */
using UnityEngine;
using AIBehavior;

public class AttackStateAI : AttackStateEx
{
    public enum FacingMode
    {
        None,
        LookAtTargetOnceImmediately,        // look at target once immediately when entering this state
        LookAtTargetAlwaysImmediately,      // always look at target immediately when doing this state
        LookAtTargetOnce,                   // only look at target once in this state
        LookAtTargetAlways,                 // always look at target in this state
        LookAtTargetByFrame,               // look at the target through frames
        Rotate,                             // rotate clockwise or anticlockwise by the speed
        RotateByTime,                       // rotate clockwise or anticlockwise by the speed in the specific duration
    }

    public enum RotationDirection
    {
        Clockwise,
        Anticlockwise,
        Random,
    }

    /// <summary>
    /// Limits the target search by whether a candidate has the status effect named
    /// targetFilterBuffName.
    /// </summary>
    public enum TargetFilterMode
    {
        None,       // no filter mode is applied
        OwnsBuff,
        NotOwnsBuff,
    }

    [System.Serializable]
    public class FollowInfo
    {
        public int startFrame;
        public int endFrame;

        /// <summary>
        /// Follows from startFrame up to, but not including, endFrame. When startFrame &gt;=
        /// endFrame there is no end, so start 10 with end 5 follows from frame 10 onward.
        /// </summary>
        public bool IsFollowing(int curFrame)
        {
            return curFrame >= startFrame && (curFrame < endFrame || startFrame >= endFrame);
        }
    }

    /// <summary>
    /// An effect on the owner or on its attack target, driven by the owning state's animation
    /// frames. It starts at startFrame, detaches at followEndFrame and is removed at endFrame.
    /// </summary>
    [System.Serializable]
    public class SignInfo
    {
        public enum TargetMode
        {
            Self,
            AttackTarget,
        }

        public BaseFX baseFX;
        public int startFrame;
        public int endFrame;
        public int followEndFrame;
        public TargetMode targetMode;

        public bool keepFXOnEnd;

        private AttackStateAI owner;
        private FXInfo fxInfo;
        private bool isDestroyed;

        /// <summary>
        /// Must run on each state entry: it clears isDestroyed so that a new play is not treated as
        /// stale.
        /// </summary>
        public void Setup(AttackStateAI owner)
        {
            this.owner = owner;
            this.isDestroyed = false;
        }

        public void Update()
        {
            if (owner.IsFrameJustMatched(startFrame))
            {
                Play();
            }

            // followEndFrame and endFrame act only when they are later than startFrame. Otherwise
            // that step never happens, and the effect lasts until StateEnded calls Destroy.
            if (followEndFrame > startFrame && owner.IsFrameJustMatched(followEndFrame))
            {
                Stop();
            }

            if (endFrame > startFrame && owner.IsFrameJustMatched(endFrame))
            {
                Destroy();
            }
        }

        public void Play()
        {
            FightableCharacter target = GetTarget();
            if (target)
            {
                fxInfo = baseFX.ExportFXInfo(target.gameObject);
                // The play callback may run after Destroy. In that case the instance is not
                // stored, and it is stopped at once unless keepFXOnEnd is set.
                FXManager.Instance.Play(fxInfo, instance =>
                {
                    if (isDestroyed)
                    {
                        if (!keepFXOnEnd)
                        {
                            FXManager.Instance.Stop(instance);
                        }
                    }
                    else
                    {
                        baseFX.fxInstance = instance;
                    }
                });
            }
        }

        public void Stop()
        {
            if (fxInfo != null)
            {
                // Detach fx from the player, but keep the fx playing
                fxInfo.posMode = FXInfo.FollowMode.None;
                fxInfo.rotMode = FXInfo.FollowMode.None;
            }
        }

        /// <summary>
        /// With keepFXOnEnd, the running effect is left playing and only the reference is dropped.
        /// </summary>
        public void Destroy()
        {
            if (baseFX.fxInstance)
            {
                if (!keepFXOnEnd)
                {
                    FXManager.Instance.Stop(baseFX.fxInstance);
                }
                baseFX.fxInstance = null;
            }

            fxInfo = null;
            isDestroyed = true;
        }

        /// <summary>
        /// Any mode other than Self falls through to the attack target.
        /// </summary>
        private FightableCharacter GetTarget()
        {
            switch (targetMode)
            {
                case TargetMode.Self: return owner.fightableCharacter;
                case TargetMode.AttackTarget:
                default: return owner.GetAttackTarget();
            }
        }
    }

    public FacingMode facingMode = FacingMode.LookAtTargetOnce;
    public int lookingFrame;     // only when FacingMode.LookAtTargetByFrame is adopted
    public RotationDirection    rotationDirection;
    public float rotationTimeBegin;         // only when FacingMode.RotateByTime is adopted
    /// <summary>
    /// End of the rotation window in state time, not a duration: rotationTimeBegin 0.5 with
    /// rotationTime 1 rotates for 0.5 s.
    /// </summary>
    public float rotationTime = 1;
    public float targetFindRadius = 10000;
    public bool followTarget;
    public FollowInfo followInfo;
    public bool enableSign;
    public SignInfo signInfo;
    public TargetFilterMode targetFilterMode;
    public string targetFilterBuffName;
    public CharacterFindMode targetFindMode;

    private FightableCharacter target;
    private Vector3 targetInitialPos;
    private Vector3 rotationAxis;
    private int oldLayer;
    private GameObject signInstance;

    protected override void Init(AIBehaviors fsm, BaseState.InitParam param)
    {
        base.Init(fsm, param);

        if (syncAgent.isSlave)
        {
            // On a slave, the target comes from the network ID in param. Without a param or a
            // matching character, the state has no target and PreAction fails.
            target = param != null ? CharacterManager.GetCharacterByNetworkID(param.intParam) : null;
            if (target == null)
            {
                return;
            }
            this.targetInitialPos = param.vec3Param;
            // floatParam carries the sign of the axis: 1 gives Vector3.up and -1 gives
            // Vector3.down.
            this.rotationAxis = Vector3.up * param.floatParam;

            if (facingMode == FacingMode.LookAtTargetOnceImmediately)
            {
                moveAgent.LookAt(target.transform);
            }
        }
        else
        {
            if (targetFilterMode == TargetFilterMode.None)
            {
                target = FindOpponent(targetFindRadius, targetFindMode);
            }
            else
            {
                target = FindOpponent(Filter, targetFindRadius, targetFindMode);
            }

            if (!target)
            {
                return;
            }

            targetInitialPos = target.transform.position;

            if (facingMode == FacingMode.LookAtTargetOnceImmediately)
            {
                moveAgent.LookAt(target.transform);
            }
            else
            {
                // The axis is chosen only in the non-immediate modes. Up and down are the two
                // turning directions, and Random picks either with equal odds.
                switch (this.rotationDirection)
                {
                    case RotationDirection.Anticlockwise:
                        this.rotationAxis = Vector3.down;
                        break;
                    case RotationDirection.Random:
                        this.rotationAxis = Random.Range(0, 2) == 0 ? Vector3.up : Vector3.down;
                        break;
                    case RotationDirection.Clockwise: // fall down
                    default:
                        this.rotationAxis = Vector3.up;
                        break;
                }
            }

            // Stores the values the slave branch reads, so both sides use the same target, start
            // position and axis.
            this.initParam.intParam = target.networkID;
            this.initParam.vec3Param = targetInitialPos;
            this.initParam.floatParam = this.rotationAxis.y;
        }

        if (enableSign)
        {
            signInfo.Setup(this);
        }
    }

    protected override void StateEnded(AIBehaviors fsm)
    {
        if (enableSign)
        {
            signInfo.Destroy();
        }

        base.StateEnded(fsm);
    }

    protected override bool PreAction(AIBehaviors fsm)
    {
        if (!base.PreAction(fsm))
        {
            return false;
        }

        return UtilEx.IsValid(target);
    }

    protected override void DoAction(AIBehaviors fsm)
    {
        base.DoAction(fsm);

        if (enableSign)
        {
            signInfo.Update();
        }

        if (followTarget && followInfo.IsFollowing(curAnimFrame))
        {
            FollowTarget();
        }

        switch ( facingMode )
        {
            case FacingMode.LookAtTargetAlwaysImmediately:
                moveAgent.LookAt(target.transform);
                break;
            case FacingMode.LookAtTargetOnce:
                {
                    // Turns toward the position recorded on entry, not toward where the target is
                    // now.
                    var direction = targetInitialPos - fsm.transform.position;
                    moveAgent.RotateTowards(direction, rotationSpeed);
                }
                break;
            case FacingMode.LookAtTargetAlways:
                moveAgent.RotateTowards(target.transform, rotationSpeed);
                break;
            case FacingMode.LookAtTargetByFrame:
                if (curAnimFrame < lookingFrame)
                {
                    moveAgent.RotateTowards(target.transform, rotationSpeed);
                }
                break;
            case FacingMode.Rotate:
                moveAgent.Rotate(rotationAxis, rotationSpeed);
                break;
            case FacingMode.RotateByTime:
                if (stateTime >= rotationTimeBegin && stateTime < rotationTime)
                {
                    moveAgent.Rotate(rotationAxis, rotationSpeed);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Moves on the horizontal plane toward the target at movementSpeed units per second.
    /// </summary>
    private void FollowTarget()
    {
        var direction = CommonExtern.ClearYAndNormalize(target.transform.position - character.transform.position);
        moveAgent.Move(direction * movementSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Used by FindOpponent to admit candidates; unknown modes reject every candidate.
    /// </summary>
    private bool Filter(FightableCharacter target)
    {
        switch (targetFilterMode)
        {
            case TargetFilterMode.None: return true;
            case TargetFilterMode.OwnsBuff: return target.ContainsStatusEffect(targetFilterBuffName);
            case TargetFilterMode.NotOwnsBuff: return !target.ContainsStatusEffect(targetFilterBuffName);
            default: break;
        }

        return false;
    }

    protected override FightableCharacter GetAttackTarget()
    {
        return target;
    }

    protected override Vector3 GetAttackTargetInitPos()
    {
        return targetInitialPos;
    }
}
