/*
 * Keeps a pet near its owner. On the master, Init picks a random offset from followPoint and
 * stores it in initParam.vec3Param, and slaves read it back so both compute the same destination.
 * Each DoAction either teleports the master pet next to a distant owner or moves toward the
 * owner's position plus that offset. Once moveCompleted is set by a successful teleport or by the
 * master's move callback, PreAction stops the state.
 */
using UnityEngine;

public class FollowStatePet : CharacterBaseState
{
  public PetPointProvider followPoint;
  public float maxMoveSpeed = 10F;
  public float teleportDistance = 15F;
  
  private Pet pet;
  private FightableCharacter owner;
  private Vector3 offsetToTarget;
  
  private bool moveCompleted;

  protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
  {
    base.Init(fsm, param);
    
    pet = character as Pet;
    
    if (pet == null)
    {
        DebugEx.LogErrorFormatted("[{0}] is needed for [{1}] of game object [{2}]", typeof(Pet), GetType(), fsm.gameObject.name);
      return;
    }
    
    owner = pet.owner;
    
    moveCompleted = false;
    
    // Must run before CalcPoint, whose direction math reads selfTr and targetTr.
    followPoint.Setup(pet, owner);
    
    if (syncAgent.isSlave)
    {
      offsetToTarget = param.vec3Param;
    }
    else
    {
      offsetToTarget = followPoint.CalcPoint();

      initParam.vec3Param = offsetToTarget;
    }
  }
  
  protected override bool PreAction (AIBehavior.AIBehaviors fsm)
  {
    return base.PreAction (fsm) && pet && owner && !moveCompleted;
  }
  
  protected override void DoAction (AIBehavior.AIBehaviors fsm)
  {
    base.DoAction(fsm);
    
    // 宠物主人之间的距离
    float d = Vector3.Distance(followPoint.selfTr.position, followPoint.targetTr.position);
    
    // Example: with teleportDistance 15 and the pet 20 away, the master jumps to the owner plus a
    // freshly rolled offset; slaves always take the move branch.
    if (!syncAgent.isSlave && d > teleportDistance)  // 如果距离太远，则传送
    {
      Vector3 targetOffsetWorld = followPoint.CalcPoint();
      
      Vector3 destination = followPoint.targetTr.position + targetOffsetWorld;

      moveCompleted = moveAgent.Teleport(destination);
      
      if (moveCompleted)
      {
        this.syncAgent.SyncTransform(fsm.transform);
      }
    }
    else                                              // 否则近距离移动
    {
      Vector3 destination;
      
      if (followPoint.relative) 
      {
        // With relative set, the offset is in the owner's local space, so turning the owner swings
        // the destination around with it.
        destination = followPoint.targetTr.position + followPoint.targetTr.TransformDirection(offsetToTarget);
      }
      else
      {
        destination = followPoint.targetTr.position + offsetToTarget;
      }
      
      // 速度上限默认为玩家移动速度
      float speed = Mathf.Min(this.maxMoveSpeed, Mathf.Max(this.movementSpeed, this.owner.movementSpeed));
      
      moveAgent.MoveTo(destination, speed, rotationSpeed, OnMoveToCompleted);
    }
  }

  protected override void OnStateFinished (AIBehavior.AIBehaviors fsm)
  {
    base.OnStateFinished (fsm);
    
    moveAgent.Stop();
  }
  
  protected override void StateEnded (AIBehavior.AIBehaviors fsm)
  {
    moveAgent.Stop();
    base.StateEnded (fsm);
  }

  void OnMoveToCompleted(bool reached)
  {
    // 如果只是Slave，则不能自行判断是否到达目标点，要等待Master的完成包
    if (!syncAgent.isSlave)
    {
      moveCompleted = true;
    }
  }
}
