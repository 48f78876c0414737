/*
 * Filters a player's FSM transitions by a combination of status flags. Each flag that is set must
 * hold; with no flags set, only the base active-player check applies.
 */
using UnityEngine;
using FSMDefinition;

public class PlayerStatusTrigger : PlayerBaseTrigger
{
    [System.Flags]
    public enum Status
    {
        IsLocal  = 0x0001,
        IsSlave  = 0x0002,
        AIEnabled = 0x0004,
    }

    [EnumFlag]
    public Status status = 0x00;

    protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
    {
        if (!base.Evaluate(fsm))
            return false;

        // Setting both IsLocal and IsSlave can never pass, because one requires a non-slave role
        // and the other the slave role.
        if (HasStatus(Status.IsLocal) && player.syncAgent.role == CharacterSyncAgent.Role.Slave)
            return false;

        if (HasStatus(Status.IsSlave) && player.syncAgent.role != CharacterSyncAgent.Role.Slave)
            return false;

        // AIEnabled also fails once the battle has ended.
        if (HasStatus(Status.AIEnabled) && (!player.aiEnabled || Singleton<BattleManager>.Instance.isBattleEnded))
            return false;

        return true;
    }

    private bool HasStatus(Status s)
    {
        return (status & s) != 0;
    }
}
