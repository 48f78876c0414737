/*
 * Maps action names to state names through a serialized list where the first match wins; null,
 * empty or unmatched names get the first entry's state, or "Idle" if the list is empty.
 */
using UnityEngine;

public class BathStateProvider : MonoBehaviour
{
	[System.Serializable]
	public class Data
	{
		public string actionName;
		public string stateName;
	}

	public Data[] dictionary;

	public string GetDefaultState()
	{
		if (dictionary.Length > 0)
		{
			return dictionary[0].stateName;
		}

		return "Idle";
	}

	public string GetStateName(string actionName)
	{
		if (!string.IsNullOrEmpty(actionName))
		{
			for (int i = 0; i < dictionary.Length; ++i)
			{
				if (dictionary[i].actionName == actionName)
				{
					return dictionary[i].stateName;
				}
			}
		}

		return GetDefaultState();
	}
}
