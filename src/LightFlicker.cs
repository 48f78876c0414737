/*
 * Makes the attached light's intensity flicker each frame, with a phase that depends on its
 * position.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {

	// Update is called once per frame
	void Update () {

		float frac = Mathf.Sin((transform.position.x) + 15.58213f * Time.time)
			+ Mathf.Sin((transform.position.y) + 06.4624f * Time.time);
		// Two sines sum to a value in [-2, 2], and scaling then shifting maps that to [0, 1].
		// Intensity therefore stays between 1.5 and 1.85.
		frac *= 0.25f;
		frac += 0.5f; 
		light.intensity = 1.5f + (0.35f * frac);
	}
}
