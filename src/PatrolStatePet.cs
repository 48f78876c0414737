/*
 * Centres the pet's patrol on its owner's current position, and falls back to the base setup when
 * there is no owner.
 */
using UnityEngine;

/// <summary>
/// 宠物的巡逻状态
/// </summary>
public class PatrolStatePet : PatrolStateEx
{
  protected override void SetupPatrolInfo(Character owner)
  {
    Pet pet = owner as Pet;
    if (pet != null && pet.owner != null)
    {
      patrolCenter = pet.owner.transform.position;
      return;
    }
    
    // 巡逻中心是角色自己
    base.SetupPatrolInfo(owner);
  }
}
