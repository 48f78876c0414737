/*
 * A skill icon entry whose locked flag shows or hides a lock marker and turns dragging off or on.
 * The marker and drag component are found in Awake, and the setter calls UpdateStatus only when
 * the value actually changes.
 */
using UnityEngine;

public class UISkillItem : MonoBehaviour
{
    public int skillID;
    public Transform lockObject;

    private UISkillDragDropItem dragDropItem;
    /// <summary>
    /// Starts as true so that Awake's assignment of false counts as a change and runs UpdateStatus
    /// once, hiding the lock and enabling dragging.
    /// </summary>
    private bool _locked = true;

    public bool locked
    {
        get { return _locked; }
        set
        {
            if (_locked != value)
            {
                _locked = value;
                UpdateStatus();
            }
        }
    }

    private void Awake()
    {
        var trans = transform.parent;
        if (lockObject == null)
        {
            // The default lock marker is a child named Lock under this object's parent, so it is a
            // sibling of this object.
            lockObject = trans.Find("Lock");
        }
        dragDropItem = GetComponent<UISkillDragDropItem>();

        locked = false;
    }

    public void SetSprite(string spriteName)
    {
        var sprite = GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = spriteName;
        }
    }

    private void UpdateStatus()
    {
        if (dragDropItem != null)
        {
            dragDropItem.enabled = !locked;
        }

        if (lockObject)
        {
            lockObject.gameObject.SetActive(locked);
        }
    }
}
