/*
 * Loads per-character movement curves from JSON and answers how far a character moves between two
 * animation times. Curves go into a dictionary keyed by curve id, and that dictionary is cached in
 * a static table by game object name, so objects sharing a name reuse the curves of the first one
 * to wake. Two lookups sample a curve's points, either by normalized time over the whole curve or
 * by seconds at a frame rate, and return the difference between the two sampled positions.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class AnimCurveManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by game object name; nothing here ever removes an entry.
    /// </summary>
    private static Dictionary<string, Dictionary<string,CurveItem>> characterAnimCurves = new Dictionary<string,Dictionary<string,CurveItem>>();

    public TextAsset curveItemsJsonData;
    private Dictionary<string, CurveItem> animCurves;
    /// <summary>
    /// True only while animCurves is a dictionary this instance built itself and may clear.
    /// </summary>
    bool isOwned = false;

    void Awake()
    {
        InitData();
    }

    protected void InitData()
    {
        if (curveItemsJsonData == null)
            return;

        if (!characterAnimCurves.ContainsKey(gameObject.name))
        {
            ResetCurveData(curveItemsJsonData);
            characterAnimCurves[gameObject.name] = animCurves;
            // Marks the dictionary as shared, so a later ResetCurveData builds a new one instead
            // of clearing the cached entry.
            isOwned = false;
        }
        else
        {
            animCurves = characterAnimCurves[gameObject.name];
        }
    }

    public void ResetCurveData(TextAsset data)
    {
        if (!isOwned)
        {
            animCurves = new Dictionary<string, CurveItem>();
            isOwned = true;
        }
        else
            animCurves.Clear();

        MergeCurveData(data);
    }

    public void MergeCurveData(TextAsset data)
    {
        var curves = JsonMapper.ToObject<CurveItems>(data.text);
        foreach (var curveItem in curves.curveItems)
        {
            // An item whose id is already present replaces the earlier curve, so merging overrides
            // existing entries.
            animCurves[curveItem.id] = curveItem;
        }
    }

    public bool GetDeltaMoveByNormalizedTime(string curveID, float prevTime, float curTime, out Vector3 deltaMove)
    {
        deltaMove = Vector3.zero;

        if (!animCurves.ContainsKey(curveID))
            return false;

        // A negative prevTime is allowed and measures the move from the zero vector rather than
        // from the first point.
        if (prevTime > curTime || curTime < 0 || curTime > 1.0f)
            return false;

        var curve = animCurves[curveID];
        if (curve.points.Length == 0)
            return false;

        var prevPos = prevTime < 0 ? Vector3.zero : GetPositionByNormalizedTime(curve, prevTime);
        var curPos = GetPositionByNormalizedTime(curve, curTime);
        deltaMove = curPos - prevPos;
        return true;
    }

    Vector3 GetPositionByNormalizedTime(CurveItem curve, float time)
    {
        int maxIndex = curve.points.Length - 1;
        if (time >= 1.0f)
            return curve.points[maxIndex].ToVector3();

        // With 5 points maxIndex is 4, so time 0.3 gives segment 1.2 and a result 0.2 of the way
        // from point 1 to point 2. A single point gives segment 0 and returns that point.
        var segment = time * maxIndex;
        var idx = Mathf.FloorToInt(segment);
        var xp1 = curve.points[idx].ToVector3();
        var remain = segment - idx;

        if (remain == 0)
            return xp1;

        var xp2 = curve.points[idx + 1].ToVector3();
        var delta = xp2 - xp1;
        return xp1 + delta * remain;
    }

    public bool GetDeltaMoveByFrame(string curveID, float prevTime, float curTime, float frameRate, out Vector3 deltaMove)
    {
        deltaMove = Vector3.zero;

        if (!animCurves.ContainsKey(curveID))
            return false;

        // Times here are seconds, not fractions, and may run past the end of the curve.
        if (prevTime < 0 || curTime < 0 || prevTime >= curTime)
            return false;

        var curve = animCurves[curveID];
        if (curve.points.Length == 0)
            return false;

        var prevPos = GetPositionByFrame(curve, prevTime, frameRate);
        var curPos = GetPositionByFrame(curve, curTime, frameRate);
        deltaMove = curPos - prevPos;
        return true;
    }

    Vector3 GetPositionByFrame(CurveItem curve, float time, float frameRate)
    {
        // At 30 fps, time 0.05 gives frame 1.5: idx 1, remainTime about 0.0167 s, crossFrame 0.5,
        // the midpoint of points 1 and 2. Times at or past the last frame clamp to the last point.
        float totalIdx = time * frameRate;
        var idx = Mathf.FloorToInt(totalIdx);
        var idx2 = idx + 1;
        if (idx2 >= curve.points.Length)
            return curve.points[curve.points.Length - 1].ToVector3();

        var p1 = curve.points[idx].ToVector3();
        var p2 = curve.points[idx2].ToVector3();
        var delta = p2 - p1;

        var idxTime = idx / frameRate;
        var remainTime = time - idxTime;
        var crossFrame = remainTime * frameRate;

        return p1 + delta * crossFrame;
    }
}
