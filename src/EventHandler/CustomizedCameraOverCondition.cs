/*
 * Condition that turns true once the custom camera sequence reports it is over, then stays true.
 * The flag is set by the message listener registered in Awake and is never cleared here, since
 * Init is empty.
 */
namespace EventHandler
{
    using System;

    public class CustomizedCameraOverCondition : BaseCondition
    {
        private bool isOver;

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener("OnCustomizedCameraOver", new Callback(this.OnCustomizedCameraOver));
        }

        private void OnCustomizedCameraOver()
        {
            this.isOver = true;
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener("OnCustomizedCameraOver", new Callback(this.OnCustomizedCameraOver));
        }

        protected override bool Evaluate()
        {
            return this.isOver;
        }

        protected override void Init()
        {
        }
    }
}
