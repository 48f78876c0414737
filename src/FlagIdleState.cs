using UnityEngine;
using AIBehavior;

/// <summary>
/// 据点通用模式
/// </summary>
public class FlagIdleState : AnimationBasedState 
{
}
