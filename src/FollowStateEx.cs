/*
 * Character state that picks one follow target on entry and walks toward it every frame while it
 * stays valid. On the master the target is the closest opponent, friend, player or monster, by
 * targetType and with no range limit, and its network ID goes into initParam. A slave looks the
 * target up from param.intParam. The state finishes once PreAction finds the target invalid, and
 * the move agent is stopped both on finishing and on being ended.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowStateEx : CharacterBaseState {
    public enum TargetType {
        Opponent,
        Friend,
        Player,
        Monster
    }

    public TargetType targetType;

    private FightableCharacter target;
    /// <summary>
    /// Scratch list reused for the player and monster searches, and cleared after each one so it
    /// holds no characters between entries.
    /// </summary>
    private List<FightableCharacter> _targets = new List<FightableCharacter>();  // temp


    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param) {
        base.Init(fsm, param);
        if (syncAgent.isSlave) {
            // The slave follows the character the master picked and does no search of its own.
            target = CharacterManager.GetCharacterByNetworkID(param.intParam);
        } else {
            switch (targetType) {
            case TargetType.Opponent:
                target = FindOpponent(float.MaxValue, CharacterFindMode.Closest);
                break;
            case TargetType.Friend:
                // The friend search runs only when the owner is a fightable character.
                if (fightableCharacter) {
                    target = FactionManager.Instance.FindFriend(fightableCharacter, float.MaxValue, CharacterFindMode.Closest);
                }
                break;
            case TargetType.Player:
                CommonExtern.GetElements(CharacterManager.players, ref _targets);
                target = UtilEx.FindCharacter(_targets, fsm.gameObject.transform.position, float.MaxValue, CharacterFindMode.Closest);
                _targets.Clear();
                break;
            case TargetType.Monster:
                CommonExtern.GetElements(CharacterManager.monsters, ref _targets);
                target = UtilEx.FindCharacter(_targets, fsm.gameObject.transform.position, float.MaxValue, CharacterFindMode.Closest);
                _targets.Clear();
                break;
            }
            // When nothing was found, no network ID is written.
            if (target == null) {
                return;
            }
            initParam.intParam = target.networkID;
        }
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm) {
        moveAgent.Stop();
        base.StateEnded(fsm);
    }

    /// <summary>
    /// Stops the agent on both exits, the state finishing by itself here and being ended from
    /// outside in StateEnded.
    /// </summary>
    protected override void OnStateFinished(AIBehavior.AIBehaviors fsm) {
        base.OnStateFinished(fsm);
        moveAgent.Stop();
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm) {
        return base.PreAction(fsm) && UtilEx.IsValid(target);
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm) {
        base.DoAction(fsm);
        // Re-issued every frame with the current speed, toward the target's transform.
        moveAgent.MoveTo(target.transform, GetRealTimeSpeed(), rotationSpeed);
    }
}
