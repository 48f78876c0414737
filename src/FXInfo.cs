/*
 * Pooled description of an effect that follows a root transform with position and rotation
 * offsets. Update places the target each call in Awalys mode, or only on the first call in Once
 * mode until OnEnterPool resets the flags.
 */
using UnityEngine;
using ZENVOVIO;

public class FXInfo : IPooledObject
{
	public enum FollowMode
	{
		None,
		Awalys,
		Once
	}

	public string name;
	public Transform root;
	public Vector3 position = Vector3.zero;
	public Vector3 rotation = Vector3.zero;
	public Vector3 scale = Vector3.one;
	public FollowMode posMode = FollowMode.Awalys;
	public FollowMode rotMode = FollowMode.Awalys;
	private bool posFollowed = false;
	private bool rotFollowed = false;

	public void OnEnterPool()
	{
	    name = string.Empty;
	    root = null;
	    position = Vector3.zero;
	    rotation = Vector3.zero;
	    scale = Vector3.one;
	    posMode = FollowMode.Awalys;
	    rotMode = FollowMode.Awalys;
	    posFollowed = false;
	    rotFollowed = false;
	}

	public bool Update(Transform target)
	{
		bool changed = false;
		// update position
		if (posMode == FollowMode.Awalys
			|| (posMode == FollowMode.Once && !posFollowed))
		{
			target.position = root.position;
			// Translate works in the target's own axes and runs before the rotation is updated
			// below, so the offset uses the rotation the target had on entry.
			target.Translate(position);
			posFollowed = true;
			changed |= true;
		}
		// update rotation
		if (rotMode == FollowMode.Awalys
			|| (rotMode == FollowMode.Once && !rotFollowed))
		{
			target.rotation = root.rotation;
			target.Rotate(rotation);
			rotFollowed = true;
			changed |= true;
		}
		return changed;
	}

	public bool IsValid()
	{
		return !string.IsNullOrEmpty(name);
	}

	public ResourceOwner GetOwner()
	{
		ResourceOwner owner = null;
		if (root != null)
		{
			// Searches root and its children first, then its ancestors; a null root gives null.
			owner = root.GetComponentInChildren<ResourceOwner>();
			if (owner == null)
			{
				owner = root.GetComponentInParent<ResourceOwner>();
			}
		}
		return owner;
	}
}
