/*
 * Static-batches a GameObject's direct children and can tear the batch down again. Combine
 * remembers each child's mesh the first time it is seen and puts that mesh back on later calls, so
 * a batch can be rebuilt after UnCombine has cleared the child meshes.
 */
using UnityEngine;
using System.Collections.Generic;

using Pathfinding;

public class StaticBatching : MonoBehaviour {

	private Dictionary<GameObject, Mesh> meshes = new Dictionary<GameObject, Mesh>();
	void Start () {
	
	}
	
	public void Combine(){
		List<GameObject> tmpList = new List<GameObject>();
		for(int idx = 0; idx < gameObject.transform.childCount; idx++){	
			GameObject obj = gameObject.transform.GetChild(idx).gameObject;
			tmpList.Add(gameObject.transform.GetChild(idx).gameObject);
			// The first sighting stores the current mesh; later calls restore it in place of
			// whatever UnCombine left.
			if(!meshes.ContainsKey(obj)){
				if(obj.GetComponent<MeshFilter>() != null){
					Mesh combinedMesh = obj.GetComponent<MeshFilter>().sharedMesh;
					meshes[obj] = combinedMesh;
				}
			}else{
				obj.GetComponent<MeshFilter>().sharedMesh = meshes[obj];
			}
		}
		StaticBatchingUtility.Combine(tmpList.ToArray(), gameObject);
	}

	/// <summary>
	/// Destroys whatever mesh each child now holds and clears the reference, so only a following
	/// Combine can restore the stored meshes.
	/// </summary>
	public void UnCombine(){
		for(int idx = 0 ; idx < gameObject.transform.childCount; idx++){
			GameObject obj = gameObject.transform.GetChild(idx).gameObject;
			MeshFilter meshFilter = obj.GetComponent<MeshFilter>();

			if(meshFilter != null){
				Mesh mesh = obj.GetComponent<MeshFilter>().sharedMesh;
				Destroy(mesh);
				obj.GetComponent<MeshFilter>().sharedMesh = null;
			}
		}
	}
}
