/*
 * A placeholder condition whose Evaluate always fails, so HandleEvaluate returns false.
 */
using UnityEngine;

namespace EventHandler
{
	public class TestCondition : BaseCondition
	{
		public int xx = 0;

		protected override void Init()
		{
		
		}
		protected override bool Evaluate()
		{
			return false;
		}
	}
}
