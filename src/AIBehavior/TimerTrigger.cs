// The game's own timer trigger of namespace AIBehavior: fires once a (possibly random) duration has passed since state entry.
using UnityEngine;

namespace AIBehavior
{
	public class TimerTrigger : BaseTrigger
	{
		public float duration = 1.0f;
		/// <summary>
		/// Each run waits duration plus a random amount in [-plusOrMinusDuration, plusOrMinusDuration].
		/// </summary>
		public float plusOrMinusDuration;

		private float startTime;
		private float curDuration;

		protected override void Init(AIBehaviors fsm)
		{
			base.Init(fsm);
			ResetTimer(Time.time, GetDuration());
		}

		protected override bool Evaluate(AIBehaviors fsm)
		{
			return Time.time - startTime >= curDuration;
		}

		protected float GetDuration()
		{
			if (plusOrMinusDuration > 0f)
			{
				return duration + Random.Range(-plusOrMinusDuration, plusOrMinusDuration);
			}
			return duration;
		}

		protected void ResetTimer(float startTime, float duration)
		{
			this.startTime = startTime;
			curDuration = duration;
		}
	}
}
