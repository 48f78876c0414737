/*
 * Action that sets every listed object active when mode is Enable, or inactive when mode is
 * Disable.
 */
namespace EventHandler
{
    using System;
    using UnityEngine;

    public class EnableObjectAction : BaseAction
    {
        public Mode mode;
        public GameObject[] objects;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            foreach (GameObject target in this.objects)
            {
                // Unity's bool test skips null and destroyed objects.
                if (target)
                {
                    target.SetActive(this.mode == Mode.Enable);
                }
            }
        }

        public enum Mode
        {
            Enable,
            Disable
        }
    }
}
