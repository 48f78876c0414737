/*
 * Routes dialogue and tip requests to static delegates assigned elsewhere; each call does nothing
 * or returns false while its delegate is unset. A show is recorded as triggered only when record
 * is set and the show delegate returns true. It also builds a map of 3D dialogue texts from a Lua
 * array of tables, keyed by dialogueID.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class DialogueManager
{
	private const string TEXT_ROOT = "text";

	// Callbacks
	public delegate bool DialogueDelegate(string dialogueID);
	public static DialogueDelegate showDialogueAction = null;
	public static DialogueDelegate closeDialogueAction = null;
	public static DialogueDelegate isDialogueTriggeredAction = null;
	public static DialogueDelegate recordTriggeredDialogueAction = null;
	public static DialogueDelegate showTipAction = null;
	public static DialogueDelegate closeTipAction = null;
	public static DialogueDelegate isTipTriggeredAction = null;
	public static DialogueDelegate recordTriggeredTipAction = null;

	// 3D Dialogue data map
	private static Dictionary<string, Dialogue3DData> dialogue3DMap = new Dictionary<string, Dialogue3DData>();

	// common logic -- start --

	public static void ShowDialogue(string dialogueID, bool record = false)
	{
		if (showDialogueAction != null)
		{
			if (showDialogueAction(dialogueID))
			{
				if (record && recordTriggeredDialogueAction != null)
				{
					recordTriggeredDialogueAction(dialogueID);
				}
			}
		}
	}

	public static void CloseDialogue(string dialogueID)
	{
		if (closeDialogueAction != null)
		{
			closeDialogueAction(dialogueID);
		}
	}

	public static bool IsDialogueTriggered(string dialogueID)
	{
		if (isDialogueTriggeredAction != null)
		{
			return isDialogueTriggeredAction(dialogueID);
		}
		return false;
	}

	public static void OnDialogueFinished(string tipID)
	{
	}

	// common logic -- end --

	public static void ShowTip(string tipID, bool record = false)
	{
		if (showTipAction != null)
		{
			if (showTipAction(tipID))
			{
				if (record && recordTriggeredTipAction != null)
				{
					recordTriggeredTipAction(tipID);
				}
			}
		}
	}

	public static void OnTipFinished(string tipID)
	{
	}

	public static void CloseTip(string tipID)
	{
		if (closeTipAction != null)
		{
			closeTipAction(tipID);
		}
	}

	public static bool IsTipTriggered(string tipID)
	{
		if (isTipTriggeredAction != null)
		{
			return isTipTriggeredAction(tipID);
		}
		return false;
	}

	public static void InitDialogue3D(LuaTable lt)
	{
		foreach (var item in lt.GetArrayEnumerator<LuaTable>())
		{
			Dialogue3DData data = new Dialogue3DData();
			data.From(item);
			// For a duplicated dialogueID the first entry is kept and later ones are logged as
			// errors.
			if (!dialogue3DMap.ContainsKey(data.dialogueID))
			{
				dialogue3DMap[data.dialogueID] = data;
			}
			else
			{
				DebugEx.LogErrorFormatted("Duplicated dialogue 3D data [{0}]", data.dialogueID);
			}
		}
	}

	public static Dialogue3DData GetDialogue3DData(string dialogueID)
	{
		if (dialogue3DMap.ContainsKey(dialogueID))
		{
			return dialogue3DMap[dialogueID];
		}
		return null;
	}

	public class Dialogue3DData
	{
		public string dialogueID;
		public bool randomly;

		private List<string> allTexts = new List<string>();
		private List<string> randTexts = new List<string>();

		public bool valid
		{
			get
			{
				return allTexts.Count > 0;
			}
		}

		public List<string> texts
		{
			get
			{
				// In random mode one text is picked per read and placed into the same randTexts
				// list each time, so a list returned earlier is overwritten by the next read.
				if (allTexts.Count == 0 || !randomly)
				{
					return allTexts;
				}
				randTexts.Clear();
				randTexts.Add(allTexts[UnityEngine.Random.Range(0, allTexts.Count)]);

				return randTexts;
			}
		}

		public void From(LuaTable lt)
		{
			dialogueID = lt.GetString("dialogueID");
			randomly = lt.GetBoolean("randomly");

			// find all text_x
			int idx = 1;
			// Reads text1, text2 and so on until a key is missing or empty; with text1 "A", text2
			// "B" and text4 "D" but no text3, only A and B are kept.
			while (true)
			{
				string key = TEXT_ROOT + idx;
				if (!lt.ContainsKey(key))
				{
					break;
				}
				string txt = Convert.ToString(lt[key]);
				if (string.IsNullOrEmpty(txt))
				{
					break;
				}
				allTexts.Add(txt);
				++idx;
			}
		}
	}
}
