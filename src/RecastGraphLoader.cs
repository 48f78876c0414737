/*
 * Loads serialized pathfinding graphs from a text asset at startup.
 */
using UnityEngine;

public class RecastGraphLoader : MonoBehaviour {
	public TextAsset recastNavMesh;
	
	void Start () {
		AstarPath.active.astarData.DeserializeGraphs (recastNavMesh.bytes);
	}
}
