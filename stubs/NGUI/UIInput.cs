// Stand-in for NGUI's UIInput (Tasharen): holds the typed value; onChange runs when it changes and
// onSubmit when the input is submitted (Submit, or an OnSubmit event).
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    /// <summary>The input whose event list is running.</summary>
    public static UIInput current;

    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue == value) return;
            mValue = value;
            Run(onChange);
        }
    }

    public void Submit()
    {
        Run(onSubmit);
    }

    void OnSubmit()
    {
        Submit();
    }

    void Run(List<EventDelegate> list)
    {
        if (current != null) return;
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = null;
        }
    }
}
