/*
 * Digs at an ore point. On the master, entry faces the player's available ore point and starts
 * digging with OnDigCompleted as the callback. The state runs until that callback sets
 * isCompleted. Ending the state before completion cancels the dig, and slaves only play the state.
 */
using UnityEngine;

public class DigOrePointState : InteractionBaseState
{
  private bool isCompleted;
  private OrePoint orePoint;

  protected override void Init(AIBehavior.AIBehaviors fsm, AIBehavior.BaseState.InitParam param)
  {
    base.Init(fsm, param);

    orePoint = null;
    isCompleted = false;
    
    if (!syncAgent.isSlave)
    {
      if (player)
      {
        orePoint = player.availableOrePoint;
      }
      
      if (orePoint)
      {
        moveAgent.LookAt(orePoint.transform);
        orePoint.Dig(player, OnDigCompleted);
      }
    }
  }

  protected override bool PreAction(AIBehavior.AIBehaviors fsm)
  {
    if (!base.PreAction(fsm))
    {
      return false;
    }
    
    if (syncAgent.isSlave)
    {
      return true;
    }
    
    return (orePoint && !isCompleted);
  }

  protected override void StateEnded(AIBehavior.AIBehaviors fsm)
  {
    // Cancelling only when not completed avoids cancelling a dig that has already finished.
    if (!syncAgent.isSlave && !isCompleted && orePoint)
    {
      orePoint.Cancel();
    }

    base.StateEnded(fsm);
  }
  
  void OnDigCompleted()
  {
    isCompleted = true;
  }
}
