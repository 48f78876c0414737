/*
 * Action that moves the player behind a brightness fade. The camera dims over ten steps, then the
 * player is moved and the target map's lightmaps and current map are switched. It then brightens
 * back over ten steps, and the filter is turned off.
 */
namespace EventHandler
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class TransferAction : BaseAction
    {
        public Transform transferMap;
        public Transform transferPosition;
        /// <summary>
        /// Number of 0.05-second steps in each half of the fade.
        /// </summary>
        private const int maxCount = 10;

        private bool transferOver;
        private CameraFilterPack_Colors_Brightness cameraFilterPack;
        /// <summary>
        /// Step counter shared with the coroutine. Brightness is count divided by maxCount, so 10
        /// gives 1 and 0 gives 0.
        /// </summary>
        private int count = maxCount;
        private WaitForSeconds brightnessWaitSec = new WaitForSeconds(0.05f);

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            this.count = maxCount;
            this.transferOver = false;
            // The coroutine runs only to its first yield here, so cameraFilterPack is assigned
            // below before the coroutine first uses it.
            base.StartCoroutine(CameraBrightness());
            this.cameraFilterPack = Singleton<GameMainCamera>.Instance.camera.GetComponent<CameraFilterPack_Colors_Brightness>();
            this.cameraFilterPack.enabled = true;
            this.cameraFilterPack._Brightness = 1f;
            CameraFilterPack_Colors_Brightness.ChangeBrightness = 1f;
        }

        private IEnumerator CameraBrightness()
        {
            bool oldSmoothSetting = Singleton<GameMainCamera>.Instance.enableSmoothing;
            int i = 0;
            // Twenty steps cover both halves: ten dimming steps (brightness 0.9 down to 0, about
            // 0.5 seconds) and ten brightening steps (0.1 back up to 1).
            while (i < 20)
            {
                yield return brightnessWaitSec;
                if (!transferOver)
                {
                    this.count--;
                    CameraFilterPack_Colors_Brightness.ChangeBrightness = ((float)this.count) / maxCount;
                    if (this.count == 0)
                    {
                        if (CharacterManager.selfPlayer != null)
                        {
                            // Camera smoothing is switched off while the player is moved. It is
                            // restored to its saved value only after all twenty steps end.
                            Singleton<GameMainCamera>.Instance.enableSmoothing = false;
                            CharacterManager.selfPlayer.transform.position = this.transferPosition.position;
                        }
                        if (this.transferMap != null)
                        {
                            LightMappingManager lightMapping = this.transferMap.GetComponent<LightMappingManager>();
                            if (lightMapping != null)
                            {
                                lightMapping.ChangeLightmapSetting();
                            }
                            else
                            {
                                // Falls back to a LightMappingManager on a child when the map root
                                // has none.
                                lightMapping = this.transferMap.GetComponentInChildren<LightMappingManager>();
                                if (lightMapping != null)
                                {
                                    lightMapping.ChangeLightmapSetting();
                                }
                            }
                            SceneManager.SetCurMap(this.transferMap.gameObject);
                        }
                        this.transferOver = true;
                    }
                }
                else
                {
                    this.count++;
                    CameraFilterPack_Colors_Brightness.ChangeBrightness = ((float)this.count) / maxCount;
                    // At full brightness the filter is disabled after a short wait.
                    if (this.count == maxCount)
                    {
                        yield return new WaitForSeconds(0.01f);
                        this.cameraFilterPack.enabled = false;
                    }
                }
                i++;
            }
            Singleton<GameMainCamera>.Instance.enableSmoothing = oldSmoothSetting;
        }
    }
}
