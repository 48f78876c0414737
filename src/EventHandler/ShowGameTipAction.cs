/*
 * Action that opens a localized game tip for duration seconds, either immediately or after delay
 * seconds on a coroutine.
 */
namespace EventHandler
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class ShowGameTipAction : BaseAction
    {
        public string locID;
        public float delay;
        public float duration = 1f;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            // The UI hook is tested once, when Execute runs; when it is null, nothing is shown or
            // scheduled.
            if (LuaFunctionHelper.OpenGameTipUI != null)
            {
                if (this.delay > 0f)
                {
                    base.StartCoroutine(ShowTip());
                }
                else
                {
                    LuaFunctionHelper.OpenGameTipUI(this.locID, this.duration);
                }
            }
        }

        private IEnumerator ShowTip()
        {
            yield return new WaitForSeconds(this.delay);
            LuaFunctionHelper.OpenGameTipUI(this.locID, this.duration);
        }
    }
}
