/*
 * Accumulates time each update and, on the update where it first reaches delay, moves the pet once
 * to the owner's position plus offsetToOwner in the owner's local space, then faces the owner's
 * forward.
 */
using UnityEngine;

/// <summary>
/// 宠物瞬移状态
/// </summary>
public class TeleportStatePet : CharacterBaseState
{
  public float delay;
  public Vector3 offsetToOwner;
  
  private Pet pet;
  private Transform target;
  
  private float curTime;
  private float prevTime;

  protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
  {
    base.Init(fsm, param);
    
    this.pet = this.character as Pet;

    if (this.pet == null)
    {
      DebugEx.LogErrorFormatted("[{0}] is needed for [{1}] of game object [{2}]", typeof(Pet), GetType(), fsm.gameObject.name);
      return;
    }
    
    this.target = this.pet.owner.transform;
    
    this.curTime = 0F;
    // Starting below zero lets a delay of 0 fire on the first update. With delay 0.5 and times of
    // 0.3 then 0.6, it fires only on the second update.
    this.prevTime = -1F; // 避免被触发
  }
  
  protected override bool PreAction(AIBehavior.AIBehaviors fsm)
  {
    return base.PreAction(fsm) && pet != null && UtilEx.IsValid(target);
  }

  protected override void DoAction(AIBehavior.AIBehaviors fsm)
  {
    base.DoAction(fsm);
    
    curTime += Time.deltaTime;
    
    if (curTime >= delay && prevTime < delay)  // 只有第一次夸一次延迟的时候触发
    {
      Vector3 destination = target.position + target.TransformDirection(offsetToOwner);
      
      moveAgent.Move(destination - fsm.transform.position);
      moveAgent.LookTo(target.forward);
    }
    
    prevTime = curTime;
  }
}
