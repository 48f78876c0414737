/*
 * Action that opens or closes every listed gate according to mode. It finds the Gate component on
 * each object itself or on any of its children.
 */
namespace EventHandler
{
    using System;
    using UnityEngine;

    public class GateAction : BaseAction
    {
        public GameObject[] gates;
        public Mode mode;

        public override void Execute(EventHandlerHandler eventHandlerHandler)
        {
            foreach (GameObject gateObject in this.gates)
            {
                // Null objects, and objects with no Gate anywhere in their hierarchy, are skipped.
                // Any mode other than Open closes the gate.
                if (gateObject != null)
                {
                    Gate componentInChildren = gateObject.GetComponentInChildren<Gate>();
                    if (componentInChildren != null)
                    {
                        if (this.mode == Mode.Open)
                        {
                            componentInChildren.Open();
                        }
                        else
                        {
                            componentInChildren.Close();
                        }
                    }
                }
            }
        }

        public enum Mode
        {
            Open,
            Close
        }
    }
}
