/*
 * Action that overwrites Unity's global RenderSettings with its stored fog, ambient light and
 * skybox values in one step.
 */
namespace EventHandler
{
    using System;
    using UnityEngine;

    public class RenderSettingsAction : BaseAction
    {
        public bool fog;
        public Color fogColor;
        public FogMode fogMode;
        public float fogDensity;
        public float fogEndDistance;
        public float fogStartDistance;
        public Color ambientLight;
        public Material skybox;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            // Every field is applied even when fog is off, so the fog parameters and skybox here
            // replace whatever the scene had. An unassigned skybox sets the skybox to null.
            RenderSettings.fog = this.fog;
            RenderSettings.fogColor = this.fogColor;
            RenderSettings.fogMode = this.fogMode;
            RenderSettings.fogDensity = this.fogDensity;
            RenderSettings.fogStartDistance = this.fogStartDistance;
            RenderSettings.fogEndDistance = this.fogEndDistance;
            RenderSettings.ambientLight = this.ambientLight;
            RenderSettings.skybox = this.skybox;
        }
    }
}
