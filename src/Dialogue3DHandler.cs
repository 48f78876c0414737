/*
 * Plays a list of strings one after another on a HUD element, either as a plain label or as HTML.
 * Begin copies the strings, resets the timer and index, activates the object and runs Update at
 * once. Update then shows the next string every textInverval seconds and deactivates the object
 * once the last string has had its interval. For example, with three texts and an interval of 2,
 * they appear at 0, 2 and 4 seconds and the object hides at 6. The active root is shown only while
 * the local player is within visibleDiatance of the owner, and UpdateVisibleStatus lets outside
 * code toggle it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Dialogue3DHandler : MonoBehaviour
{
    public GameObject plainTextRoot;
    public GameObject richTextRoot;

    /// <summary>
    /// Seconds each text stays up. The last text also stays this long before the object hides.
    /// </summary>
    public float textInverval = 2f;
    public float visibleDiatance = 15f;

    private bool isRichText;
    private Transform owner;

    private List<string> texts = new List<string>();
    private bool isRunning;
    private float ticker;
    private int textIndex;

    private UILabel plainText;
    private NGUIHTML richText;

    /// <summary>
    /// Squared visible distance, computed once in Awake, so later changes to visibleDiatance have
    /// no effect; 15 becomes 225.
    /// </summary>
    private float sqrVisDis;

    void Awake()
    {
        // The lookups search this object's hierarchy, including inactive children, once the
        // matching root is assigned.
        if (plainTextRoot)
        {
            plainText = gameObject.GetComponentInChildren<UILabel>(true);
        }

        if (richTextRoot)
        {
            richText = gameObject.GetComponentInChildren<NGUIHTML>(true);
        }

        sqrVisDis = visibleDiatance * visibleDiatance;
    }

    void Update()
    {
        if (!isRunning)
        {
            return;
        }

        ticker -= Time.deltaTime;
        if (ticker <= 0)
        {
            // Adding the interval instead of assigning it keeps the cadence steady when a frame
            // overshoots zero.
            ticker += textInverval;
            if (textIndex < texts.Count)
            {
                ShowText(texts[textIndex]);
                ++textIndex;
            }
            else
            {
                isRunning = false;
                gameObject.SetActive(false);
            }
        }
    }

    void ShowText(string text)
    {
        // Only the root for the current mode is shown, and the other root is switched off so both
        // never show together.
        if (isRichText)
        {
            if (plainTextRoot)
            {
                plainTextRoot.SetActive(false);
            }

            if (richText)
            {
                richTextRoot.SetActive(IsInVisibleDistance());
                richText.html = text;
                richText.UpdateHTML();
            }
        }
        else
        {
            if (plainText)
            {
                plainTextRoot.SetActive(IsInVisibleDistance());
                plainText.text = text;
            }

            if (richTextRoot)
            {
                richTextRoot.SetActive(false);
            }
        }
    }

    public void Begin(List<string> texts, bool isRichText, Transform owner)
    {
        // An empty list returns before any state changes, so a sequence that is already running
        // keeps playing.
        if (texts.Count == 0)
        {
            return;
        }

        // The strings are copied into this handler's own list, so the caller may clear or reuse
        // its list right after the call.
        this.texts.Clear();
        this.texts.AddRange(texts);

        this.isRichText = isRichText;
        this.owner = owner;

        this.isRunning = true;
        this.ticker = 0f;
        this.textIndex = 0;

        gameObject.SetActive(true);
        // With ticker at zero, this immediate Update shows the first text now rather than one
        // interval later.
        Update();
    }

    public void UpdateVisibleStatus(bool vis)
    {
        if (isRichText)
        {
            if (richTextRoot)
            {
                richTextRoot.SetActive(vis);
            }
        }
        else
        {
            if (plainTextRoot)
            {
                plainTextRoot.SetActive(vis);
            }
        }
    }

    public bool IsInVisibleDistance()
    {
        // Returns true when there is no owner or no local player, so text is visible by default.
        // Squared distances are compared to avoid a square root.
        if (owner)
        {
            Player player = CharacterManager.selfPlayer;
            if (player)
            {
                float sqrDis = (player.transform.position - owner.position).sqrMagnitude;
                return sqrDis <= sqrVisDis;
            }
        }
        return true;
    }
}
