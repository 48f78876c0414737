/*
 * Holds game-wide tuning values set in the Unity inspector and exposes them through a static
 * Instance assigned in Awake. Nested serializable classes group options for weapon AI, weapon hit
 * reactions, animation, battle formulas, characters, resource caching, player AI dodging,
 * equipment flow lighting and the minimap. Awake prepares each weapon's hit infos from their
 * effect provider objects, and PreloadHitFXs preloads those effects when called. The lookup
 * methods scan arrays in order and return the first match or null.
 */
using System;
using UnityEngine;

public class GameGlobalSettings : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake; null until a GameGlobalSettings has woken, so it must not be
    /// read earlier.
    /// </summary>
    public static GameGlobalSettings Instance { get; private set; }

    [Serializable]
    public class WeaponAIOptions
    {
        [Serializable]
        public class AIInfo
        {
            public WeaponType weaponType;
            public string aiName;
            public int priority;
        }

        [Serializable]
        public class AISet
        {
            public AIInfo[] mainAIs;
            public AIInfo[] commonAIs;
        }

        public AISet lobbyAI;
        public AISet battleAI;
    }

    [Serializable]
    public class WeaponHitOptions
    {
        /// <summary>
        /// Each weapon has a normal hit reaction and a separate one for parried hits, each with its
        /// own effect provider object.
        /// </summary>
        [Serializable]
        public class HitOption
        {
            public HitOnInfo hitOnInfo = new HitOnInfo();
            public HitOnInfo hitOnInfoOnParried = new HitOnInfo();
            public GameObject hitOnEffectProvider;
            public GameObject hitOnEffectOnParriedProvider;
        }

        [Serializable]
        public class WeaponOption
        {
            public WeaponType weaponType;
            public HitOption option;
        }

        public WeaponOption[] hitOptions;
    }

    [Serializable]
    public class AnimationOptions
    {
        public float animationSpeed = 1f;
    }

    [Serializable]
    public class BattleFormulaOptions
    {
        public float defenceFactor = 2215f;
		// 随机浮动伤害区间
		public float damageFloatingMin = 1f;
		/// <summary>
		/// Both bounds default to 1, so the range starts with zero width.
		/// </summary>
		public float damageFloatingMax = 1f;
    }

    [Serializable]
    public class InteractionStateNames
    {
        public string openTreasureBox = "OpenTreasureBox";
        public string digOrePoint = "DigOrePoint";
        public string captureFlag = "CaptureFlag";
    }

    [Serializable]
    public class CharacterOptions
    {
        public Material monsterFuryMaterial;
        public float charcterSafePosY = -10f;
        public float floatingPivotOffset = 0.1f;
        public InteractionStateNames interactionStateNames;
        public string[] allowedStatesOnLock;

        /// <summary>
        /// Flags mask defaulting to InjureImmune.
        /// </summary>
        [EnumFlag]
        public InvincibleStatusMask monsterPlayerGlobalStatus = InvincibleStatusMask.InjureImmune;

        public string[] accumulatedTagFXNames;
        /// <summary>
        /// Passed to MathHelper.TestRatio by CanTriggerStateTextDialogue.
        /// </summary>
        public float stateDialogueTextTriggerProbability = 1f;
    }

    [Serializable]
    public class ResourceOptions
    {
        /// <summary>
        /// Default is 300 seconds, i.e. five minutes.
        /// </summary>
        public float resourceCacheLifetimeInSec = 300f;
    }

    [Serializable]
    public class PlayerAIOptions
    {
        public int dodgeTargetAvailableFrame = 10;
        public int dodgeResponseFrameMin = 2;
        public int dodgeResponseFrameMax = 10;
        public float dodgeAngleRange = 90f;
    }

    [Serializable]
    public class FlowLightingArgs
    {
        public float alpha;
        public float power;
        public float speed;
        public Color color;
        public Color color3;
        public Color color4;
    }    

    [Serializable]
    public class EquipFlowLighting
    {
        public int starLevel;
        public FlowLightingArgs flowLightingArgs;
    }

    [Serializable]
    public class MiniMapOptions
    {
        public Color selfColor = Color.white;
        public Color friendColor = Color.green;
        public Color opponentColor = Color.red;
        public GameObject camera;
        public GameObject characterMark;
    }

    public WeaponAIOptions weaponAIOptions;
    public WeaponHitOptions weaponHitOptions;
    public AnimationOptions animationOptions;
    public BattleFormulaOptions battleFormulaOptions;
    public CharacterOptions characterOptions;
    public ResourceOptions resourceOptions;
    public PlayerAIOptions playerAIOptions;
    public EquipFlowLighting[] equipFlowLightings;
  	public MiniMapOptions miniMapOptions;

    void Awake() {
        Instance = this;

        // Runs before any lookup can see the hit infos; it reads weaponHitOptions.hitOptions,
        // which must be assigned in the inspector.
        SetupHitOptions();
    }

    private void SetupHitOptions() {
        foreach(WeaponHitOptions.WeaponOption option in weaponHitOptions.hitOptions) {
            SetupHitOption(option.option);
        }
    }

    private void SetupHitOption(WeaponHitOptions.HitOption option) {
        CharacterUtils.SetupHitOnInfo(option.hitOnInfo, option.hitOnEffectProvider);
        CharacterUtils.SetupHitOnInfo(option.hitOnInfoOnParried, option.hitOnEffectOnParriedProvider);
    }

    public void PreloadHitFXs() {
        foreach(WeaponHitOptions.WeaponOption option in weaponHitOptions.hitOptions) {
            PreloadHitOption(option.option);
        }        
    }

    private void PreloadHitOption(WeaponHitOptions.HitOption option) {
        CharacterUtils.PreloadHitOnFXs(option.hitOnEffectProvider);
        CharacterUtils.PreloadHitOnFXs(option.hitOnEffectOnParriedProvider);
    }

    /// <summary>
    /// Returns the first entry whose weapon type matches, or null if none does; later duplicates
    /// are ignored.
    /// </summary>
    public HitOnInfo GetHitOnInfo(WeaponType weaponType) {
        foreach(WeaponHitOptions.WeaponOption option in weaponHitOptions.hitOptions) {
            if(option.weaponType == weaponType) {
                return option.option.hitOnInfo;
            }
        }

        return null;
    }

    /// <summary>
    /// Same first-match search as GetHitOnInfo, returning the parried variant.
    /// </summary>
    public HitOnInfo GetHitOnInfoOnParried(WeaponType weaponType) {
        foreach(WeaponHitOptions.WeaponOption option in weaponHitOptions.hitOptions) {
            if(option.weaponType == weaponType) {
                return option.option.hitOnInfoOnParried;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Matches starLevel exactly: with entries for 3 and 5 stars, a 4-star item gets null, not the
    /// nearest entry.
    /// </summary>
    public FlowLightingArgs GetEquipFlowLighting(int starLevel) {
        foreach(EquipFlowLighting equipFlowLighting in equipFlowLightings) {
            if(equipFlowLighting.starLevel == starLevel) {
                return equipFlowLighting.flowLightingArgs;
            }
        }

        return null;
    }

    public bool CanTriggerStateTextDialogue(string stateName) {
        // The result depends only on the configured probability.
        return MathHelper.TestRatio(characterOptions.stateDialogueTextTriggerProbability);
    }
}
