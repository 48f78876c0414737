/*
 * Clears the object's global state action both when it is destroyed and when it is despawned back
 * into a pool.
 */
using PathologicalGames;
using Debuger = DebugEx;

public class Projectile : GameplayObject
{
	protected override void OnDestroy()
	{
		ClearStateGlobalAction();

		base.OnDestroy();
	}

	private void OnDespawned( SpawnPool pool )
	{
		ClearStateGlobalAction();
	}
}
