/*
 * Fires when the GameplayObject has any or all of the listed state global marks in the chosen
 * scope.
 */
using UnityEngine;

public class GlobalMarkTrigger : AIBehavior.BaseTrigger
{
	public enum CheckType
	{
		ContainsAny,
		ContainsAll,
	}
	public CheckType checkType;
	
	public GameplayObject.MarkScope markScope;
	public string[] marks = new string[1];

	GameplayObject go;

	protected override void Init(AIBehavior.AIBehaviors fsm)
	{
		base.Init(fsm);
		
		if(!fsm.gameObject.GetComponentAndAssignOnce(ref go))
		{
			DebugEx.LogErrorFormatted("{0} is needed for {1} of game object [{2}]",
			                          typeof(GameplayObject), GetType(), fsm.gameObject.name);
		}
	}
	
	protected override bool Evaluate(AIBehavior.AIBehaviors fsm)
	{
		// A missing GameplayObject or an empty mark list makes it fire unconditionally.
		if (!go || marks.Length == 0)
		{
			return true;
		}

		for (int i = 0; i < marks.Length; ++i)
		{
			var contains = go.ContainsStateGlobalMark(marks[i], markScope);
			if (checkType == CheckType.ContainsAny)
			{
				if (contains)
				{
					return true;
				}
			}
			else {
				if (!contains)
				{
					return false;
				}
			}
		}

		// Reached only when no early exit happened: every mark was present for ContainsAll, or
		// none was for ContainsAny.
		return (checkType == CheckType.ContainsAll);
	}
}
