/*
 * Returns true when a skill entry exists for this pet and skillID and the pet's level reaches its
 * requiredLevel; for example, requiredLevel 5 at level 5 passes. A missing pet, data or entry
 * gives false.
 */
using UnityEngine;

/// <summary>
/// 宠物是否已经获得某个技能
/// </summary>
public class PetSkillTrigger : AIBehavior.BaseTrigger
{
  public int skillID;
  
  private Pet pet;
  
  protected override void Init (AIBehavior.AIBehaviors fsm)
  {
    base.Init (fsm);
    
    fsm.gameObject.GetComponentAndAssignOnce<Pet>(ref pet);
  }
  
  protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
  {
    if (pet != null && pet.petData != null)
    {
      PetSkillData psd = PetDataManager.GetPetSkillData(pet.petData.petID, skillID);
      
      if (psd != null)
      {
        return psd.requiredLevel <= pet.petData.level;
      }
    }
    
    return false;
  }
}
