// The game's own global transition rule of namespace AIBehavior: triggers that apply in every state.
using System;

namespace AIBehavior
{
	/// <summary>
	/// Added to AIBehaviors.transitionRules (e.g. while stunned or frozen), its triggers are evaluated in
	/// every state after the state's own triggers, until the rule is removed.
	/// </summary>
	[Serializable]
	public class TransitionRule
	{
		public BaseTrigger[] triggers = new BaseTrigger[0];
	}
}
