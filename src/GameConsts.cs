/*
 * Central game constants: response codes, UI object names, battle results, state, buff and network
 * message names, HUD text keys and attack state identifiers. Only AttackStates has logic. It maps
 * between AttackStateID values and their names by scanning two arrays read once from the enum.
 */
using System;

public class GameConsts
{
    public class Code
    {
        public const int OK = 200;
    }

    public class UI
    {
        public const string GUI = "GUI";
        public const string ReleaseMask = "ReleaseMask";
        public const string JoystickArea = "JoystickArea";
        public const string RotationArea = "RotationArea";
        public const string FirstMoveArea = "FirstMoveArea";
    }

    /// <summary>
    /// Values are explicit and skip 4 and 5, so casting either of those numbers gives a result with
    /// no named member.
    /// </summary>
    public enum BattleResult
    {
        None = 0,
        Timeout = 1,
        Win = 2,
        Lose = 3,
        DrawGame = 6,
        StageComplete = 7,
        Invalid = 8,
        WinnerRewarded = 9,
        LoserRewarded = 10,
    }

    /// <summary>
    /// Only the first member is set and the rest follow in order, so Attack01 to Attack06 are 1 to
    /// 6.
    /// </summary>
    public enum AttackStateID
    {
        Attack01 = 1,
        Attack02,
        Attack03,
        Attack04,
        Attack05,
        Attack06
    }

    public class StateNames
    {
        public const string Intro = "Intro";
        public const string Idle = "Idle";
        public const string Born = "Born";
        public const string BornIdle = "BornIdle";
        public const string Attack = "Attack";
        public const string AttackIdle = "AttackIdle";
        public const string Relive = "Relive";
        public const string Injury = "Injury";
        public const string ArmorBroken = "ArmorBroken";
        public const string Win = "Win";
        public const string Dodge = "Dodge";
        public const string MoveTo = "MoveTo";
        public const string RideIdle = "RideIdle";
        public const string RideMoveTo = "RideMoveTo";
    }

    public class BuffNames
    {
        public const string Stun = "Stun";
        public const string Frozen = "Frozen";
        public const string Paraly = "Paraly";
    }

    public class AttackStates
    {
        /// <summary>
        /// GetValues and GetNames list the members in the same order, so index i in both arrays
        /// refers to one member.
        /// </summary>
        static Array attStateIDs = Enum.GetValues(typeof(GameConsts.AttackStateID));
        static String[] attStateNames = Enum.GetNames(typeof(GameConsts.AttackStateID));

        /// <summary>
        /// Compares exactly and case-sensitively: Attack03 gives 3, while an unknown name gives 0,
        /// which no AttackStateID uses.
        /// </summary>
        public static int GetID(string stateName)
        {
            for (int i = 0; i < attStateNames.Length; i++)
            {
                if (attStateNames[i] == stateName)
                {
                    return (int)attStateIDs.GetValue(i);
                }
            }
            return 0;
        }

        /// <summary>
        /// Reverse lookup by integer value: AttackStateID.Attack02 gives Attack02, and an undefined
        /// value cast to the enum gives an empty string.
        /// </summary>
        public static string GetName(GameConsts.AttackStateID stateID)
        {
            for (int i = 0; i < attStateIDs.Length; i++)
            {
                if ((int)attStateIDs.GetValue(i) == (int)stateID)
                {
                    return attStateNames[i];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// True only for the exact name of an AttackStateID member, so the general Attack state
        /// name in StateNames returns false here.
        /// </summary>
        public static bool IsAttackState(string name)
        {
            for (int i = 0; i < attStateNames.Length; i++)
            {
                if (attStateNames[i] == name)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public const string HUD_TEXT_PIVOT = "HudTextPivot";
    public const string FLOATING_TEXT_PIVOT = "FloatingTextPivot";
    public const string FLOATING_CHAR_INFO_PIVOT = "FloatingCharInfoPivot";
    public const string FLOATING_DIALOGUE3D = "FloatingDialogue3D";
    public const float MAXBUFFDAMREDUCE = 0.8f;
    public class HUDText
    {
        public const string ABSORB = "pro";
        public const string CRIT = "cri";
        public const string BLOCK = "blo";
        public const string IMMUNE = "imm";
        public const string BREAK_ATK = "wea";
        public const string BACK_ATK = "bac";
        public const string BREAK_TP = "btp";
        public const string HIT_BLOOD = "hitBlood";
        public const string REC_SP_ON_KILL = "recSPOnKill";
        public const string REC_HP_ON_DAM = "recHPOnDam";
        public const string REC_HP_ON_BLO = "recHPOnBlo";
        public const string REC_SP_ON_DAM = "recSPOnDam";
        public const string REC_SP_ON_BLO = "recSPOnBlo";
        public const string REC_SP_COMMON = "recSPCommon";
        public const string REC_TP_COMMON = "recTPCommon";
        public const string DAM_SP_COMMON = "damSPCommon";
        public const string RESTRAIN = "restrain";
    }

    public class Network
    {
        public const string RELIVE = "Relive";
        public const string CHANGE_HP = "ChangeHP";
        public const string ADD_STATUS_EFFECT = "AddStatusEffect";
        public const string REMOVE_STATUS_EFFECT = "RemoveStatusEffect";
        public const string REMOTE_RELIVE = "OnRemotePlayerRelive";
        public const string CHANGE_APPERANCE = "ChangeApperance";
        public const string CHANGE_GUARDIAN_PET = "ChangeGuardianPet";
        public const string CHANGE_RIDING_STATUS = "ChangerRidingStatus";
        public const string DEAD = "Dead";
        public const string HP_FLOATING_TEXT = "HPFloatingText";
        public const string FLINCH_ON_HIT = "FlinchOnHit";
        public const string CHARACTER_ENHANCEMENT = "CharacterEnhancement";
    }

}
