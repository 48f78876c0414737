/*
 * Registers the AI providers set in the inspector with the sibling AIBehaviorManager and reports
 * when all of them have finished loading. Load sets a pending count and hands every provider to
 * the manager with OnCompleted as its callback. It then asks the manager to refresh, and each
 * callback lowers the count until the last one runs the caller's completion action.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AIBehaviorManager))]
public class ExternalAILoader : MonoBehaviour
{
    public GameObject exclusiveAIProvider;
    public GameObject[] cooperatedAIProviders;
    public GameObject[] cooperatedAIRandomStateProviders;

    /// <summary>
    /// Not serialized, so it starts true on every instance, and Load runs from Awake unless
    /// something sets this false before Awake.
    /// </summary>
    [NonSerialized]
    public bool autoLoad = true;

    private Action onCompleted;
    private int callbackCounter;

    private void Awake()
    {
        if (autoLoad)
        {
            Load();
        }
    }

    public void Load(Action onCompleted = null)
    {
        var behaviorManager = GetComponent<AIBehaviorManager>();
        this.onCompleted = onCompleted;
        // The count is set before any provider is handed over, so callbacks that arrive during the
        // loops can't reach zero too soon; for example, one exclusive, two cooperated and one
        // random-state provider give 4.
        this.callbackCounter = cooperatedAIProviders.Length + cooperatedAIRandomStateProviders.Length + (exclusiveAIProvider? 1 : 0);

        if (exclusiveAIProvider != null)
        {
            behaviorManager.SetExclusiveAi(exclusiveAIProvider, null, OnCompleted);
        }

        for (int i = 0; i < cooperatedAIProviders.Length; ++i)
        {
            var go = cooperatedAIProviders[i];
            behaviorManager.AddCooperatedAi(go, false, 0, OnCompleted);
        }

        for (int i = 0; i < cooperatedAIRandomStateProviders.Length; ++i)
        {
            var go = cooperatedAIRandomStateProviders[i];
            behaviorManager.AddCooperatedAi(go, true, 0, OnCompleted);
        }

        if (callbackCounter > 0)
        {
            behaviorManager.GoRefresh();
        }
        else
        {
            onCompleted.SafeCall();
        }
    }

    private void OnCompleted()
    {
        callbackCounter--;

        if (callbackCounter == 0)
        {
            onCompleted.SafeCall();
        }
        else if (callbackCounter < 0)
        {
            DebugEx.LogError("Mismatched callback times of ExternalAILoader.");
        }
    }
}
