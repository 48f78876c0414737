/*
 * On the animation frame given by actionFrame, plays ownerFXs on the owner and applies ownerAction
 * to it; the only action strips all debuffs. PreAction keeps the state running only while the
 * owner exists and its game object is active.
 */
using UnityEngine;

/// <summary>
/// 宠物动作作用到角色
/// </summary>
public class OwnerActionStatePet : CharacterBaseState
{
  public enum OwnerAction
  {
    /// <summary>
    /// 移除同步角色所有debuff
    /// </summary>
    RemoveAllDebuff = 0, 
  }

  public OwnerAction ownerAction;
  public int actionFrame;
  
  public BaseFX[] ownerFXs;

  private Pet pet;
  
  protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
  {
    base.Init(fsm, param);
    
    pet = character as Pet;
    if (pet == null)
    {
      DebugEx.LogErrorFormatted("[{0}] is needed for [{1}] of game object [{2}]", typeof(Pet), GetType(), fsm.gameObject.name);
      return;
    }
  }

  protected override bool PreAction(AIBehavior.AIBehaviors fsm)
  {
    return base.PreAction(fsm) && pet != null && pet.owner != null && pet.owner.gameObject.activeSelf;
  }
  
  protected override void DoAction(AIBehavior.AIBehaviors fsm)
  {
    base.DoAction(fsm);
    
    // The effects and action are gated on actionFrame, so they are not applied on every update.
    if (IsFrameJustMatched(actionFrame))
    {
      StateComponent.PlayFX(pet.owner.gameObject, ownerFXs);
      
      switch (ownerAction)
      {
      case OwnerAction.RemoveAllDebuff:
        pet.owner.RemoveAllDebuffs(false);
        break;
      }
    }
  }
}
