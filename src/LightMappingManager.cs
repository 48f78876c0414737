using UnityEngine;

/// <summary>
/// Sits on a map and holds its baked lightmap settings; a transfer to the map makes them the
/// scene's current ones.
/// </summary>
public class LightMappingManager : MonoBehaviour
{
    public LightmapSettingsHolder lightmapSettings;

    /// <summary>
    /// The settings the last ChangeLightmapSetting applied; nothing is drawn, so this is where
    /// they take effect.
    /// </summary>
    public static LightmapSettingsHolder currentSettings { get; private set; }

    public void ChangeLightmapSetting()
    {
        if (lightmapSettings == null)
        {
            DebugEx.LogWarningFormatted("No lightmap settings on map [{0}]", gameObject.name);
            return;
        }

        currentSettings = lightmapSettings;
    }
}
