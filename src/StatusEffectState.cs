/*
 * AI state that applies a status effect to nearby characters while its animation plays. Each
 * DoAction generates the state's named effects, then counts a frame ticker down; when it drops
 * below zero, friends or opponents within the detection radius get the effect, each at most once,
 * and Loop mode rearms the ticker. Entries in stateLoopInfos can swap the effect setup and play FX
 * and audio for one loop count. Affected characters are tracked so the effect can be removed when
 * they move away or the state ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatusEffectState : CharacterBaseState
{
	/// <summary>
	/// An empty effectName makes the setup invalid, which switches off the ticker and targeting.
	/// </summary>
	[System.Serializable]
	public class ExecutionInfo
	{
		public string effectName;
		public float detectionRadius = 1;

		public bool isValid
		{
			get { return !string.IsNullOrEmpty(effectName); }
		}
	}

	/// <summary>
	/// Used only while looping is allowed and the loop count equals stateLoopedTimes.
	/// </summary>
	[System.Serializable]
	public class StateLoopInfo
	{
		public int stateLoopedTimes;
		public ExecutionInfo executionInfo;
		public StateFX[] stateFXs;
		public AudioInfo[] audioInfos;
	}

	public enum TargetType
	{
		Friend,
		Opponent,
	}
	public TargetType targetType;
	public int startFrame;

	public enum ExecutionMode
	{
		Once,
		Loop,
	}
	public ExecutionMode executionMode;
	/// <summary>
	/// In Loop mode the ticker is reset to this value after each application, so the next comes
	/// once more than interval frames have passed.
	/// </summary>
	public int interval;
	public string effectName;
	public bool affectSelf;
	public float detectionRadius = 1;

	public StatusEffectState.StateLoopInfo[] stateLoopInfos;
	ExecutionInfo executionInfo;
	ExecutionInfo curInfo;
	/// <summary>
	/// Characters given the current effect; listed ones are not given it again, and removeOnEnd and
	/// removeOnAway act on this set.
	/// </summary>
	HashSet<FightableCharacter> affectedCharacters = new HashSet<FightableCharacter>();

	public bool removeOnEnd;
	public bool removeOnAway;
	public float awayThreshold;
	/// <summary>
	/// Removals are collected here because a HashSet cannot be changed while it is enumerated.
	/// </summary>
	List<FightableCharacter> awayCharacters = new List<FightableCharacter>();

	/// <summary>
	/// Null when no slot came with the init parameter; curWeaponSlotVal turns that into 0.
	/// </summary>
	System.Int32? curWeaponSlot;
	int curWeaponSlotVal
	{
		get { return curWeaponSlot != null ? curWeaponSlot.Value : 0; }
	}
	int ticker;
	List<FightableCharacter> _targets = new List<FightableCharacter>();
	#region AIBehavior.BaseState implementations
	protected override void Awake()
	{
		base.Awake();

		executionInfo = new ExecutionInfo() {
			detectionRadius = detectionRadius,
			effectName = effectName,
		};
	}

	protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
	{
		// Each entry resets curInfo to the top-level setup and rearms the ticker.
		InitExecutionInfo(executionInfo);

		base.Init(fsm, param);

		if (!fightableCharacter)
		{
			return;
		}

		// A slave agent only reads the slot; otherwise the slot is also written to
		// initParam.intParam.
		if (syncAgent.isSlave)
		{
			curWeaponSlot = (param != null && param.HasFlag(InitParam.Type.INT)) ? param.intParam : null;
		}
		else
		{
			curWeaponSlot = null;

			if (param != null && param.HasFlag(InitParam.Type.INT))
			{
				curWeaponSlot = param.intParam;
				initParam.intParam = param.intParam;
			}
		}

		var attackContext = PreAttackContext.Get(PreAttackContext.DirMode.None, null, curWeaponSlot);
		fightableCharacter.OnPreAttack(attackContext);
	}

	protected override void StateEnded(AIBehavior.AIBehaviors fsm)
	{
		if (fightableCharacter)
		{
			fightableCharacter.RemoveStatusEffectByStateName(
				name, curWeaponSlotVal, prevAnimFrame, fightableCharacter);

			fightableCharacter.OnPostAttack(name, curWeaponSlot);
		}

		// When a loop entry matches, UninitStateLoopInfo also stops its FX and audio and calls
		// UninitExecutionInfo a second time.
		UninitExecutionInfo();
		UninitStateLoopInfo(stateLoopedTimes);

		base.StateEnded(fsm);
	}

	protected override bool PreAction(AIBehavior.AIBehaviors fsm)
	{
		// Also requires a fightable character, which DoAction uses without a null check.
		return base.PreAction(fsm) && fightableCharacter != null;
	}

	protected override void DoAction(AIBehavior.AIBehaviors fsm)
	{
		base.DoAction(fsm);

		fightableCharacter.GenerateStatusEffectByStateName(
			name, curWeaponSlotVal, prevAnimFrame, curAnimFrame, fightableCharacter);

		UpdateExecutionInfo();
        UpdateStateLoopInfo(fsm, stateLoopedTimes);
	}
	#endregion

	void InitExecutionInfo(ExecutionInfo info)
	{
        // curInfo switches even to an invalid setup, so an invalid loop entry turns off
        // application for that loop.
        curInfo = info;
		// if executionInfo is invalid. Get out of here.
		if (!curInfo.isValid)
		{
			return;
		}

		// Initialization
		affectedCharacters.Clear();
		// startFrame 5 fires once the animation has advanced 6 frames; 0 or less fires on the
		// first advancing frame.
		ticker = (startFrame > 0) ? startFrame : 0;
	}

	void UninitExecutionInfo()
	{
		// if executionInfo is invalid. Get out of here.
        if (!curInfo.isValid)
		{
			return;
		}

		// Dead targets are skipped, and without removeOnEnd the effects stay; the set is cleared
		// either way.
		if (removeOnEnd)
		{
			foreach (var target in affectedCharacters)
			{
				if (!target.isDead)
				{
					target.RemoveStatusEffect(curInfo.effectName, false, false);
				}
			}

		}
		affectedCharacters.Clear();
	}

	void UpdateExecutionInfo()
	{
        // if executionInfo is invalid. Get out of here.
        if (!curInfo.isValid)
        {
            return;
        }
			
		// Runs before the ticker check, so a target that left and came back can be given the
		// effect again at the next application.
		if (removeOnAway)
        {
            RemoveEffectFromAwayCharacters();
        }

        int preTicker = ticker;
        // e.g. ticker 0 and a move from frame 10 to 11 gives -1, which fires.
        ticker -= (curAnimFrame - prevAnimFrame);

        // Only a crossing from non-negative to negative fires, so in Once mode nothing fires again
        // until InitExecutionInfo rearms the ticker.
        if (preTicker >= 0 && ticker < 0)
        {
            if (fightableCharacter)
            {
                fightableCharacter.OnAttack();
            }

            if (targetType == TargetType.Friend)
            {
                FactionManager.Instance.GetFriends(fightableCharacter, ref _targets, true);
            }
            else
            {
                FactionManager.Instance.GetOpponents(fightableCharacter, ref _targets);
            }

            AddEffectToValidTargets();

            if (executionMode == ExecutionMode.Loop)
            {
                ticker = interval;
            }
            _targets.Clear();
        }
	}

	void AddEffectToValidTargets()
	{
		for (int i = 0; i < _targets.Count; ++i)
		{
			var target = _targets[i];
			// The owner is skipped unless affectSelf is set.
			if ((!affectSelf) && (target == character))
			{
				continue;
			}

			if (target.isDead || affectedCharacters.Contains(target))
			{
				continue;
			}

            // With a radius of 0 or less the owner always matches, while others must be within the
            // radius.
            if ((curInfo.detectionRadius <= 0 && target == character) || 
				Vector3.Distance(target.transform.position, character.transform.position) <= curInfo.detectionRadius)
			{
				var effect = AddStatusEffect(target);
				// Only targets that received an effect object are recorded, so a refused add is
				// tried again at the next application.
				if (effect != null)
				{
					affectedCharacters.Add(target);
				}
			}
		}
	}

	StatusEffectNameSpace.StatusEffect AddStatusEffect(Character target)
	{
		if (fightableCharacter && fightableCharacter.IsNextSkillValidInState(name))
		{
			var ne = fightableCharacter.nextSkillEnhancement;
			return target.AddStatusEffect(
				curInfo.effectName, 0.0f, character.gameObject, StatusEffectNameSpace.BuffType.None, ne.buffTimeBonus, ne.hpRecoveryBonus);
		}

		return target.AddStatusEffect(curInfo.effectName, character.gameObject);
	}

	void RemoveEffectFromAwayCharacters()
	{
		if (affectedCharacters.Count == 0)
		{
			return;
		}

		foreach (var target in affectedCharacters)
		{
			// Released when dead or beyond radius plus awayThreshold: radius 3 and threshold 1
			// keep a target until it is over 4 away.
			if (target.isDead || Vector3.Distance(target.transform.position, character.transform.position) > (curInfo.detectionRadius + awayThreshold))
			{
				target.RemoveStatusEffect(curInfo.effectName, false, false);
				awayCharacters.Add(target);
			}
		}

		for (int i = 0; i < awayCharacters.Count; ++i)
		{
			affectedCharacters.Remove(awayCharacters[i]);
		}
		awayCharacters.Clear();
	}

	protected override void onNewStateLoop(int lastTimes)
	{
		base.onNewStateLoop(lastTimes);

		// The previous loop's entry is shut down before the current one is set up, which may
		// switch curInfo.
		UninitStateLoopInfo(lastTimes);
		InitStateLoopInfo(stateLoopedTimes);
    }

    void InitStateLoopInfo(int loopedTimes)
    {
        var info = GetStateLoopInfo(loopedTimes);
        if (info == null)
        {
            return;
        }
		InitExecutionInfo(info.executionInfo);
    }

    void UninitStateLoopInfo(int loopedTimes)
    {
        var info = GetStateLoopInfo(loopedTimes);
        if (info == null)
        {
            return;
        }

        StateComponent.StopFX(ref info.stateFXs, curAnimFrame);
        StateComponent.StopAudio(ref info.audioInfos, curAnimFrame);

		UninitExecutionInfo();
    }

    void UpdateStateLoopInfo(AIBehavior.AIBehaviors fsm, int loopedTimes)
    {
        var info = GetStateLoopInfo(loopedTimes);
        if (info == null)
        {
            return;
        }

        StateComponent.PlayFX(fsm.gameObject, curAnimFrame, ref info.stateFXs);
        StateComponent.PlayAudio(fsm.gameObject, curAnimFrame, stateTime, ref info.audioInfos);
    }

    /// <summary>
    /// The first entry with a matching count wins; null when looping is off or none matches.
    /// </summary>
    StateLoopInfo GetStateLoopInfo(int loopedTimes)
    {
        if (allowLoop)
        {
            for (int i = 0; i < stateLoopInfos.Length; ++i)
            {
                if (stateLoopInfos[i].stateLoopedTimes == loopedTimes)
                {
                    return stateLoopInfos[i];
                }
            }
        }

        return null;
    }

    void OnDrawGizmos()
    {
		// Draws the active radius in yellow and, with removeOnAway, the release radius in green; a
		// non-positive radius draws nothing.
		if (character != null)
		{
			var range = (curInfo != null) ? curInfo.detectionRadius : detectionRadius;
			if (range <= 0)
			{
				return;
			}

			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(character.transform.position, range);
			if (removeOnAway)
			{
				Gizmos.color = Color.green;
				Gizmos.DrawWireSphere(character.transform.position, range + awayThreshold);
			}
		}
	}
}
