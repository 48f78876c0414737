/*
 * Hands out pooled attack volumes to a fighting character and supplies the data those volumes need
 * when they hit. BeginAttack takes a free box of the requested shape or instantiates one,
 * positions and sizes it from the AttackInfo, and calls its Setup. EndAttack finds the box bound
 * to that same AttackInfo, frees it and deactivates it. While active, a box calls back into the
 * virtual getters here for state name, enhancements and hit effects, and into
 * OnAttackBoxTriggered, so subclasses can change them. Attack effects parsed from JSON are cached
 * per GameObject name and shared by controllers with that name.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Audio and effects played for one kind of hit outcome.
/// </summary>
public class HitOnData {
    public BaseAudioInfo audio = null;
    public BaseFX[] FXs = new BaseFX[0];
}

public class HitOnInfo {
    public HitOnData normal = new HitOnData();
    public HitOnData crit = new HitOnData();
    public HitOnData block = new HitOnData();
    public HitOnData breakAttack = new HitOnData();
    public HitOnData backAttack = new HitOnData();

    /// <summary>
    /// Counts as set up when the normal outcome has any effect or audio; the other outcomes are not
    /// checked.
    /// </summary>
    public bool isValid {
        get {
            return normal.FXs.Length > 0 || normal.audio != null;
        }
    }
}

public class CharacterAttackController : MonoBehaviour {

    /// <summary>
    /// Pool entry; a null requester marks the box as free for reuse by GetAttackBox.
    /// </summary>
    private class AttackBoxContext {
        public AttackInfo requester;
        public GameObject attackBox;
    }

    public GameObject hitOnEffectProvider;
    public GameObject hitOnEffectOnParriedProvider;
    public GameObject attackBoxPrefab;
    public GameObject attackBoxSpherePrefab;
    public TextAsset attackEffectsJsonData;
    public FightableCharacter owner { get; protected set; }
    /// <summary>
    /// Effects by id; for a GameObject name already cached, this becomes the dictionary shared with
    /// other controllers.
    /// </summary>
    public Dictionary<int, AttackEffectItem> attackEffects = new Dictionary<int, AttackEffectItem>();

    protected HitOnInfo hitOnInfo;
    protected HitOnInfo hitOnInfoOnParried;
    protected AIBehavior.AIBehaviors fsm;

    /// <summary>
    /// Pools of boxes keyed by shape.
    /// </summary>
    private Dictionary<AttackBoxType, List<AttackBoxContext>> attackBoxMap = new Dictionary<AttackBoxType, List<AttackBoxContext>>();
    /// <summary>
    /// Local point at half the CharacterController height; every box is placed relative to it.
    /// </summary>
    private Vector3 characterHeightCenter = Vector3.zero;
    private static Dictionary<string, Dictionary<int, AttackEffectItem>> characterAttackEffects = new Dictionary<string, Dictionary<int, AttackEffectItem>>();

    public CharacterAttackController() {
        hitOnInfo = new HitOnInfo();
        hitOnInfoOnParried = new HitOnInfo();
    }

    /// <summary>
    /// The first controller with a given GameObject name and a JSON asset parses it and caches the
    /// result under that name. Later ones with the same name reuse that dictionary, so changing it
    /// affects all of them.
    /// </summary>
    void Awake() {
        owner = this.gameObject.GetComponent<FightableCharacter>();

        if (!characterAttackEffects.ContainsKey(this.gameObject.name)) {
            if (attackEffectsJsonData != null) {
                AttackEffectGroup attackEffectGroup = JsonMapper.ToObject<AttackEffectGroup>(attackEffectsJsonData.text);

                foreach (AttackEffectItem attackEffect in attackEffectGroup.attackEffectItems) {
                    attackEffects[attackEffect.id] = attackEffect;
                }
                characterAttackEffects[this.gameObject.name] = attackEffects;
            }
        } else {
            attackEffects = characterAttackEffects[this.gameObject.name];
        }

        CharacterUtils.SetupHitOnInfo(hitOnInfo, hitOnEffectProvider);
        // Parried hits fall back to the normal provider when no separate one is assigned.
        CharacterUtils.SetupHitOnInfo(hitOnInfoOnParried, hitOnEffectOnParriedProvider ?? hitOnEffectProvider);

        CharacterController controller = this.GetComponent<CharacterController>();
        if (controller != null)
        {
            characterHeightCenter.y = controller.height * 0.5f;
        }

        fsm = this.GetComponent<AIBehavior.AIBehaviors>();
    }
    /// <summary>
    /// Destroys every pooled box, including boxes parented elsewhere through targetToAttach.
    /// </summary>
    protected virtual void OnDestroy()
    {
        foreach (var list in attackBoxMap.Values)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                GameObject.Destroy(list[i].attackBox);
            }
        }
        attackBoxMap.Clear();
    }
    public virtual void Reset()
    {
    }

    /// <summary>
    /// A global per-weapon-type setting takes precedence over this character's own hit effects.
    /// </summary>
    public virtual HitOnInfo GetHitOnInfo() {
        return GameGlobalSettings.Instance.GetHitOnInfo(owner.weaponType) ?? hitOnInfo;
    }

    public virtual HitOnInfo GetHitOnInfoOnParried() {
        return GameGlobalSettings.Instance.GetHitOnInfoOnParried(owner.weaponType) ?? hitOnInfoOnParried;
    }

    public virtual string GetCurrentCharacterStateName() {
        return owner.GetCurrentStateName();
    }

    public virtual CharacterEnhancement GetAttackingEnhancement() {
        return owner.attackingEnhancement;
    }

    public virtual NextSkillEnhancement GetNextSkillEnhancement() {
        return owner.nextSkillEnhancement;
    }

    /// <summary>
    /// Called by an attack box for every contact that does not belong to the owner; empty here so
    /// subclasses can react.
    /// </summary>
    public virtual void OnAttackBoxTriggered(CharacterAttackBox attackBox, Collider other) { }

    /// <summary>
    /// Setup runs after SetupAttackBox has activated and placed the box.
    /// </summary>
    public void BeginAttack(AttackInfo info) {
        GameObject go;
        if (SetupAttackBox(info, out go)) {
            CharacterAttackBox attackBox = go.GetComponent<CharacterAttackBox>();
            attackBox.Setup(this, info, GetAttackEffect(info.effectID));
        }
    }

    /// <summary>
    /// Matches by reference to the same AttackInfo passed to BeginAttack and frees only the first
    /// such box. Deactivating it triggers the box's OnDisable, which resolves its queued hits.
    /// </summary>
    public void EndAttack(AttackInfo info)
    {
        if (attackBoxMap.ContainsKey(info.attackBoxType))
        {
            var list = attackBoxMap[info.attackBoxType];
            foreach (AttackBoxContext context in list)
            {
                if (context.requester == info)
                {
                    context.requester = null;
                    context.attackBox.SetActive(false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns null for unknown ids, which makes the box use its default effect.
    /// </summary>
    public AttackEffectItem GetAttackEffect(int effectID) {
        if (attackEffects.ContainsKey(effectID)) {
            return attackEffects[effectID];
        }
        return null;
    }

    /// <summary>
    /// Returns false only when no box could be obtained for this shape.
    /// </summary>
    bool SetupAttackBox(AttackInfo info, out GameObject attackBox)
    {
        attackBox = GetAttackBox(info);
        if (attackBox == null) {
            return false;
        }

        // The layer is looked up by the enum value's name, so each attackBoxLayer value needs a
        // layer of the same name.
        attackBox.layer = LayerMask.NameToLayer(info.attackBoxLayer.ToString());
        attackBox.SetActive(true);

        if (info.targetToAttach) {
            attackBox.transform.AttachToParent(info.targetToAttach, true);
        } else {
            attackBox.transform.AttachToParent(this.transform, true);
        }

        // Offsets are measured from the character's half-height point.
        Vector3 boxPos = characterHeightCenter + info.boxOffset;
        switch (info.attackBoxType)
        {
            case AttackBoxType.Box:
                // Shifting by half the depth puts the box's near face at the offset point; a
                // boxSize.z of 4 moves the center 2 units forward.
                boxPos += Vector3.forward * info.boxSize.z * 0.5f;
                BoxCollider bc = attackBox.collider as BoxCollider;
                if (bc != null)
                {
                    bc.size = info.boxSize;
                }
                else
                {
                    DebugEx.LogErrorFormatted("Cannot find box collider in [{0}]", attackBox.name);
                }
                break;
            case AttackBoxType.Sphere:
                // Shifting by one radius puts the sphere's near edge at the offset point.
                boxPos += Vector3.forward * info.sphereRadius;
                SphereCollider sc = attackBox.collider as SphereCollider;
                if (sc != null)
                {
                    sc.radius = info.sphereRadius;
                }
                else
                {
                    DebugEx.LogErrorFormatted("Cannot find sphere collider in [{0}]", attackBox.name);
                }
                break;
        }

        // AttachToParent has just zeroed the local pose, so Translate moves the box from the
        // parent's origin along the parent's axes, unscaled by the parent.
        attackBox.transform.Translate(boxPos);
        // Rotation is applied after the translation, so it does not turn the offset.
        attackBox.transform.localEulerAngles = info.boxRotation;

        return true;
    }

    /// <summary>
    /// Reuses the first free box of the requested shape, or else instantiates that shape's prefab
    /// and adds it to the pool. Returns null when the prefab is unassigned or the shape has no case
    /// here.
    /// </summary>
    GameObject GetAttackBox(AttackInfo info)
    {
        if (!attackBoxMap.ContainsKey(info.attackBoxType))
        {
            attackBoxMap[info.attackBoxType] = new List<AttackBoxContext>();
        }
        else
        {
            List<AttackBoxContext> list = attackBoxMap[info.attackBoxType];
            foreach (AttackBoxContext context in list)
            {
                if (context.requester == null)
                {
                    if (context.attackBox != null)
                    {
                        context.requester = info;
                        return context.attackBox;
                    }
                    else
                    {
                        // An entry whose box is gone stays in the list and is skipped.
                        DebugEx.LogError("Invalid attack box context.");
                    }
                }
            }
        }

        AttackBoxContext newContext = new AttackBoxContext();
        newContext.requester = info;
        newContext.attackBox = null;

        switch (info.attackBoxType)
        {
            case AttackBoxType.Box:
                if (attackBoxPrefab != null)
                {
                    newContext.attackBox = (GameObject)GameObject.Instantiate(attackBoxPrefab);
                }
                break;
            case AttackBoxType.Sphere:
                if (attackBoxSpherePrefab != null)
                {
                    newContext.attackBox = (GameObject)GameObject.Instantiate(attackBoxSpherePrefab);
                }
                break;
        }

        if (newContext.attackBox != null)
        {
            attackBoxMap[info.attackBoxType].Add(newContext);
            return newContext.attackBox;
        }
        return null;
    }
}
