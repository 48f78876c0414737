/*
 * Asset whose serialized fields hold baked lightmaps, their mode, color space and light probes.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LightmapSettingsHolder : ScriptableObject
{
    public ColorSpace bakedColorSpace;
    public LightmapDataHolder[] lightmaps;
    public LightmapsMode lightmapsMode;
    public LightProbes lightProbes;

}
