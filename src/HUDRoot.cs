using UnityEngine;

/// <summary>
/// Attaching this script to a parent of your UI elements will allow them to be initialized properly at runtime.
/// </summary>

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	static public GameObject go;

	/// <summary>
	/// Set in Awake so it is ready before participants' Start reads it.
	/// </summary>
	void Awake () { go = gameObject; }
}
