/*
 * Listens to Messenger events between Init and Uninit and manages one HUD dialogue bubble per
 * source object, keyed by its instance ID. Open requests of Config type look up the dialogue data
 * and show its texts as plain text. Other types wrap the single text in a list and show it, as
 * rich text when the type is RichText. Bubbles are created on first use and reused later. Close
 * only deactivates a bubble, and destroy removes it and its entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDialogue3DHandler
{
    private GameObject prefab;
    private Dictionary<int, Dialogue3DInfo> container = new Dictionary<int, Dialogue3DInfo>();

    public void Init(GameObject template)
    {
        this.prefab = template;

        Messenger.AddListener<OpenDialogueEventArgs>("OnOpenDialogue3D", OnOpenDialogue3D);
        Messenger.AddListener<GameObject>("OnCloseDialogue3D", OnCloseDialogue3D);
        Messenger.AddListener<GameObject>("OnDestroyDialogue3D", OnDestroyDialogue3D);
    }

    public void Uninit()
    {
        this.prefab = null;

        Messenger.RemoveListener<OpenDialogueEventArgs>("OnOpenDialogue3D", OnOpenDialogue3D);
        Messenger.RemoveListener<GameObject>("OnCloseDialogue3D", OnCloseDialogue3D);
        Messenger.RemoveListener<GameObject>("OnDestroyDialogue3D", OnDestroyDialogue3D);
    }

    /// <summary>
    /// One list is reused for single texts. It can be cleared right after showing because Begin
    /// copies the strings into the handler's own list.
    /// </summary>
    static List<string> textCache = new List<string>();

    void OnOpenDialogue3D(OpenDialogueEventArgs args)
    {
        // Without a prefab, before Init or after Uninit, requests are ignored.
        if (!args.isValid || prefab == null)
        {
            return;
        }

        if (args.textType == OpenDialogueEventArgs.TextType.Config)
        {
            DialogueManager.Dialogue3DData data = DialogueManager.GetDialogue3DData(args.text);
            // Missing or invalid config data shows nothing, and no bubble is created.
            if (data != null && data.valid)
            {
                ShowDialogue3D(args.go, args.target, data.texts, false);
            }
        }
        else
        {
            textCache.Add(args.text);
            ShowDialogue3D(args.go, args.target, textCache, args.textType == OpenDialogueEventArgs.TextType.RichText);
            textCache.Clear();
        }
    }

    void ShowDialogue3D(GameObject go, Transform target, List<string> texts, bool isRichText)
    {
        int id = go.GetInstanceID();
        // The bubble is keyed by the source object but follows target, which may be another
        // transform.
        if (!container.ContainsKey(id))
        {
            GameObject inst = NGUITools.AddChild(HUDRoot.go, prefab);

            UIFollowTarget followTarget = inst.AddComponentSafe<UIFollowTarget>();
            followTarget.target = target;

            Dialogue3DHandler handler = inst.GetComponent<Dialogue3DHandler>();
            if (handler)
            {
                // The follow component reports visibility changes to the handler, which shows or
                // hides the root for the current mode.
                followTarget.visibleStatusHandler = handler.UpdateVisibleStatus;
            }
            container[id] = new Dialogue3DInfo { instance = inst, followTarget = followTarget, handler = handler };
        }

        Dialogue3DInfo info = container[id];
        // A prefab without Dialogue3DHandler still gets a bubble, but no text ever starts on it.
        if (info.handler != null)
        {
            info.handler.Begin(texts, isRichText, target);
            // A forced follow update places the bubble before its first frame.
            info.followTarget.UpdateOnce(true);
        }
    }

    void OnCloseDialogue3D(GameObject go)
    {
        int id = go.GetInstanceID();
        if (container.ContainsKey(id))
        {
            // The instance is kept so a later open reuses it. Begin turns it back on.
            container[id].instance.SetActive(false);
        }

    }

    void OnDestroyDialogue3D(GameObject go)
    {
        int id = go.GetInstanceID();
        if (container.ContainsKey(id))
        {
            // Destroying the instance and removing the entry means the next open for this object
            // builds a new bubble.
            Object.Destroy(container[id].instance);
            container.Remove(id);
        }
    }

    private class Dialogue3DInfo
    {
        public GameObject instance;
        public UIFollowTarget followTarget;
        public Dialogue3DHandler handler;
    }
}
