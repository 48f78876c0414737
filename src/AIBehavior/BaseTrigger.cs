// The game's own FSM trigger base of namespace AIBehavior: a condition that moves an AIBehaviors machine to another state.
using UnityEngine;

namespace AIBehavior
{
	/// <summary>
	/// A trigger is a component on the machine's statesGameObject, listed in a state's triggers or in a
	/// global TransitionRule. It is inited when it starts to apply (state entry) and uninited when it stops.
	/// </summary>
	public abstract class BaseTrigger : MonoBehaviour
	{
		public BaseState transitionState;

		/// <summary>
		/// Fires when Evaluate returns false instead, for triggers whose CanInvertResult allows it.
		/// </summary>
		public bool invertResult;

		protected virtual void Awake()
		{
		}

		protected virtual void Init(AIBehaviors fsm)
		{
		}

		protected virtual void Uninit(AIBehaviors fsm)
		{
		}

		protected abstract bool Evaluate(AIBehaviors fsm);

		protected virtual void ChangeToTransitionState(AIBehaviors fsm)
		{
			fsm.ChangeActiveState(transitionState);
		}

		public virtual bool CanInvertResult()
		{
			return true;
		}

		internal void HandleInit(AIBehaviors fsm)
		{
			Init(fsm);
		}

		internal void HandleUninit(AIBehaviors fsm)
		{
			Uninit(fsm);
		}

		internal bool HandleEvaluate(AIBehaviors fsm)
		{
			bool result = Evaluate(fsm);
			if (invertResult && CanInvertResult())
			{
				result = !result;
			}
			// A target state that is not available now (e.g. cooling down) keeps the trigger from firing.
			return result && (transitionState == null || transitionState.Available());
		}

		internal void HandleChangeToTransitionState(AIBehaviors fsm)
		{
			ChangeToTransitionState(fsm);
		}
	}
}
