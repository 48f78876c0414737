/*
 * Returns true when the pet's owner matches ownerStatus; the only status is ContainsDebuff, which
 * asks the owner directly. It returns false without a pet or owner, or for any unhandled status.
 */
using UnityEngine;

/// <summary>
/// 宠物的主人状态条件触发
/// </summary>
public class PetOwnerStatusTrigger : AIBehavior.BaseTrigger
{
  public enum OwnerStatus
  {
    /// <summary>
    /// 存在debuff
    /// </summary>
    ContainsDebuff = 0,
  }
  
  public OwnerStatus ownerStatus;

  private Pet pet;

  protected override void Init (AIBehavior.AIBehaviors fsm)
  {
    base.Init (fsm);
    
    fsm.gameObject.GetComponentAndAssignOnce<Pet>(ref pet);
  }
  
  protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
  {
    if (pet == null || pet.owner == null)
    {
      return false;
    }
    
    switch (ownerStatus)
    {
    case OwnerStatus.ContainsDebuff:
      return pet.owner.ContainsDebuff();
    }
    
    return false;
  }
}
