/*
 * Condition over a set of treasure boxes resolved in Awake, which is true when any or all of them
 * are opened, depending on checkType.
 */
namespace EventHandler
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class TreasureBoxOpenCondition : BaseCondition
    {
        public GameObject[] treasureBoxes;
        public CheckType checkType;
        private List<TreasureBox> boxes = new List<TreasureBox>();

        protected override void Awake()
        {
            base.Awake();
            foreach (GameObject boxObject in this.treasureBoxes)
            {
                if (boxObject)
                {
                    TreasureBox component = boxObject.GetComponent<TreasureBox>();
                    if (component)
                    {
                        this.boxes.Add(component);
                    }
                }
            }
        }

        protected override bool Evaluate()
        {
            // With no usable boxes the condition is false for both check types.
            if (this.boxes.Count == 0)
            {
                return false;
            }
            // The loop exits early: AnyOpened returns true at the first opened box, and AllOpened
            // returns false at the first closed one.
            foreach (TreasureBox box in this.boxes)
            {
                if (box.isOpened)
                {
                    if (this.checkType == CheckType.AnyOpened)
                    {
                        return true;
                    }
                }
                else if (this.checkType == CheckType.AllOpened)
                {
                    return false;
                }
            }
            // Reaching here means either AnyOpened found no opened box, giving false, or AllOpened
            // found every box opened, giving true. For example, one opened box and one closed box
            // give true for AnyOpened and false for AllOpened.
            return (this.checkType == CheckType.AllOpened);
        }

        protected override void Init()
        {
        }

        public enum CheckType
        {
            AnyOpened,
            AllOpened
        }
    }
}
