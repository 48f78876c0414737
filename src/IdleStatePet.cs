/*
 * Pet idle state that only differs from the base state by allowing mandatory sync.
 */
using UnityEngine;

/// <summary>
/// 宠物的Idle状态
/// </summary>
public class IdleStatePet : CharacterBaseState
{
  public override bool allowMandatorySync
  {
    get
    {
      return true;
    }
  }
  
  protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
  {
    base.Init(fsm, param);
  }
}
