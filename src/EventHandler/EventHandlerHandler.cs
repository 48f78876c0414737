/*
 * Base for an event handler that holds conditions and actions. InitEventHandler initializes every
 * condition, including nested sub conditions, before calling the subclass's Init, and the manager
 * then calls HandleUpdate each frame.
 */
using UnityEngine;


namespace EventHandler
{
    public abstract class EventHandlerHandler : MonoBehaviour
    {
        public bool isEnabled = true;
        public string name = string.Empty;
        public BaseCondition[] condtions = new BaseCondition[0];
        public BaseAction[] actions = new BaseAction[0];

        public abstract void Init(EventHandlerManager ehm);
        public virtual void InitEventHandler(EventHandlerManager ehm)
        {
            InitConditions();
            Init(ehm);
        }
        private void InitConditions()
        {
            foreach (var condition in condtions)
            {
                condition.HandleInit();
            }
        }

        public abstract bool HandleUpdate(EventHandlerManager ehm);
    }
}
