/*
 * Merges a shared set of AI states and animation clips into this character at startup. Awake
 * starts InitCommonStates, which instantiates commonStatesPrefab as a child and adds its animation
 * clips to the character's own Animation. It then copies each component from the prefab's states
 * object onto the character's states object. Finally it replaces the character's state list with
 * its original states plus the copied states whose names are new. A coroutine runs up to its first
 * yield inside StartCoroutine, so the merge completes during Awake.
 */
using UnityEngine;
using System.Collections;
using AIBehavior;
using System.Collections.Generic;
using System.Reflection;
using System;

public class CharacterCommonStates : MonoBehaviour
{
    private GameObject commonStates;
    public GameObject commonStatesPrefab ;

    private Transform tr;
    private Animation animComp;

    void Awake()
    {
        tr = transform;
        StartCoroutine(InitCommonStates());
    }

    /// <summary>
    /// Adds a component of the same runtime type and copies the values of its public fields through
    /// reflection; reference-typed fields end up pointing at the same objects as the original's.
    /// </summary>
    Component CopyComponent (Component original, GameObject destination)
    {
        Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        // Copied fields can be restricted with BindingFlags
        FieldInfo[] fields = type.GetFields();

        foreach (FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }
        return copy;
    }

    IEnumerator InitCommonStates()
    {
        if (commonStatesPrefab != null)
        {
            commonStates = Instantiate(commonStatesPrefab, tr.position, tr.rotation) as GameObject;
            commonStates.transform.parent = tr;
        }

        animComp = GetComponentInChildren<Animation> ();

        // commonStates is null when commonStatesPrefab is unassigned; nothing is merged then.
        AIBehaviors commonStatesFSM = commonStates != null ? commonStates.GetComponent<AIBehaviors> () : null;
        if (commonStates != null)
        {
            Animation commonAnimation = commonStates.GetComponent<Animation>();
            foreach (AnimationState clip in commonAnimation)
            {
                animComp.AddClip(clip.clip, clip.name);
            }
        }
        
        List<BaseState> statesList = new List<BaseState> ();
        List<string> statesNameList = new List<string> ();
        AIBehaviors fsm = GetComponent<AIBehaviors>();

        foreach (BaseState st in fsm.GetAllStates ())
        {
            statesList.Add (st);
            statesNameList.Add (st.name);
        }

        foreach (Component s in commonStatesFSM != null ? commonStatesFSM.statesGameObject.GetComponents<Component>() : new Component[0]) {
            // The Transform is skipped because a GameObject cannot take a second one.
            if (s != commonStatesFSM.statesGameObject.transform)
            {
                
                Component copy = CopyComponent(s, fsm.statesGameObject);
                BaseState newBaseState = copy as BaseState;
                // A copied state whose name matches an existing state is still added as a
                // component but left out of the state list, so the character's own state wins.
                if (newBaseState != null && !statesNameList.Contains(newBaseState.name))
                {
                    statesList.Add(newBaseState);
                }   
            }
        }

        fsm.ReplaceAllStates (statesList.ToArray ());
        yield return null;
    }
}
