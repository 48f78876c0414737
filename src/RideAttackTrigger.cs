/*
 * Switches the local player into the riding skill's state when the attack key is pressed past a
 * given animation frame while a guardian pet is present. The skill picked in Evaluate is rechecked
 * for SP before the state change, and its cost is charged there.
 */
using UnityEngine;
using FSMDefinition;

public class RideAttackTrigger : PlayerBaseTrigger
{
    public int attackFrame = 0;

    private SkillInitiativeData changeToSkill;

    protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
    {
        if (!base.Evaluate(fsm))
            return false;

        if (!player.isSelf || player.locked || player.GetGuardianPet() == null)
            return false;

        // Stored for ChangeToTransitionState, which uses this value rather than looking the skill
        // up again.
        changeToSkill = GetNextChangeToSkill(fsm);

        if (changeToSkill == null) 
            return false;

        return CheckSkillRequirement(changeToSkill);
    }

    protected override void ChangeToTransitionState(AIBehavior.AIBehaviors fsm)
    {
        // SP is checked again here because it may have changed since Evaluate.
        if (!CheckSkillRequirement(changeToSkill))
            return;

        AIBehavior.BaseState state = fsm.GetStateByName(changeToSkill.stateName);

        if (state != null)
        {
            if (!player.ContainsStatus(CharacterStatusMask.IgnoreSPConsumption))
            {
                EncryptedInt spCost = changeToSkill.spRequirement;
                float bonusSpCost = player.maxSP * changeToSkill.spRequirementBonus;
                // Flat cost plus a fraction of max SP, with the fraction truncated to int.
                // Example: a flat 20, max SP 200 and a bonus of 0.1 cost 40.
                spCost = (EncryptedInt)((int) spCost + (int) bonusSpCost);
                player.ChangeSP(-(int) spCost, ChangeStatus.RecSPCommon);
            }

            player.OnCastSkill(changeToSkill, true);

            fsm.ChangeActiveState(state);
        }
        else
        {
            // When the skill's state name has no state, nothing is charged and the error is
            // logged.
            DebugEx.LogErrorFormatted("Cannot find skill state [{0}] for [{1}]", changeToSkill.stateName, fsm.gameObject.name);
        }
    }

    public override bool CanInvertResult()
    {
        return false;
    }

    protected virtual SkillInitiativeData GetNextChangeToSkill(AIBehavior.AIBehaviors fsm)
    {
        int curFrame = GetCurrentAnmFrame(fsm);

        // Frame gate: attackFrame 0 passes on any frame, including when the current state is not
        // animation based.
        if (curFrame >= attackFrame && InputManager.Instance.IsBattleKeyDown(BattleKeyType.Attack))
        {
            return SkillDataManager.GetSkillInitiativeData((int)player.curGPData.local.ridingSkillID, (int)player.curGPData.starLevel);
        }

        return null;
    }

    public bool CheckSkillRequirement(SkillInitiativeData skillData)
    {
        // The check uses the sum of the flat cost and the max-SP fraction, as charged.
        return player.ContainsStatus(CharacterStatusMask.IgnoreSPConsumption) ||
               player.curSP >= (int)(skillData.spRequirement) +
                               (int)(player.maxSP * skillData.spRequirementBonus);
    }
}
