/*
 * Static extension helpers for Unity transforms, GameObjects and components, SimpleJson JsonObject
 * and LuaTable value access, vectors, animations and delegates. Most helpers stand alone; the few
 * internal links are the Set methods routing through a private SetValue, the encrypted TryGetValue
 * overloads reusing the int and float ones, and ArrayFindIf iterating with ArrayEnumerator. The
 * value getters share one convention: strict versions log a warning and return a type default for
 * a missing key, Loosely versions return the default silently, and setters only overwrite keys
 * that already exist. Several LuaTable helpers call global Lua functions through
 * LuaScriptMgr.Instance, so they need a running Lua state with those functions defined.
 */
using LuaInterface;
using SimpleJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CommonExtern
{
	/// <summary>
	/// Appends every element of src to dest in order without clearing dest first; the constraint
	/// CurrentType : ExpectType lets each element be added as its base type, and dest must already
	/// be a list.
	/// </summary>
	public static void GetElements<CurrentType, ExpectType>(this List<CurrentType> src, ref List<ExpectType> dest)
		where CurrentType : ExpectType
	{
		for (int i = 0, imax = src.Count; i < imax; ++i)
		{
			dest.Add(src[i]);
		}
	}

	/// <summary>
	/// Linear scan that treats CompareTo returning 0 as a match, so equality follows the type's
	/// ordering rather than Equals; an empty array gives false.
	/// </summary>
	public static bool Contains<T>(this T[] arr, T e) where T : IComparable<T>
	{
		foreach (var ele in arr)
		{
			if (ele.CompareTo(e) == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses UnityEngine.Object's == overload, so a destroyed object in the array also matches a
	/// null e.
	/// </summary>
	public static bool ContainsObject<T>(this T[] arr, T e) where T : UnityEngine.Object
	{
		foreach (var ele in arr)
		{
			if (ele == e)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// range is enumerated after Clear, so a lazy sequence built over this same list would see it
	/// empty and leave the list empty.
	/// </summary>
	public static void Refill<T>(this List<T> collection, IEnumerable<T> range)
	{
		collection.Clear();
		collection.AddRange(range);
	}

	public static Vector3 GetLocalPositionByWorld(this Transform self)
	{
		return self.worldToLocalMatrix * self.position;
	}

	/// <summary>
	/// Position and rotation are copied in world space, while scale is copied as localScale rather
	/// than world scale.
	/// </summary>
	public static void CopyFrom(this Transform self, Transform other, bool ignoreScale = false)
	{
		self.position = other.position;
		self.rotation = other.rotation;
		if (!ignoreScale)
		{
			self.localScale = other.localScale;
		}
	}

	/// <summary>
	/// Setting parent keeps the world pose, so the local pose is reset afterwards to snap self onto
	/// the parent's origin and orientation; with ignoreScale the local scale computed during
	/// reparenting is kept.
	/// </summary>
	public static void AttachToParent(this Transform self, Transform parent, bool ignoreScale = false)
	{
		self.parent = parent;
		self.localPosition = Vector3.zero;
		self.localRotation = Quaternion.identity;
		if (!ignoreScale)
		{
			self.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Calls call on tra and then on each direct child, one level deep; grandchildren are not
	/// visited, and a null tra or call does nothing.
	/// </summary>
	public static void IterationCall(this Transform tra, Action<Transform> call)
	{
		if (tra != null && call != null)
		{
			call(tra);

			var childCount = tra.childCount;
			for (int i = 0; i < childCount; ++i)
			{
				var child = tra.GetChild(i);
				if (child != null)
				{
					call(child);
				}
			}
		}
	}

	/// <summary>
	/// Searches depth-first by exact name starting at obj itself, so obj is returned when its own
	/// name matches.
	/// </summary>
	public static GameObject FindChild(this GameObject obj, string name)
	{
		if (obj == null)
			return null;
		Transform tr = find(obj.transform, name);
		if (tr != null)
		{
			return tr.gameObject;
		}
        return null;
	}

    /// <summary>
    /// Checks the node before its children and searches child i completely before child i+1, so a
    /// match deep under child 0 wins over a direct child 1 with the same name.
    /// </summary>
    private static Transform find(Transform tr, string name)
    {
        if (tr.name == name)
        {
            return tr;
        }
        int count = tr.childCount;
        for (int i = 0; i < count; ++i)
        {
            Transform child = tr.GetChild(i);
            if (child != null)
            {
                Transform next = find(child, name);
                if (next != null)
                {
                    return next;
                }
            }
        }
        return null;
    }

	/// <summary>
	/// True only for boxed built-in numeric types; null, char, bool and numeric strings such as
	/// "12" give false.
	/// </summary>
	public static bool IsNumeric(this object value)
	{
		if (value is sbyte
			|| value is short
			|| value is int
			|| value is long
			|| value is byte
			|| value is ushort
			|| value is uint
			|| value is ulong
			|| value is decimal
			|| value is double
			|| value is float)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Blocks the calling thread, polling isDone in a loop until the request ends, then reports
	/// success as an empty error string.
	/// </summary>
	public static bool LoadWWWSync(this WWW www)
	{
		byte[] bytes = null;
		while (!www.isDone)
		{
			bytes = www.bytes;
		}

		return string.IsNullOrEmpty(www.error);
	}

	/// <summary>
	/// Copies length bytes from start into a new array and decodes them with enc; start 2 and
	/// length 3 on a 6-byte buffer decodes bytes 2 to 4, and a range past the end makes Array.Copy
	/// throw.
	/// </summary>
	public static string GetSubString(this byte[] srcbytes, int start, int length, System.Text.Encoding enc)
	{
		byte[] subbyte = new byte[length];
		Array.Copy(srcbytes, start, subbyte, 0, length);
		return enc.GetString(subbyte);
	}

	/// <summary>
	/// Sums localPosition of tra and every ancestor except the topmost; with tra at (1,0,0), parent
	/// at (2,0,0) and root at (5,0,0) the loop adds the parent, finds the root has no parent,
	/// stops, and returns (3,0,0). Ancestor rotations and scales are not applied.
	/// </summary>
	public static Vector3 GetScreenPos(this Transform tra)
	{
		Vector3 pos = tra.localPosition;
		Transform parent = tra.parent;
		while (parent != null)
		{
			Transform next = parent.parent;
			if (next != null)
			{
				pos += parent.localPosition;
				parent = next;
			}
			else
			{
				break;
			}
		}
		return pos;
	}

	public static void SetLayerIncludeChildren(this GameObject go, int layer)
	{
		// The true argument includes inactive descendants, and the result also contains go's own
		// transform.
		var trans = go.transform.GetComponentsInChildren<Transform>(true);
		foreach (var tran in trans)
		{
			tran.gameObject.layer = layer;
		}
	}

	public static void EnableCompoenent<T>(this GameObject go) where T : MonoBehaviour
	{
		T comp = go.GetComponent<T>();
		// The implicit bool test is false for a missing or destroyed component, so nothing happens
		// in either case.
		if (comp)
		{
			comp.enabled = true;
		}
	}

	public static void DisableCompoenent<T>(this GameObject go) where T : MonoBehaviour
	{
		T comp = go.GetComponent<T>();
		if (comp)
		{
			comp.enabled = false;
		}
	}

	/// <summary>
	/// Returns the existing T when there is one, so repeated calls never add a second copy.
	/// </summary>
	public static T AddComponentSafe<T>(this GameObject go) where T : Component
	{
		T oldComponent = go.GetComponent<T>();
		if (oldComponent == null)
		{
			return go.AddComponent<T>();
		}
		else
		{
			return oldComponent;
		}
	}

	/// <summary>
	/// Only the first T found is destroyed, and Unity carries out Destroy after the current update,
	/// so the component can still be found later in this frame.
	/// </summary>
	public static void DestroyComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp)
		{
			UnityEngine.Object.Destroy(comp);
		}
	}

	/// <summary>
	/// Reads the first collider on go or its children: CharacterController and SphereCollider give
	/// radius, BoxCollider gives the length of its size diagonal, and any other collider gives 0. A
	/// sphere of radius 0.5 with localScale.x 2 returns 1; a box of size (2,2,1) with scale 1
	/// returns 3.
	/// </summary>
	public static float GetColliderRadius(this GameObject go)
	{
		float r = 0f;
		Collider col = go.GetComponentInChildren<Collider>();
		if (col != null)
		{
			if (col is CharacterController)
			{
				r = ((CharacterController)col).radius;
			}
			else if (col is SphereCollider)
			{
				r = ((SphereCollider)col).radius;
			}
			else if (col is BoxCollider)
			{
				r = ((BoxCollider)col).size.magnitude;
			}
			// Only the x component of the collider's own localScale is used; parent scales are not
			// included.
			r *= col.transform.localScale.x;
		}
		return r;
	}

	/// <summary>
	/// Returns the first element of the array Unity gives, or null when none exists;
	/// includeInactive decides whether inactive objects are searched. The parent version below
	/// works the same way upward.
	/// </summary>
	public static T GetComponentInChildren<T>(this GameObject go, bool includeInactive) where T : Component
	{
		T[] ts = go.GetComponentsInChildren<T>(includeInactive);
		if (ts.Length > 0)
		{
			return ts[0];
		}
		return null;
	}

	public static T GetComponentInParent<T>(this GameObject go, bool includeInactive) where T : Component
	{
		T[] ts = go.GetComponentsInParent<T>(includeInactive);
		if (ts.Length > 0)
		{
			return ts[0];
		}
		return null;
	}

	/***************** JsonObject *****************/

	public static void SetString(this JsonObject jo, string key, string value)
	{
		jo.SetValue(key, value);
	}

	/// <summary>
	/// Strict JsonObject getters log a warning and return a default (empty string, 0, false or 0f)
	/// for a missing key; a present key holding null gives an empty string through
	/// Convert.ToString.
	/// </summary>
	public static string GetString(this JsonObject jo, string key)
	{
		if (jo.ContainsKey(key))
		{
			return Convert.ToString(jo[key]);
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
			return string.Empty;
		}
	}

	public static void SetInt(this JsonObject jo, string key, int value)
	{
		jo.SetValue(key, value);
	}

	/// <summary>
	/// Convert.ToInt32 rounds a fractional double half to even, so 2.5 reads as 2 and 3.5 as 4; a
	/// non-numeric string throws FormatException.
	/// </summary>
	public static int GetInt(this JsonObject jo, string key)
	{
		if (jo.ContainsKey(key))
		{
			return Convert.ToInt32(jo[key]);
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
			return 0;
		}
	}

	/// <summary>
	/// Same conversion as GetInt, but a missing key returns 0 without a warning.
	/// </summary>
	public static int GetIntLoosely(this JsonObject jo, string key)
	{
		if (jo.ContainsKey(key))
		{
			return Convert.ToInt32(jo[key]);
		}
		else
		{
			return 0;
		}
	}

	public static bool GetBoolean(this JsonObject jo, string key)
	{
		if (jo.ContainsKey(key))
		{
			return Convert.ToBoolean(jo[key]);
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
			return false;
		}
	}

	public static void SetFloat(this JsonObject jo, string key, float value)
	{
		jo.SetValue(key, value);
	}

	public static float GetFloat(this JsonObject jo, string key)
	{
		if (jo.ContainsKey(key))
		{
			return Convert.ToSingle(jo[key]);
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
			return 0f;
		}
	}

	public static float GetFloatLoosely(this JsonObject jo, string key)
	{
		if (jo.ContainsKey(key))
		{
			return Convert.ToSingle(jo[key]);
		}
		else
		{
			return 0f;
		}
	}

	/// <summary>
	/// Only overwrites keys that already exist; a missing key is logged and not added, so every
	/// JsonObject Set call needs the key present beforehand.
	/// </summary>
	private static void SetValue<T>(this JsonObject jo, string key, T value)
	{
		if (jo.ContainsKey(key))
		{
			jo[key] = value;
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
		}
	}

	/// <summary>
	/// Applies convertor to each element in index order; an empty array gives an empty list.
	/// </summary>
	public static List<T> ToList<T>(this JsonArray arr, Func<object, T> convertor)
	{
		List<T> list = new List<T>();
		for (int i = 0; i < arr.Count; ++i)
		{
			list.Add(convertor(arr[i]));
		}
		return list;
	}

	/***************** Vector3 *****************/
	public static Vector3 ClearY(this Vector3 vec)
	{
		// vec is a copy of the caller's struct, so the caller's vector stays unchanged and the
		// flattened copy is returned.
		vec.y = 0f;
		return vec;
	}

	/// <summary>
	/// (3,7,4) flattens to (3,0,4) and normalizes to (0.6,0,0.8); (0,5,0) flattens to zero, which
	/// has no direction.
	/// </summary>
	public static Vector3 ClearYAndNormalize(this Vector3 vec)
	{
		vec.y = 0f;
		// return Vector3.forward if the vector is zero.
		if (vec == Vector3.zero)
		{
			return Vector3.forward;
		}
		return vec.normalized;
	}

	/// <summary>
	/// Rotates by angle degrees around world up; in Unity's left-handed axes 90 turns (0,0,1) into
	/// (1,0,0), clockwise seen from above.
	/// </summary>
	public static Vector3 RotateByUp(this Vector3 vec, float angle)
	{
		return Quaternion.AngleAxis(angle, Vector3.up) * vec;
	}

	/***************** Animation *****************/

	public static int GetCurrentAnimationFrame(this Animation anim, string animationName)
	{
		// An unknown state name gives 0; otherwise elapsed time times the clip frame rate is
		// floored, so 1.25 s at 30 fps gives 37.5 and reads frame 37.
		AnimationState state = anim[animationName];
		if (state != null)
		{
			return Mathf.FloorToInt(state.time * state.clip.frameRate);
		}
		else
		{
			return 0;
		}
	}

	/***************** LuaTable *****************/

	public static bool ContainsKey(this LuaTable t, string key)
	{
		// A Lua table cannot hold nil, so a null lookup means the key is absent.
		return t[key] != null;
	}
	
	/// <summary>
	/// The TryGetValue overloads share one pattern: a null lookup sets the type's default and
	/// returns false, otherwise the value is converted and true is returned; a value Convert cannot
	/// handle throws.
	/// </summary>
	public static bool TryGetValue(this LuaTable t, string key, out int val)
	{
		object obj = t[key];
		if (obj != null)
		{
			val = Convert.ToInt32(obj);
			return true;
		}
		else
		{
			val = 0;
			return false;
		}
	}

	public static bool TryGetValue(this LuaTable t, string key, out string val)
	{
		object obj = t[key];
		if (obj != null)
		{
			val = Convert.ToString(obj);
			return true;
		}
		else
		{
			val = string.Empty;
			return false;
		}
	}

	public static bool TryGetValue(this LuaTable t, string key, out float val)
	{
		object obj = t[key];
		if (obj != null)
		{
			val = Convert.ToSingle(obj);
			return true;
		}
		else
		{
			val = 0f;
			return false;
		}
	}

	public static bool TryGetValue(this LuaTable t, string key, out bool val)
	{
		object obj = t[key];
		if (obj != null)
		{
			val = Convert.ToBoolean(obj);
			return true;
		}
		else
		{
			val = false;
			return false;
		}
	}

	/// <summary>
	/// Returns true even when the value is not a table, in which case the as cast leaves val null.
	/// </summary>
	public static bool TryGetValue(this LuaTable t, string key, out LuaTable val)
	{
		object obj = t[key];
		if (obj != null)
		{
			val = obj as LuaTable;
			return true;
		}
		else
		{
			val = null;
			return false;
		}
	}

    /// <summary>
    /// Reads through the int overload and converts the result to EncryptedInt; the EncryptedFloat
    /// version below does the same through the float overload.
    /// </summary>
    public static bool TryGetValue(this LuaTable t, string key, out EncryptedInt val)
    {
        int intVal;
        if(TryGetValue(t, key, out intVal))
        {
            val = intVal;
            return true;
        }
        else
        {
            val = 0;
            return false;
        }
    }

    public static bool TryGetValue(this LuaTable t, string key, out EncryptedFloat val)
    {
        float floatVal;
        if (TryGetValue(t, key, out floatVal))
        {
            val = floatVal;
            return true;
        }
        else
        {
            val = 0;
            return false;
        }
    }

	/// <summary>
	/// InvariantCulture keeps a number such as 1.5 written with a dot whatever the device locale,
	/// unlike the JsonObject GetString, which uses the current culture.
	/// </summary>
	public static string GetString(this LuaTable jo, string key)
	{
		object objVal = jo[key];
		if (objVal != null)
		{
			return Convert.ToString(objVal, System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
			return string.Empty;
		}
	}

	public static string GetStringLoosely(this LuaTable jo, string key)
	{
		object objVal = jo[key];
		if (objVal != null)
		{
			return Convert.ToString(objVal, System.Globalization.CultureInfo.InvariantCulture);
		}
		else
		{
			return string.Empty;
		}
	}
	
	public static int GetInt(this LuaTable jo, string key)
	{
		object objVal = jo[key];
		if (objVal != null)
		{
			return Convert.ToInt32(objVal);
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
			return 0;
		}
	}

	public static int GetIntLoosely(this LuaTable jo, string key)
	{
		object objVal = jo[key];
		if (objVal != null)
		{
			return Convert.ToInt32(objVal);
		}
		else
		{
			return 0;
		}
	}

	public static float GetFloat(this LuaTable jo, string key)
	{
		object objVal = jo[key];
		if (objVal != null)
		{
			return Convert.ToSingle(objVal);
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
			return 0f;
		}
	}

	public static float GetFloatLoosely(this LuaTable jo, string key)
	{
		object objVal = jo[key];
		if (objVal != null)
		{
			return Convert.ToSingle(objVal);
		}
		else
		{
			return 0f;
		}
	}

	public static bool GetBoolean(this LuaTable jo, string key)
	{
		object objVal = jo[key];
		if (objVal != null)
		{
			return Convert.ToBoolean(objVal);
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
			return false;
		}
	}

	public static bool GetBooleanLoosely(this LuaTable jo, string key)
	{
		object objVal = jo[key];
		if (objVal != null)
		{
			return Convert.ToBoolean(objVal);
		}
		else
		{
			return false;
		}
	}

	public static void SetFloat(this LuaTable jo, string key, float value)
	{
		jo.SetValue(key, value);
	}

	/// <summary>
	/// As with the JsonObject version, only keys already holding a value are overwritten; absent
	/// keys are logged, not created.
	/// </summary>
	private static void SetValue<T>(this LuaTable jo, string key, T value)
	{
		object objVal = jo[key];
		if (objVal != null)
		{
			jo[key] = value;
		}
		else
		{
			DebugEx.LogWarningFormatted("Cannot find the key [{0}] in the json object [{1}]", key, jo);
		}
	}

	/// <summary>
	/// Calls the global Lua function jsonEncode and takes its first return value, which becomes
	/// null if it is not a string. The three helpers below follow the same pattern with jsonDecode,
	/// deepcopy and valueToString, so all need those functions loaded in the Lua state.
	/// </summary>
	public static string ToJson(this LuaTable t)
	{
		object[] ret = LuaScriptMgr.Instance.CallLuaFunction("jsonEncode", t);
		return ret[0] as string;
	}

	public static LuaTable ToLuaTable(this string s)
	{
		object[] ret = LuaScriptMgr.Instance.CallLuaFunction("jsonDecode", s);
		return ret[0] as LuaTable;
	}

	public static LuaTable DeepCopy(this LuaTable src)
	{
		object[] result = LuaScriptMgr.Instance.CallLuaFunction("deepcopy", src);
		return result[0] as LuaTable;
	}

	public static string DumpToString(this LuaTable t)
	{
		object[] ret = LuaScriptMgr.Instance.CallLuaFunction("valueToString", t);
		return ret[0] as string;
	}

	public static ArrayEnumerator<T> GetArrayEnumerator<T>(this LuaTable t)
	{
		return new ArrayEnumerator<T>(t);
	}

	/// <summary>
	/// Implements no interface; its public GetEnumerator is enough for foreach to iterate it by
	/// pattern.
	/// </summary>
	public class ArrayEnumerator<T>
	{
		private LuaTable table;

		public ArrayEnumerator(LuaTable t)
		{
			this.table = t;
		}

		public System.Collections.Generic.IEnumerator<T> GetEnumerator()
		{
			// Pushes the table, reads its Lua length, then pops it to leave the Lua stack
			// balanced. The iterator body starts on the first MoveNext, so the count is taken then
			// and stays fixed for the whole loop.
			IntPtr L = LuaScriptMgr.Instance.lua.L;
			table.push(L);
			int cnt = LuaDLL.lua_objlen(L, -1);
			LuaDLL.lua_pop(L, 1);
			int idx = 1;
			while (idx <= cnt)
			{
				// Casting idx to object selects the object-keyed indexer so lookups use integer
				// keys 1 to cnt; the cast to T throws if an element has another type.
				yield return (T)table[(object)idx];
				++idx;
			}
		}
	}

	/// <summary>
	/// Returns the first element f accepts, or default(T) when none does, which cannot be told
	/// apart from a match equal to default(T).
	/// </summary>
	public static T ArrayFindIf<T>(this LuaTable t, Predicate<T> f)
	{
		foreach (var arr in t.GetArrayEnumerator<T>())
		{
			if (f(arr))
			{
				return arr;
			}
		}
		return default(T);
	}

	/***************** Delegates *****************/
	public static void SafeCall(this System.Action act)
	{
		// A null delegate is skipped without error; the generic overloads below behave the same.
		if (act != null)
		{
			act();
		}
	}

	public static void SafeCall<T>(this System.Action<T> act, T arg)
	{
		if (act != null)
		{
			act(arg);
		}
	}

	public static void SafeCall<T1, T2>(this System.Action<T1, T2> act, T1 arg1, T2 arg2)
	{
		if (act != null)
		{
			act(arg1, arg2);
		}
	}

	/***************** Animation *****************/
	public static void Extend(this Animation self, Animation other, bool syncDefaultClip)
	{
		// The default clip is copied only on request; each state of other that has a clip is added
		// to self under that clip's name, and self's existing clips stay.
		if (syncDefaultClip)
		{
			self.clip = other.clip;
		}
		// sync all animation states
		foreach (AnimationState state in other)
		{
			if (state != null && state.clip != null)
			{
                self.AddClip(state.clip, state.clip.name);
			}
		}
	}
}
