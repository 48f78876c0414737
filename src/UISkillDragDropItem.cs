/*
 * A drag-drop item that clones itself on drag by default. When released over an object with a
 * UISkillSlotItem, it assigns its own UISkillItem to that slot, then runs the base release logic.
 */
using UnityEngine;

public class UISkillDragDropItem : UIDragDropItem
{
    public UISkillDragDropItem()
        : base()
    {
        cloneOnDrag = true;
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        if (cloneOnDrag)
        {
            var skill = GetComponent<UISkillItem>();
            if (skill != null && surface != null)
            {
                var slot = surface.GetComponent<UISkillSlotItem>();
                if (slot != null)
                {
                    slot.SetSkillItem(skill);
                }
            }
        }
        base.OnDragDropRelease(surface);
    }
}
