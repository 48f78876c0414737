/*
 * On click, plays audioClip with both level arguments set to 1, but only when the clip is valid
 * and the object has a UIButton or a UIToggle.
 */
using UnityEngine;

public class UIPlaySoundEx : MonoBehaviour
{
	public FmodAudioClip audioClip;
	void OnClick()
	{
		if(!audioClip.isValid)
		{
			return;
		}
		if (gameObject.GetComponent<UIButton>() != null) { NGUITools.PlaySound(audioClip, 1f, 1f); }
		else if (gameObject.GetComponent<UIToggle>() != null) { NGUITools.PlaySound(audioClip, 1f, 1f); }
	}
}
