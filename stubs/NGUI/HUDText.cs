// Stand-in for the HUD Text add-on's HUDText (Tasharen), with the game's changes (Add with a font
// size and an optional colour, InitObjectsPool, followTarget): each Add shows a label that rises,
// fades and is put back in a pool, driven by frame time; nothing draws.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    protected class Entry
    {
        public float time;
        public float stay = 0f;
        public float offset = 0f;
        public float val = 0f;
        public UILabel label;

        public float movementStart { get { return time + stay; } }
    }

    public int fontSize = 20;
    public int poolSize = 10;
    public AnimationCurve offsetCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(3f, 40f));
    public AnimationCurve alphaCurve = new AnimationCurve(new Keyframe(1f, 1f), new Keyframe(3f, 0f));
    public AnimationCurve scaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f));

    /// <summary>The follower that places this text over its target (set by the game).</summary>
    public UIFollowTarget followTarget;

    List<Entry> mList = new List<Entry>();
    List<Entry> mUnused = new List<Entry>();
    int counter = 0;

    public bool isVisible { get { return mList.Count != 0; } }

    /// <summary>Creates the pooled labels up front, hidden.</summary>
    public void InitObjectsPool()
    {
        while (mUnused.Count + mList.Count < poolSize)
        {
            Entry ent = NewEntry();
            NGUITools.SetActive(ent.label.gameObject, false);
            mUnused.Add(ent);
        }
    }

    Entry NewEntry()
    {
        Entry ne = new Entry();
        ne.label = NGUITools.AddWidget<UILabel>(gameObject);
        ne.label.name = counter.ToString();
        ne.label.fontSize = fontSize;
        ne.label.cachedTransform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        ++counter;
        return ne;
    }

    Entry Create()
    {
        Entry ent;
        if (mUnused.Count > 0)
        {
            ent = mUnused[mUnused.Count - 1];
            mUnused.RemoveAt(mUnused.Count - 1);
            ent.label.depth = NGUITools.CalculateNextDepth(gameObject);
            NGUITools.SetActive(ent.label.gameObject, true);
            ent.offset = 0f;
            ent.val = 0f;
        }
        else
        {
            ent = NewEntry();
        }
        ent.time = Time.unscaledTime;
        mList.Add(ent);
        return ent;
    }

    void Delete(Entry ent)
    {
        mList.Remove(ent);
        mUnused.Add(ent);
        NGUITools.SetActive(ent.label.gameObject, false);
    }

    /// <summary>
    /// Shows obj: numbers within a second of an earlier number of the same sign add to it; text
    /// gets a new label. A null colour keeps the label white (the text may carry [rrggbb] codes);
    /// fontSize 0 or less uses the component's size.
    /// </summary>
    public void Add(object obj, Color? c, float stayDuration, int fontSize)
    {
        if (!enabled || obj == null) return;
        float time = Time.unscaledTime;
        bool isNumeric = false;
        float val = 0f;
        if (obj is float) { isNumeric = true; val = (float)obj; }
        else if (obj is int) { isNumeric = true; val = (int)obj; }

        if (isNumeric)
        {
            if (val == 0f) return;
            for (int i = mList.Count; i > 0; )
            {
                Entry ent = mList[--i];
                if (ent.time + 1f < time || ent.val == 0f) continue;
                if ((ent.val < 0f && val < 0f) || (ent.val > 0f && val > 0f))
                {
                    ent.val += val;
                    ent.label.text = ent.val < 0f ? Mathf.RoundToInt(ent.val).ToString() : "+" + Mathf.RoundToInt(ent.val);
                    return;
                }
            }
        }

        Entry ne = Create();
        ne.stay = stayDuration;
        ne.label.fontSize = fontSize > 0 ? fontSize : this.fontSize;
        ne.label.color = c ?? Color.white;
        ne.label.alpha = 0f;
        ne.val = val;
        if (isNumeric) ne.label.text = val < 0f ? Mathf.RoundToInt(val).ToString() : "+" + Mathf.RoundToInt(val);
        else ne.label.text = obj.ToString();
        mList.Sort((a, b) => a.movementStart.CompareTo(b.movementStart));
    }

    protected void OnDisable()
    {
        for (int i = mList.Count; i > 0; )
        {
            Delete(mList[--i]);
        }
    }

    protected void Update()
    {
        float time = Time.unscaledTime;
        float offsetEnd = LastKeyTime(offsetCurve);
        float alphaEnd = LastKeyTime(alphaCurve);
        float scaleEnd = LastKeyTime(scaleCurve);
        float totalEnd = Mathf.Max(scaleEnd, Mathf.Max(offsetEnd, alphaEnd));

        for (int i = mList.Count; i > 0; )
        {
            Entry ent = mList[--i];
            float currentTime = time - ent.movementStart;
            ent.offset = offsetCurve.Evaluate(currentTime);
            ent.label.alpha = alphaCurve.Evaluate(currentTime);
            float s = Mathf.Max(scaleCurve.Evaluate(time - ent.time), 0.001f);
            ent.label.cachedTransform.localScale = new Vector3(s, s, s);
            if (currentTime > totalEnd) Delete(ent);
        }

        // Newer entries stack above older ones.
        float offset = 0f;
        for (int i = mList.Count; i > 0; )
        {
            Entry ent = mList[--i];
            offset = Mathf.Max(offset, ent.offset);
            ent.label.cachedTransform.localPosition = new Vector3(0f, offset, 0f);
            offset += Mathf.Round(ent.label.cachedTransform.localScale.y * ent.label.fontSize);
        }
    }

    static float LastKeyTime(AnimationCurve curve)
    {
        Keyframe[] keys = curve.keys;
        return keys.Length > 0 ? keys[keys.Length - 1].time : 0f;
    }
}
