/*
 * Produces a random offset around a target. The distance is drawn from the range distanceMin to
 * distanceMax. The direction is forward rotated about the up axis by a random angle between
 * angleMin and angleMax, optionally mirrored to one side. Setup must supply both transforms first.
 */
using System;
using UnityEngine;

[Serializable]
public class PetPointProvider
{
  public float angleMin;
  public float distanceMin = 1f;
  public float distanceMax = 2f;
  
  public float angleMax = 180f;
  public bool symmetricAngle = true;  // 对称范围,也就是最小角度有正负角之分
  public bool symmetrizeBySide = true;  // 对称时的对称模式,false为随机选一侧,true为根据目标位置和朝向动态确定范围
  
  public bool relative = true;

  public Transform selfTr { get; private set; }
  public Transform targetTr { get; private set; }

  public void Setup(Pet pet, FightableCharacter target)
  {
    this.selfTr = pet.transform;
    this.targetTr = target.transform;
  }
  
  public Vector3 CalcPoint()
  {
    // 随机算出一个距离
    float distance = UnityEngine.Random.Range(distanceMin, distanceMax);
    
    // 计算出一个无向方向向量
    Vector3 direction = CalcDirection();
    
    // 和无向方向向量
    Vector3 pos = direction * distance;
    
    return pos; 
  }
  
  private Vector3 CalcDirection()
  {  
    // 随机算出一个角度
    float angle = UnityEngine.Random.Range(angleMin, angleMax);

    if (symmetricAngle)
    {
      if (symmetrizeBySide)
      {
        // 目标位置到自己的方向
        Vector3 targetToSelf = CommonExtern.ClearYAndNormalize(selfTr.position - targetTr.position);
        
        // 宠物位置是否在目标左侧
        bool toRight = (Vector3.Dot(targetTr.right, targetToSelf) < 0);
        
        // 如果宠物位于目标左侧，则反向
        if (toRight)
        {
          angle = -angle;
        }
      }
      else
      {
        // 返回 0 或 1
        int r = UnityEngine.Random.Range(0, 2);
        if (r == 0)
        {
          angle = -angle;
        }
      }
    }
    
    // With relative set, the result is in local space for callers to transform, as FollowStatePet
    // does; otherwise it is based on the target's current world forward.
    Vector3 forward = relative ? Vector3.forward : targetTr.forward;
    
    return forward.RotateByUp(angle);
  }
}
