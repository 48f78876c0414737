/*
 * Action that opens the task-aim UI with its localization ID for the configured duration.
 */
namespace EventHandler
{
    using System;

    public class ShowTaskAimAction : BaseAction
    {
        public string locID;
        public float duration;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            LuaFunctionHelper.OpenTaskAimUI(this.locID, this.duration);
        }
    }
}
