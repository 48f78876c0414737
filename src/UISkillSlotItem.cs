/*
 * A slot that records the skill ID of an assigned UISkillItem and passes the item on to onSetItem.
 * A null item resets the ID to 0 and blanks the sprite names of all child UISprites.
 */
using UnityEngine;

public class UISkillSlotItem : MonoBehaviour
{
    public delegate void OnSetItemDelegate(UISkillItem skillItem);

    public OnSetItemDelegate onSetItem;

    public int skillID { get; private set; }

    public void SetSkillItem(UISkillItem item)
    {
        if (item == null)
        {
            skillID = 0;
            //清除Skill图标和名称
            var spriteList = GetComponentsInChildren<UISprite>();
            foreach (var sprite in spriteList)
            {
                sprite.spriteName = string.Empty;
            }
        }
        else
        {
            skillID = item.skillID;
            if (onSetItem != null)
            {
                onSetItem(item);
            }
        }
    }

    public void SetSkillItemObject(Transform skill)
    {
        // Searches the given transform and its children for a skill item; a null transform clears
        // the slot.
        SetSkillItem(skill != null ? skill.GetComponentInChildren<UISkillItem>() : null);
    }
}
