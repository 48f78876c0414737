using UnityEngine;

/// <summary>
/// This script can be attached to any NGUI-based object that needs to display text in a chat window.
/// </summary>

[AddComponentMenu("NGUI/Examples/Chat Participant")]
public class ChatParticipant : MonoBehaviour
{
	public GameObject prefab;
	public Transform lookAt;

	HUDText mText;

	public HUDText hudText { get { return mText; } }

	/// <summary>
	/// Create a chat prefab instance.
	/// </summary>

	void Start ()
	{
		// HUDRoot.go is only set in HUDRoot.Awake; without a HUDRoot in the scene this component
		// removes itself.
		if (HUDRoot.go == null)
		{
			Destroy(this);
			return;
		}

		GameObject go = NGUITools.AddChild(HUDRoot.go, prefab);
		mText = go.GetComponentInChildren<HUDText>();
		// The spawned text follows this object's transform.
		go.AddComponent<UIFollowTarget>().target = transform;

		if (ChatManager.instance != null)
		{
			ChatManager.instance.AddParticipant(this);
		}
	}
}
