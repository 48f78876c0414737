/*
 * Keeps static tables of HUD floating-text instances and their CharacterName and GuildInfo
 * children, keyed by the character object's name. This lets static setters change the labels from
 * anywhere. The add and remove handlers take the character object. Adding does nothing when that
 * name already has an entry, so two characters with the same name share one entry. The tables are
 * static and outlive any instance of this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudFloatingText : MonoBehaviour
{
	public GameObject floatingTextPrefab;
	private static Dictionary<string, GameObject> floatingTexts = new Dictionary<string, GameObject>();
	private static Dictionary<string, GameObject> floatingCharacterNames = new Dictionary<string, GameObject>();
	private static Dictionary<string, GameObject> floatingCharacterGuildInfos = new Dictionary<string, GameObject>();
	
	void Awake()
	{
	}

	
	void OnDestroy()
	{
	}
	
	void Start () {
		// Without a HUD root, no text can be parented, so the component removes itself.
		if (HUDRoot.go == null) {
			Destroy (this);
			return;
		}
	}
	
	void OnRemoveFloatingText(GameObject character)
	{
		if (floatingCharacterNames.ContainsKey(character.name))
		{
			floatingCharacterNames.Remove(character.name);
		}
		if (floatingCharacterGuildInfos.ContainsKey(character.name))
		{
			floatingCharacterGuildInfos.Remove(character.name);
		}
		// Only the root instance is destroyed; the name and guild entries are its children and go
		// with it.
		if (floatingTexts.ContainsKey(character.name))
		{
            GameObject.Destroy(floatingTexts[character.name]);
			floatingTexts.Remove(character.name);
		}
	}
	
	void OnAddFloatingText(GameObject character, Transform floatingTarget)
	{
		// Requires a prefab and a follow target. A name that already has an entry is skipped, so
		// repeated adds create nothing.
		if (floatingTextPrefab != null && floatingTarget != null && !floatingTexts.ContainsKey(character.name))
		{
			GameObject hudText = NGUITools.AddChild(HUDRoot.go, floatingTextPrefab);
			if (hudText != null)
			{
				// The instance tracks floatingTarget so the text stays above the character on
				// screen.
				UIFollowTarget followTarget = hudText.AddComponent<UIFollowTarget>();
                followTarget.target = floatingTarget;
				floatingTexts[character.name] = hudText;
				floatingCharacterNames[character.name] = hudText.FindChild("CharacterName");
				floatingCharacterGuildInfos[character.name] = hudText.FindChild("GuildInfo");
			}
		}
	}

	public static void SetFloatingName(GameObject character, string characterName)
	{
		GameObject floatingName;
		
		// A null character, or a name with no entry, is logged instead of updated.
		if (character != null&&floatingCharacterNames.TryGetValue(character.name,out floatingName))
		{
			UILabel label = floatingName.GetComponent<UILabel>();
			label.text = characterName;
		}
		else 
		{
			DebugEx.Log("not found instance:"+character);
		}
	}
	
	public static void SetFloatingTextGuildInfo(GameObject character, string guildInfo)
	{
		// Unlike SetFloatingName, a missing entry is ignored without a log.
		if (floatingCharacterGuildInfos.ContainsKey(character.name))
		{
			UILabel label = floatingCharacterGuildInfos[character.name].GetComponent<UILabel>();
			label.text = guildInfo;
		}
	}
}
