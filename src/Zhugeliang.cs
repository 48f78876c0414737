/*
 * Collects every BaguaObject in the scene at Start, picks the ones a round uses, switches them on
 * or off, and reports whether all the picked ones have become invalid. Callers prepare a
 * selection, either by name or by living-player count, then call ActivateBaguaObjects. Until then
 * IsAllBaguaObjectsInvalid returns false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Zhugeliang : MonoBehaviour
{
	[NonSerialized]
	public List<BaguaObject> baguaObjects = new List<BaguaObject>();
	[NonSerialized]
	public List<BaguaObject> activatedObjects = new List<BaguaObject>();

	bool prepareToActivate = false;

	public void Start()
	{
		BaguaObject[] objs = FindObjectsOfType<BaguaObject>();
		baguaObjects.AddRange(objs);
	}

	public void PrepareToActivateBaguaObjectsFromNames(string[] names)
	{
		prepareToActivate = true;
		activatedObjects.Clear();
		foreach (string name in names)
		{
			// Names without a match are skipped; the first object with a matching name is used.
			BaguaObject obj = baguaObjects.Find(e => e.name == name);
			if (obj != null)
			{
				activatedObjects.Add(obj);
			}
		}
    }

	public void PrepareToActivateBaguaObjects()
	{
		prepareToActivate = true;
		activatedObjects.Clear();
		activatedObjects.AddRange(baguaObjects);
		// Determite number of objects that need to be activated
		int neededCount = 0;
		// Keeps one object per living player: 8 objects and 3 living players leave 3 picked at
		// random, and more players than objects removes none.
		int playerCount = CharacterManager.players.Count;
		for (int i = 0; i < playerCount; ++i)
        {
			Player p = CharacterManager.players[i];
            if (!p.isDead)
            {
				neededCount++;
            }
		}
		// Randomly remove bagua objects until count is met requirement
		while (activatedObjects.Count > neededCount)
		{
			activatedObjects.RemoveAt(UnityEngine.Random.Range(0, activatedObjects.Count));
		}
	}

	public void ActivateBaguaObjects()
	{
		prepareToActivate = false;
		activatedObjects.ForEach(obj => obj.SetValid(true));
    }

	public void DeactivateBaguaObjects()
	{
		prepareToActivate = false;
		activatedObjects.ForEach(obj => obj.SetValid(false));
		activatedObjects.Clear();
	}

	public bool IsAllBaguaObjectsInvalid()
	{
		if (prepareToActivate)
			return false;

		for (int i = 0; i < activatedObjects.Count; ++i)
		{
			if (activatedObjects[i].IsValid())
				return false;
		}
		return true;
    }
}
