/*
 * Breaks a pot once, on its first trigger contact: if the pot has a positive ID it requests a
 * reward, then it switches its AIBehaviors state machine to a randomly chosen break state. In the
 * editor, gizmos outline its box or sphere collider and turn red when no ground lies within 0.2
 * units below it.
 */
using UnityEngine;

using AIBehavior;

public class Pot : MonoBehaviour
{
	public int potID;
	public string[] breakStateNames;

	private AIBehaviors fsm;
	private bool isBroken;

	void Awake()
	{
		fsm = this.GetComponent<AIBehaviors>();
		isBroken = false;
	}

	void OnTriggerEnter(Collider other)
	{
		if (!isBroken)
		{
			if (potID > 0)
				RewardManager.RequestPotReward(this);

			if (fsm != null && breakStateNames.Length > 0)
			{
				// Random.Range with ints excludes the upper bound, so with three names the index
				// is 0, 1 or 2.
				string breakStateName = breakStateNames[Random.Range(0, breakStateNames.Length)];
				fsm.ChangeActiveStateByName(breakStateName, null);
			}

			// Set even without a state machine, so later trigger contacts give no second reward.
			isBroken = true;
		}
	}

	void OnDrawGizmos()
	{
		DrawGizmos(Color.yellow);
	}

	void OnDrawGizmosSelected()
	{
		DrawGizmos(Color.white);
	}

	void DrawGizmos(Color color)
	{
		if (collider == null)
			return;

		Gizmos.color = color;
		Gizmos.matrix = transform.localToWorldMatrix;

		// 检测是否碰底
		if (!Physics.Raycast(transform.position, Vector3.down, 0.2f))
			Gizmos.color = Color.red;

		if (collider is BoxCollider)
		{
			var c = (BoxCollider)collider;
			Gizmos.DrawWireCube(c.center, c.size);
			Gizmos.DrawRay(c.center, Vector3.forward);
		}
		else if (collider is SphereCollider)
		{
			var c = (SphereCollider)collider;
			Gizmos.DrawWireSphere(c.center, c.radius);
			Gizmos.DrawRay(c.center, Vector3.forward);
		}
	}
}
