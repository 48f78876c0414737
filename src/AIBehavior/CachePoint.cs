/*
 * Selects when caching happens: once at Awake, whenever the state changes, or every frame.
 */
namespace AIBehavior{
	public enum CachePoint {
		Awake,
		StateChanged,
		EveryFrame
	}
}
