/*
 * Lets an AI-controlled player trigger the riding skill when an opponent is within the riding
 * attack radius, instead of reading the attack key.
 */
using UnityEngine;

public class RideAttackTriggerAI : RideAttackTrigger
{
    protected override SkillInitiativeData GetNextChangeToSkill(AIBehavior.AIBehaviors fsm)
    {
        // With AI disabled this never returns a skill, so the trigger stays idle.
        if (player.aiEnabled)
        {
            // find opponent
            FightableCharacter opponent = FactionManager.Instance.FindOpponent(player, player.curGPData.local.ridingAttRadius, CharacterFindMode.Closest);

            if (opponent)
            {
                return SkillDataManager.GetSkillInitiativeData((int)player.curGPData.local.ridingSkillID, (int)player.curGPData.starLevel);
            }
        }

        return null;
    }
}
