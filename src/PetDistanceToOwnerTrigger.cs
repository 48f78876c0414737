/*
 * Compares the squared distance between the pet's owner and the FSM's object against the squared
 * threshold, using compareMode. It returns false when there is no pet or no owner.
 */
using UnityEngine;

/// <summary>
/// 宠物当前位置和主人的距离检测条件，目前实现上没有做区分XZ或XYZ
/// </summary>
public class PetDistanceToOwnerTrigger : AIBehavior.BaseTrigger
{  
  /// <summary>
  /// 比较模式
  /// </summary>
  public enum CompareMode
  {
    /// <summary>
    /// 等于
    /// </summary>
    Equal,
    /// <summary>
    /// 小于
    /// </summary>
    LessThan,
    /// <summary>
    /// 大于
    /// </summary>
    GreaterThan,
    /// <summary>
    /// 小于等于
    /// </summary>
    LessThanOrEqual,
    /// <summary>
    /// 大于等于
    /// </summary>
    GreaterThanOrEqual,
  }
  
  public CompareMode compareMode;
  public float distance;

  // 宠物引用
  private Pet pet;
  
  // 检测距离的平方值(避免对距离进行开方运算)
  private float sqrDistance;
  
  protected override void Awake()
  {
    base.Awake();
    
    // Computed once in Awake, so later changes to distance have no effect. Example: distance 3
    // gives 9, and an owner 2.5 away (6.25) passes LessThan.
    sqrDistance = distance * distance;
  }

  protected override void Init(AIBehavior.AIBehaviors fsm)
  {
    base.Init(fsm);
    
    fsm.gameObject.GetComponentAndAssignOnce<Pet>(ref pet);
  }

  protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
  {
    if (pet == null || pet.owner == null)
    {
      return false;
    }
    
    // 当前宠物和主人间的距离的平方值
    float sqrMag = (pet.owner.transform.position - fsm.transform.position).sqrMagnitude;

    switch (compareMode)
    {
    case CompareMode.Equal:
      // This is an exact float comparison, so Equal is rarely true for moving characters.
      return sqrMag == sqrDistance;

    case CompareMode.LessThan:
      return sqrMag < sqrDistance;

    case CompareMode.GreaterThan:
      return sqrMag > sqrDistance;

    case CompareMode.LessThanOrEqual:
      return sqrMag <= sqrDistance;
      
    case CompareMode.GreaterThanOrEqual:
      return sqrMag >= sqrDistance;
    }
    
    return false;
  }
}
