/*
 * Moves a projectile along a named animation curve from AnimCurveManager, optionally aimed at its
 * attack target. Init picks the target, falling back to None when the target or its initial
 * position is invalid. It then derives an offset and a curve scale, and may derive the duration
 * from speed. Each Move converts the previous and current state time to normalized time. It adds
 * that span's share of the offset, then the curve's delta over the span, scaled and turned into
 * the projectile's local frame.
 */
using UnityEngine;

using System;

using AIBehavior;
using UnityEngine.UI;

public class ProjectileCurveState : ProjectileState
{
	public enum CurveTarget
	{
		None,
		AttackTarget,
		AttackTargetInitPos,
	}

	public string curveID;
	public CurveTarget curveTarget;

	public float lengthScale = 1f;
	public float heightScale = 1f;
	public bool autoHeightScale;
	public bool autoOffset = true;
	public bool calculateDurationBySpeed;

	public Vector3 offset;

	public float offsetRadiusMin;
	public float offsetRadiusMax;

	private AnimCurveManager curveMgr;
	private Vector3 curveScale = Vector3.one;
	private Vector3 offsetToTarget;
	private CurveTarget actualTarget;

	protected override void Init (AIBehaviors fsm, BaseState.InitParam param)
	{
		base.Init (fsm, param);
		// 获取动画曲线
		if (!UtilEx.GetComponentAndAssignOnce<AnimCurveManager>(fsm.gameObject, ref this.curveMgr))
		{
			DebugEx.LogErrorFormatted("{0} is needed for {1}", typeof(AnimCurveManager), this.GetType());
			return;
		}

		this.actualTarget = this.curveTarget;
		// && binds tighter than ||, so each target kind is checked against its own validity.
		if (actualTarget == CurveTarget.AttackTarget && !UtilEx.IsValid(this.projController.target) ||
			actualTarget == CurveTarget.AttackTargetInitPos && this.projController.targetInitPos == UtilEx.INVALID_POS)
		{
			actualTarget = CurveTarget.None;
		}

		// With no target the owner's position is used; it then only feeds the height offset under
		// autoOffset.
		Vector3 targetPos = actualTarget == CurveTarget.None ? this.projController.owner.transform.position :
			actualTarget == CurveTarget.AttackTarget ? this.projController.target.transform.position : this.projController.targetInitPos;
		Vector3 offsetToTarget = targetPos - fsm.transform.position;
		if (this.autoOffset)
		{
			// Only the height difference is kept; horizontal travel comes from the scaled curve.
			this.offsetToTarget = new Vector3(0, offsetToTarget.y, 0);
		}
		else
		{
			this.offsetToTarget = this.offset;
		}

		// With min and max both 0 the radius is 0 and no scatter is added.
		float randomOffsetRadius = UnityEngine.Random.Range(this.offsetRadiusMin, this.offsetRadiusMax);
		if (randomOffsetRadius != 0)
		{
			this.offsetToTarget += MathHelper.RandomForward() * randomOffsetRadius;
		}

		if (actualTarget == CurveTarget.None)
		{
			curveScale.x = this.lengthScale;
			curveScale.z = this.lengthScale;
			curveScale.y = this.heightScale;
		}
		else
		{
			// 拍正
			Vector3 flatOffsetToTarget = offsetToTarget.ClearY();
			// 获取移动距离
			float distance = flatOffsetToTarget.magnitude;

			if (flatOffsetToTarget != Vector3.zero)
				fsm.transform.forward = flatOffsetToTarget.normalized;

			// E.g. a flat distance of 6 gives scale (6, autoHeightScale ? 6 : heightScale, 6).
			this.curveScale.x = distance;
			this.curveScale.z = distance;
			this.curveScale.y = this.autoHeightScale ? distance : this.heightScale;
		}

		if (this.calculateDurationBySpeed && this.speed > 0)
			this.duration = this.curveScale.z / this.speed;
	}

	protected override bool PreAction (AIBehaviors fsm)
	{
		if (!base.PreAction(fsm))
			return false;

		// Stops acting once a projectile aimed at its attack target loses that target.
		return this.actualTarget != CurveTarget.AttackTarget || UtilEx.IsValid(this.projController.target);
	}

	protected override void Move(AIBehaviors fsm)
	{
		// 动作归一化后的位置
		float relativeTime = this.stateTime / this.duration;
		// Negative on the first tick, since prevStateTime starts at -1, so the offset step below
		// is skipped then.
		float lastRelativeTime = this.prevStateTime / this.duration;

		if (lastRelativeTime >= 0.0f)
		{
			var addTargetPosition = (relativeTime - lastRelativeTime) * this.offsetToTarget;
			fsm.transform.position += addTargetPosition;
		}

		Vector3 deltaMove;
		if (this.curveMgr.GetDeltaMoveByNormalizedTime(this.curveID, lastRelativeTime, relativeTime, out deltaMove))
		{
			deltaMove.Scale(this.curveScale);
			// Scaling before TransformDirection makes the curve's x, y and z follow the
			// projectile's right, up and forward.
			fsm.transform.position += fsm.transform.TransformDirection(deltaMove);
		}
	}
}
