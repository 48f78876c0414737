/*
 * Turns trigger contacts of a pooled attack volume into queued hits on enemy characters.
 * CharacterAttackController places the box and calls Setup. OnTriggerEnter then filters each
 * contact by owner, angle, earlier hits and faction, and queues an AttackRequest. Update hands at
 * most one queued request per frame to DoAttack, which fills a shared AttackContext and passes it
 * to the defender's Damage component. OnDisable resolves whatever is still queued and resets the
 * per-activation hit list, so a reused box starts empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterAttackBox : MonoBehaviour {

    /// <summary>
    /// Snapshot of one pending hit, taken at contact time and resolved in a later frame.
    /// </summary>
    private struct AttackRequest {
        public FightableCharacter attacker;
        public FightableCharacter defender;
        public CharacterAttackController controller;
        /// <summary>
        /// Fails when any participant is missing or the defender carries IgnoreAttackDetection;
        /// otherwise the faction manager decides whether attacker and defender are hostile.
        /// </summary>
        public bool IsValid() {
            if (attacker == null || defender == null || controller == null ||
                defender.ContainsStatus(CharacterStatusMask.IgnoreAttackDetection)) {
                return false;
            }

            return FactionManager.Instance.IsAgainstFaction(attacker, defender);
        }
    }

    private AttackInfo attackInfo;
    private CharacterAttackController attackController;
    private AttackEffectItem attackEffect;
    private bool shakable = false;
    /// <summary>
    /// Shared fallback used by every box whose Setup received a null effect.
    /// </summary>
    private static AttackEffectItem DEFAULT_EFFECT = new AttackEffectItem();
    /// <summary>
    /// Compared with a dot product in IsInLimitAngle; a value of 1 or more turns the angle check
    /// off.
    /// </summary>
    private float cosLimitAngle = 1f;
    /// <summary>
    /// Instance IDs of characters already queued during this activation, so each character is hit
    /// at most once until OnDisable clears the list.
    /// </summary>
    private List<int> collidedObjectIDs = new List<int>();
    private Queue<AttackRequest> attackRequests = new Queue<AttackRequest>();
    /// <summary>
    /// One instance shared by every attack box; DoAttack rewrites its fields before each OnAttacked
    /// call, so it holds one hit's data at a time.
    /// </summary>
    private static AttackContext context = new AttackContext();

    /// <summary>
    /// Called by CharacterAttackController.BeginAttack each time a pooled box is handed out;
    /// rebinds controller, info and effect and recomputes the angle limit and shake eligibility.
    /// </summary>
    public void Setup(CharacterAttackController controller, AttackInfo info, AttackEffectItem effect) {
        attackController = controller;
        attackInfo = info;
        attackEffect = effect ?? DEFAULT_EFFECT;

        if (info.limitAngle > 0f || info.limitAngle < 180f) {
            // IsInLimitAngle compares this against a dot product of unit vectors, so a stored
            // value of 0.5 accepts directions up to 60 degrees either side of the box's forward.
            cosLimitAngle = MathHelper.CosDegree(info.limitAngle);
        } else {
            cosLimitAngle = 1f;
        }

        // Computed once per Setup; both shake modes consult it, so only a locally driven attacker
        // shakes the camera.
        shakable = CheckShakable();
        if (shakable && attackInfo.cameraShake == AttackInfo.CameraShakeMode.ShakeOnStart) {
            Singleton<GameMainCamera>.Instance.Shake();
        }
    }

    /// <summary>
    /// Decides camera-shake eligibility: false without a controller, for owners whose sync agent is
    /// a slave, and for AI-driven players that are not the local player.
    /// </summary>
    private bool CheckShakable() {
        // Operating on a null attacking requester object is not allowed.
        if (attackController == null) {
            return false;
        }

        FightableCharacter fcParent = attackController.owner; // FightableCharacter controls the attack box.

        // NOTE: Slaves do not control AttackBoxes!
        if (fcParent.syncAgent.isSlave) {
            return false;
        }

        // Check if the owner is an AI-controlled player other than self.
        Player player = fcParent as Player;
        if (player && player.aiEnabled && !player.isSelf) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Requests still queued when the box is deactivated (for example by EndAttack) are resolved
    /// now instead of being lost. The hit list is then reset so the next activation of this pooled
    /// box can hit the same characters again.
    /// </summary>
    private void OnDisable() {
        while (attackRequests.Count > 0) {
            AttackRequest dequeuedRequest = attackRequests.Dequeue();
            DoAttack(dequeuedRequest); // Process remaining requests before deactivating.
        }
        collidedObjectIDs.Clear();
        attackRequests.Clear();
    }

    /// <summary>
    /// Builds the hit description for one request and gives it to the defender; a defender without
    /// a Damage component is skipped.
    /// </summary>
    private void DoAttack(AttackRequest attReq)
    {
        Damage defenderDamage = attReq.defender.damageCom;
        if (defenderDamage == null) {
            return;
        }

        context.attacker = attReq.attacker;
        context.attackStateName = attReq.controller.GetCurrentCharacterStateName();
        context.attackingEnhancement = attReq.controller.GetAttackingEnhancement();
        context.nextSkillEnhancement = attReq.controller.GetNextSkillEnhancement();
        context.attackType = attackInfo.attackType;
        context.attackSkillType = attackInfo.attackSkillType;
        context.attackEffect = attackEffect;
        context.efficiency = attackInfo.attackEfficiency;
        context.hitBlood = attackInfo.hitBlood;
        context.hitBloodHPRatio = attackInfo.hitBloodHPRatio;
        context.critRatio = attackInfo.critRatio;
        context.critDamBonus = attackInfo.critDamBonus;
        context.spRecoveryOnTargetDead = attackInfo.spRecoveryOnTargetDead;
        context.tpDamage = attackInfo.tpDamage;
        context.damBonusByDistance = attackInfo.damBonusByDistance;
        context.damBonusByAttackBox = attackInfo.damBonusByAttackBox;
        context.characterPosOnStart = attackInfo.characterPosOnStart;
        // AttackInfo's own hit effects take priority; otherwise the controller supplies
        // weapon-based or default ones.
        context.hitOnInfo = attackInfo.hitOnInfo ?? attReq.controller.GetHitOnInfo();
        context.hitOnInfoOnParried = attReq.controller.GetHitOnInfoOnParried();
        // Copies into the context's existing list through Refill rather than assigning a new one.
        CommonExtern.Refill(context.buffAgainstBonusEffects, attackInfo.buffAgainstBonusEffects);
        context.weaponSlot = attackInfo.weaponSlot;

        // attackBoxCenterPos is written only when the box has a collider.
        if (this.collider) {
            context.attackBoxCenterPos = this.collider.transform.position;
        }

        // Chooses the point and horizontal direction the defender flinches from: away from the
        // box, along the box's facing, or by default away from the attacker.
        switch (attackInfo.flinchDirMode) {
        case AttackInfo.FlinchDirMode.AttackBoxAsCenter:
            context.flinchCenter = this.transform.position;
            context.flinchDirection = (attReq.defender.transform.position - context.flinchCenter).ClearYAndNormalize();
            break;
        case AttackInfo.FlinchDirMode.SameDirAsAttackBox:
            context.flinchCenter = attReq.attacker.transform.position;
            context.flinchDirection = this.transform.forward.ClearYAndNormalize();
            break;
        default:
            context.flinchCenter = attReq.attacker.transform.position;
            context.flinchDirection = (attReq.defender.transform.position - context.flinchCenter).ClearYAndNormalize();
            break;
        }

        // The success-mode shake happens only when OnAttacked reports that the attack landed.
        if (defenderDamage.OnAttacked(context) && shakable && attackInfo.cameraShake == AttackInfo.CameraShakeMode.ShakeOnSuccess) {
            Singleton<GameMainCamera>.Instance.Shake();
        }
    }

    /// <summary>
    /// At most one request is resolved per frame, so several characters entering in the same frame
    /// are damaged over successive frames.
    /// </summary>
    private void Update() {
        if (attackRequests.Count > 0) {
            AttackRequest dequeuedRequest = attackRequests.Dequeue();
            DoAttack(dequeuedRequest);
        }
    }

    /// <summary>
    /// Reduces a contact to at most one queued hit per enemy character per activation.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if (attackController == null)
            return;

        FightableCharacter fcTarget = other.GetComponentInParent<FightableCharacter>();
        FightableCharacter fcParent = attackController.owner; // FightableCharacter controls the attack box.

        // Contacts with the owner's own colliders are dropped before anything else.
        if (fcTarget && fcParent.gameObject == fcTarget.gameObject) {
            return;
        }

        // The controller hook runs for every other collider, including ones with no character and
        // boxes marked as pure triggers.
        attackController.OnAttackBoxTriggered(this, other);

        // A box whose AttackInfo is marked isTrigger only notifies the controller and never deals
        // damage.
        if (!fcTarget || attackInfo.isTrigger) {
            return;
        }

        if (!IsInLimitAngle(fcParent.transform, other.transform)) {
            return;
        }

        int colliderID = fcTarget.GetInstanceID();
        // The ID is recorded only for valid requests, so a character rejected by IsValid can still
        // be hit if it enters again later in the same activation.
        if (!collidedObjectIDs.Contains(colliderID))
        {
            AttackRequest ar;
            ar.attacker           = fcParent;
            ar.defender           = fcTarget;
            ar.controller         = attackController;
            if (ar.IsValid())
            {
                collidedObjectIDs.Add(colliderID);
                attackRequests.Enqueue(ar);
            }
        }
    }

    /// <summary>
    /// Measures the angle between the box's forward (not the attacker's) and the flattened
    /// direction from an offset point on the attacker to the defender.
    /// </summary>
    private bool IsInLimitAngle(Transform attackerTr, Transform defenderTr) {
        if (cosLimitAngle >= 1f) {
            return true;
        }

        // limitAngleOffset is in the attacker's local space, so it turns with the attacker.
        Vector3 attackerPositionWithOffset = attackerTr.TransformPoint(attackInfo.limitAngleOffset);
        Vector3 attackerToDefender = defenderTr.position - attackerPositionWithOffset;
        attackerToDefender = attackerToDefender.ClearY();

        // A defender directly above or below the offset point has no horizontal direction and is
        // accepted.
        if (attackerToDefender == Vector3.zero) {
            return true;
        }

        float dot = Vector3.Dot(this.transform.forward, attackerToDefender.normalized);
        return dot >= cosLimitAngle;
    }

    /// <summary>
    /// Editor visualization of the live box in yellow and, when an angle limit is set, a red fan of
    /// rays showing that limit.
    /// </summary>
    private void OnDrawGizmos() {
        // Draw Gizmos for debugging.
        if (attackInfo == null) {
            return;
        }

        if (this.collider == null || !this.collider.enabled) {
            return;
        }

        Gizmos.color = Color.yellow;
        Gizmos.matrix = this.transform.localToWorldMatrix;
        float limitAngleDistance = 0f;

        switch (attackInfo.attackBoxType) {
        case AttackBoxType.Box:
            BoxCollider bc = this.collider as BoxCollider;
            if (bc) {
                Gizmos.DrawWireCube(bc.center, bc.size);
                // The fan length starts from the horizontal diagonal; a size of (2, 1, 3) gives
                // about 3.61.
                limitAngleDistance = bc.size.ClearY().magnitude;
            }
            break;
        case AttackBoxType.Sphere:
            SphereCollider sc = this.collider as SphereCollider;
            if (sc) {
                Gizmos.DrawWireSphere(sc.center, sc.radius);
                limitAngleDistance = sc.radius * 2;
            }
            break;
        default:break;
        }

        if (attackController) {
            float angle = attackInfo.limitAngle;
            if (angle > 0f && angle < 180f && limitAngleDistance > 0) {
                Gizmos.color = Color.red;
                Gizmos.matrix = attackController.transform.localToWorldMatrix;
                // Adds how far the box reaches past the angle origin along z, and keeps the length
                // at least 1 unit.
                limitAngleDistance = Mathf.Max(1f, limitAngleDistance + attackInfo.boxOffset.z - attackInfo.limitAngleOffset.z);

                // One ray every 3 degrees from -angle to +angle; an angle of 30 draws 21 rays.
                for (float a = -angle; a <= angle; a += 3) {
                    Gizmos.DrawRay(attackInfo.limitAngleOffset, Vector3.forward.RotateByUp(a) * limitAngleDistance);
                }
            }
        }
    }
}
