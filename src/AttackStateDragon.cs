/*
 * Attack state for a Player. At dragonBaseAttack's start frame it triggers the player's attack,
 * fills damage and efficiency from GetDragonAttackInfo and starts the attack. It stops the attack
 * at the end frame when that frame is later than the start.
 */
using UnityEngine;
using AIBehavior;

public class AttackStateDragon : AttackStateEx
{
    public AttackInfo dragonBaseAttack;

    private Player player;

    protected override void Init(AIBehaviors fsm, BaseState.InitParam param)
    {
        base.Init(fsm, param);

        player = this.character as Player;
    }

    /// <summary>
    /// Does nothing while the character is not a Player.
    /// </summary>
    protected override bool PreAction(AIBehaviors fsm)
    {
        return base.PreAction(fsm) && player;
    }

    protected override void DoAction(AIBehaviors fsm)
    {
        base.DoAction(fsm);

        DoDragonAttack();
    }

    private void DoDragonAttack()
    {
        var attackInfo = dragonBaseAttack;

        if (IsFrameJustMatched(attackInfo.startFrame))
        {
            player.OnAttack();

            // calc dragon damage
            player.GetDragonAttackInfo(out attackInfo.tpDamage, out attackInfo.attackEfficiency);
            attackInfo.Start(this.attackController);
        }

        if (attackInfo.endFrame > attackInfo.startFrame && IsFrameJustMatched(attackInfo.endFrame))
        {
            attackInfo.Stop(this.attackController);
        }
    }
}
