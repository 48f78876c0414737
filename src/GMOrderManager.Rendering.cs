using UnityEngine;

/// <summary>
/// The rendering half of the GM commands: turns every renderer of one kind on or off.
/// </summary>
public partial class GMOrderManager {
    static void EnableRenderer<T>(bool enabled) where T : Renderer {
        foreach (T renderer in Object.FindObjectsOfType<T>()) {
            renderer.enabled = enabled;
        }
    }
}
