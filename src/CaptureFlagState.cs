/*
 * On entry, faces the player's available flag and starts capturing it; the state keeps running
 * only while the player still has an available flag.
 */
using UnityEngine;

public class CaptureFlagState : InteractionBaseState
{
  protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
  {
    base.Init(fsm, param);

    if (!player || !player.availableFlag)
    {
      return;
    }

    moveAgent.LookAt(player.availableFlag.transform);
    player.availableFlag.StartCaptureFlag(player);
  }
  
  protected override bool PreAction(AIBehavior.AIBehaviors fsm)
  {
    return base.PreAction(fsm) && player.availableFlag;
  }
}
