/*
 * Shares loaded character prefabs between players by resource name and counts how many player
 * caches hold each one. RegisterCache releases a player's previous references, then BuildCache
 * takes one new reference per non-empty slot through BuildResourceCache. Entries are dropped only
 * by ClearInvalidCaches, which first expires player caches whose lifetime has passed, then removes
 * resource entries whose count has fallen to zero. For example, two players sharing a body
 * resource give it a count of 2, and when one expires it stays cached at 1.
 */
using UnityEngine;
using System.Collections.Generic;
using Debug = DebugEx;

/// <summary>
/// Cache item resource for player. Item as a resource means all rendering components like SkinningMesh, MeshRenderer, Material, Texture, Animation, Animator, etc.
/// Used for fast loading. Currently support player only, monster can use this too.
/// </summary>
public class PlayerResourceCache
{
	public class ResourceCache
	{
		public string resName;
		public Object prefab;
		
		/// <summary>
		/// Starts at 0, so a fresh entry counts as invalid until GetRef is called.
		/// </summary>
		int refCount;
		public ResourceCache()
		{}
		
		public ResourceCache GetRef()
		{
			++refCount;
			return this;
		}
		
		public void Release()
		{
			--refCount;	
		}
		
		public bool IsValid()
		{
			return refCount > 0;	
		}
		
	};
	
	public class PlayerCache
	{
		/// <summary>
		/// Absolute expiry in Time.time seconds, reset on every BuildCache.
		/// </summary>
		public float lifetime;
		public ResourceCache head;
		public ResourceCache body;
		public ResourceCache face;
		public ResourceCache ornament;
		public ResourceCache pet;
		
		public List<ResourceCache> weapons = new List<ResourceCache>();
	}
	
	static public Dictionary<int, PlayerCache> playerCaches = new Dictionary<int, PlayerCache>();
	static public Dictionary<string, ResourceCache> resourceCaches = new Dictionary<string, ResourceCache>();
	static List<int> playerCachesToRemove = new List<int>();
	static List<string> resourceCachesToRemove = new List<string>();
	
	static public void ClearAll()
	{
		// Destroys every cached prefab and empties both dictionaries; player caches are dropped
		// without ReleaseCache, since their entries are gone too.
		foreach (var res in resourceCaches)
		{
			Object.Destroy(res.Value.prefab);
		}
		resourceCaches.Clear();
		playerCaches.Clear();
	}
	
	static public void ClearInvalidCaches()
	{
		var curTime = Time.time;
		// Removal is deferred to the key lists because changing a Dictionary inside its own
		// foreach throws.
		foreach (var cache in playerCaches)
		{
			if (curTime > cache.Value.lifetime)
			{
				ReleaseCache(cache.Value);
				playerCachesToRemove.Add(cache.Key);
			}
		}
		for (int i = 0; i < playerCachesToRemove.Count; ++i)
			playerCaches.Remove(playerCachesToRemove[i]);
		playerCachesToRemove.Clear();
		
		foreach (var cache in resourceCaches)
		{
			if (!cache.Value.IsValid())
			{
				cache.Value.prefab = null;
				resourceCachesToRemove.Add(cache.Key);
			}
		}
		for (int i = 0; i < resourceCachesToRemove.Count; ++i)
			resourceCaches.Remove(resourceCachesToRemove[i]);
		resourceCachesToRemove.Clear();
	}
	
	static public void RegisterCache(int playerID, CustomizationData data)
	{
		// Create if not exist
		if (!playerCaches.ContainsKey(playerID))
			playerCaches[playerID] = new PlayerCache();
		
		// Check if all resources match
		ReleaseCache(playerCaches[playerID]);
		// Re-registering with the same resources first drops each count, e.g. from 1 to 0, and
		// BuildCache raises it back to 1; the entry survives because removal happens only in
		// ClearInvalidCaches.
		BuildCache(playerCaches[playerID], data);
	}

	static public void UnregisterCache(int playerID)
	{
		if (playerCaches.ContainsKey(playerID))
		{
			ReleaseCache(playerCaches[playerID]);
			playerCaches.Remove(playerID);
		}
	}
	
	static public void BuildCache(PlayerCache cache, CustomizationData data)
	{
		cache.lifetime = Time.time + GameGlobalSettings.Instance.resourceOptions.resourceCacheLifetimeInSec;
		
		cache.head = BuildResourceCache(data.head.resName, data.head.prefab);
		cache.body = BuildResourceCache(data.body.resName, data.body.prefab);
		cache.face = BuildResourceCache(data.face.resName, data.face.prefab);
		cache.ornament = BuildResourceCache(data.ornament.resName, data.ornament.prefab);
		cache.pet = BuildResourceCache(data.pet.resName, data.pet.prefab);
		cache.weapons.Clear();
		
		foreach (var w in data.weapons)
		{
			var weapon = BuildResourceCache(w.resName, w.prefab);
			if (weapon != null)
				cache.weapons.Add(weapon);
		}
	}
	
	static ResourceCache BuildResourceCache(string resName, Object prefab)
	{
		// The prefab test uses Unity's object truthiness, so a destroyed prefab is treated like
		// null; when an entry already exists under this name, its stored prefab is kept and the
		// one passed in is ignored.
		if (string.IsNullOrEmpty(resName) || !prefab)
			return null;
		
		if (!resourceCaches.ContainsKey(resName))
		{
			resourceCaches[resName] = new ResourceCache { resName = resName, prefab = prefab };
		}
		return resourceCaches[resName].GetRef();
	}
	
	static public void ReleaseCache(PlayerCache cache)
	{
		if (cache.head != null)
		{
			cache.head.Release();
			cache.head = null;
		}
		if (cache.body != null)
		{
			cache.body.Release();
			cache.body = null;
		}
		if (cache.face != null)
		{
			cache.face.Release();
			cache.face = null;
		}
		if (cache.ornament != null)
		{
			cache.ornament.Release();
			cache.ornament = null;
		}
		if (cache.pet != null)
		{
			cache.pet.Release();
			cache.pet = null;
		}
		for (int i = 0; i < cache.weapons.Count; ++i)
		{
			cache.weapons[i].Release();
		}
		cache.weapons.Clear();
	}
	
	static public Object GetResourcePrefab(string resName)
	{
		if (resourceCaches.ContainsKey(resName))
			return resourceCaches[resName].prefab;
		
		return null;
	}
}
