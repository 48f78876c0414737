/*
 * Forwards the UIInput submit event on this object to the onSubmit delegate, which is read at
 * submit time and may be set or changed later.
 */
using UnityEngine;

public class UIInputHelper : MonoBehaviour
{
    UIInput mInput;

    void Start()
    {
        mInput = GetComponent<UIInput>();
        mInput.onSubmit.Add(new EventDelegate(() =>
        {
            if (onSubmit != null)
            {
                this.onSubmit();
            }
        }));
    }

    public delegate void OnSubmitDelegate();
    public OnSubmitDelegate onSubmit;
}
