/*
 * Serializable pair of far and near lightmap textures, holding data only.
 */
using UnityEngine;
[System.Serializable]
public class LightmapDataHolder {
	public Texture2D lightmapFar;
	public Texture2D lightmapNear;
}
