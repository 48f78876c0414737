/*
 * Holds a single text asset for an animation curve and has no behavior of its own.
 */
using UnityEngine;

public class AnimCurveLoader : MonoBehaviour {
	public TextAsset animCurve;
}
