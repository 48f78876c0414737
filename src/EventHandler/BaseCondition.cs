using UnityEngine;

namespace EventHandler
{
	/// <summary>
	/// Base class for Event Handler Condition
	/// </summary>
	public abstract class BaseCondition : MonoBehaviour
	{

		public int group = 0;

		/// <summary>
		/// Initialize this condition.
		/// </summary>
		protected abstract void Init();

		/// <summary>
		/// Checks condition.
		/// </summary>
		/// <returns><c>true</c> if is condition passed, otherwise return <c>false</c></returns>
		protected abstract bool Evaluate();

		/// <summary>
		/// The sub conditions
		/// Passed as long as one sub condition is ok, judge not empty only.
		/// </summary>
		public BaseCondition[] subConditions = new BaseCondition[0];

		protected virtual void Awake()
		{

		}

		/// <summary>
		/// Initializes this condition.
		/// Include condition and all sub conditions
		/// </summary>
		public void HandleInit()
		{
			// This condition's Init runs before its sub conditions, and this repeats down the
			// whole tree.
			Init();
			foreach (var subCondition in subConditions)
			{
				subCondition.HandleInit();
			}
		}

		/// <summary>
		/// Evaluates this condition and its sub conditions.
		/// Returns true if the condition is enabled and passed.
		/// </summary>
		public bool HandleEvaluate()
		{
			// Short-circuits: a disabled component skips Evaluate, and sub conditions are checked
			// only after this one passes.
			bool isOk = enabled && Evaluate() && CheckSubConditions();
			return isOk;
        }

		protected virtual void ChangeToTransitionState()
		{
		}

		private bool CheckSubConditions()
		{
			// No sub conditions counts as passed; otherwise the first passing one is enough and
			// the rest are skipped.
			if (subConditions.Length == 0) return true;
			foreach (var subCondition in subConditions)
			{
				if (subCondition.HandleEvaluate())
				{
					return true;
				}
			}
			return false;
		}
			
		public virtual void BeforeActionExcute()
		{

		}

		/// <summary>
		/// Befores the excute action.
		/// </summary>
		public void BeforeExcuteAction()
		{
			// Hooks run on this condition first, then on each sub condition in array order,
			// whether or not it passed.
			BeforeActionExcute();
			for (int i = 0; i < subConditions.Length; i++)
			{
				subConditions[i].BeforeExcuteAction();
			}
		}

		public virtual void AfterActionExcuted()
		{

		}
		public void AfterExcuteAction()
		{
			AfterActionExcuted();
			for (int i = 0; i < subConditions.Length; i++)
			{
				subConditions[i].AfterExcuteAction();
			}
		}
	}
}
