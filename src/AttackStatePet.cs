/*
 * Runs a pet's attack. On the master side, Init locks onto the closest opponent, with no range
 * limit. If that opponent is farther than attackPoint.distanceMax, Init hands control to
 * moveToState. Otherwise it records the target's network ID so slave copies resolve the same
 * target from the init parameter. isMovingTo survives between Init calls: the Init that starts the
 * move sets it, and the next Init skips the distance check and clears it. While isMovingTo is set,
 * animation and action are held back. DoAction then turns the pet according to facingMode.
 */
using System;
using UnityEngine;

/// <summary>
/// 宠物攻击状态
/// </summary>
public class AttackStatePet : AttackStateEx
{
  public enum FacingMode
  {
    /// <summary>
    /// 不转向目标
    /// </summary>
    None,
    /// <summary>
    /// 攻击出手时马上转向目标一次
    /// </summary>
    LookAtTargetOnceImmediately,
    /// <summary>
    /// 攻击过程总是转向目标
    /// </summary>
    LookAtTargetAlwaysImmediately,
    /// <summary>
    /// 攻击出手时转向目标一次
    /// </summary>
    LookAtTargetOnce,
    /// <summary>
    /// 攻击过程总是转向目标
    /// </summary>
    LookAtTargetAlways,
    /// <summary>
    /// 攻击过程的前一阶段转向目标，后一阶段保持指向
    /// </summary>
    LookAtTargetByFrame,
  }
  
  [Serializable]
  public class AttackPoint
  {
    public float distanceMax = 2F;
  }
  
  /// <summary>
  /// Used only when it is a MoveToState; any other state here means the pet attacks from wherever
  /// it stands.
  /// </summary>
  public AIBehavior.BaseState moveToState;
  public FacingMode facingMode = FacingMode.LookAtTargetOnce;
  public AttackPoint attackPoint;
  /// <summary>
  /// Only read by LookAtTargetByFrame; for example, 10 means the pet turns during animation frames
  /// 0 to 9 and then keeps that heading.
  /// </summary>
  public int lookingFrame;
  
  private Pet pet;
  private bool isMovingTo;  /// 是否正在移动到指定位置
  
  public FightableCharacter target;
  /// <summary>
  /// Captured in Init for every mode except LookAtTargetOnceImmediately; LookAtTargetOnce turns
  /// toward this fixed point even if the target walks away.
  /// </summary>
  public Vector3 targetInitialPos;

  protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
  {
    base.Init(fsm, param);

    // Slaves never assign pet, which is fine because DoAction returns before any code that reads
    // it.
    if (syncAgent.isSlave)
    {
      if (param != null)
      {
        target = CharacterManager.GetCharacterByNetworkID(param.intParam);          
      }
      else
      {
        target = null;        
      }
      
      return;
    }
    
    pet = character as Pet;
    if (pet == null)
    {
      DebugEx.LogErrorFormatted("[{0}] is needed for [{1}] of game object [{2}]", typeof(Pet), GetType(), fsm.gameObject.name);
      return;
    }

    target = FactionManager.Instance.FindOpponent(pet, float.MaxValue, CharacterFindMode.Closest);
    
    // 没有目标则停止当前行为
    if (!target)
    {
      return;
    }
    
    // 判断是否需要先移动到指定位置
    if (!isMovingTo && TryMoveTo(fsm))
    {
      isMovingTo = true;
      
      return;
    }
    
    isMovingTo = false;

    if (facingMode == FacingMode.LookAtTargetOnceImmediately)
    {
      moveAgent.LookAt(target.transform);
    }
    else
    {
      targetInitialPos = target.transform.position;
    }
    
    // Slaves read this ID back through param.intParam in their own Init.
    initParam.intParam = target.networkID;
  }

  public override void PlayRandomAnimation (AIBehavior.AIBehaviors fsm)
  {
    if (isMovingTo == false)
    {
      base.PlayRandomAnimation(fsm);
    }
  }

  protected override bool PreAction(AIBehavior.AIBehaviors fsm)
  {
    if (!base.PreAction(fsm))
    {
      return false;
    }
    
    if (target == null)
    {
      return false;
    }

    if (syncAgent.isSlave)
    {
      return true;
    }

    // On the master, the attack only proceeds once a Pet was found and no move is pending.
    return (pet != null && !isMovingTo);
  }
  
  protected override void DoAction(AIBehavior.AIBehaviors fsm)
  {
    base.DoAction(fsm);
    
    if (syncAgent.isSlave)
    {
      return;
    }
    
    // LookAtTargetOnceImmediately has no case here because Init already turned the pet once; None
    // never rotates.
    switch (facingMode)
    {
      case FacingMode.LookAtTargetAlwaysImmediately:
        moveAgent.LookAt(target.transform);
        break;
        
      case FacingMode.LookAtTargetOnce:
        // 宠物的面向（目标的朝向）
        Vector3 direction = (targetInitialPos - pet.transform.position);
        moveAgent.RotateTowards(direction, rotationSpeed);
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
    }
  }
  
  private bool TryMoveTo(AIBehavior.AIBehaviors fsm)
  {
    float distance = Vector3.Distance(pet.transform.position, target.transform.position);
    
    // The comparison is strict, so a target at exactly distanceMax is attacked without moving.
    if (distance > attackPoint.distanceMax)
    {
      MoveToState state = (moveToState as MoveToState);
      
      if (state != null)
      {
        state.Setup(target.transform, Vector3.zero, false, attackPoint.distanceMax, this);
        
        fsm.ChangeActiveState(moveToState, null);
        
        return true;
      }
    }
    
    return false;
  }

  /// <summary>
  /// Returns the target locked in Init rather than searching again, so master and slaves hit the
  /// same character.
  /// </summary>
  protected override FightableCharacter GetAttackTarget()
  {
    return target;
  }
}
