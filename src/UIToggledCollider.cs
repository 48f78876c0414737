using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script allows you to easily activate or deactivate a specified Collider on some object when a toggle is checked.
/// The most common application is to disable the box collider on an object whose children are invisible.
/// As the saying goes, the best way to skin a cat is to have lots of knives.
/// Attaching multiple copies of this script to an object allows you to skin the cat better than with just one knife.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(UIToggle))]
public class UIToggledCollider : MonoBehaviour
{
    public List<Collider> activate;
    public List<Collider> deactivate;

    void Awake()
    {
        var toggle = GetComponent<UIToggle>();
        // Subscribed once in Awake; the handler reads UIToggle.current, so it is only valid while
        // that toggle is firing.
        EventDelegate.Add(toggle.onChange, Toggle);
    }

    /// <summary>
    /// A disabled component leaves colliders unchanged; checked lists get the toggle value and
    /// unchecked lists get its opposite.
    /// </summary>
    public void Toggle()
    {
       if (enabled)
       {
           var cnt = activate.Count;
           for (int i = 0; i < cnt; i++)
           {
               var col = activate[i];
               col.enabled = UIToggle.current.value;
           }

           cnt = deactivate.Count;
           for (int i = 0; i < cnt; i++)
           {
               var col = deactivate[i];
               col.enabled = !UIToggle.current.value;
           }
       }   
    }
}
