/*
 * An event-handler action that, when executed, broadcasts its eventID as a "TutorialEvent"
 * message.
 */
using UnityEngine;

namespace EventHandler
{
    public class TutorialEventAction : BaseAction
    {
        public string eventID;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            Messenger.Broadcast<string>("TutorialEvent", eventID);
        }
    }
}
