/*
 * Lets Lua functions subscribe to and broadcast Messenger events with zero to three object
 * arguments. Each Lua function is wrapped in a typed C# delegate, and the wrapper is recorded per
 * event type in the static listeners map so that RemoveListener can later find the exact delegate
 * that Messenger holds. AddListener and RemoveListener must be paired through this class, because
 * removal looks the wrapper up by the Lua function. One-shot listeners are not recorded and
 * unsubscribe themselves.
 */
using UnityEngine;
using LuaInterface;
using System.Collections.Generic;

public static class MessengerLuaHelper {

	/// <summary>
	/// Record of one registration: the Lua function, the delegate given to Messenger, its argument
	/// count, and the optional Lua receiver table.
	/// </summary>
	private class ListenerContext {
		public LuaFunction luaFunction;
		public System.Delegate callback;
		public int numArgs;
		public LuaTable obj;
	}

	/// <summary>
	/// Event type to registrations, shared by all callers; a key is removed once its last
	/// registration goes.
	/// </summary>
	private static Dictionary<string, List<ListenerContext>> listeners = new Dictionary<string, List<ListenerContext>>();

	/// <summary>
	/// Returns false without adding when the same Lua function is already registered for this type,
	/// whatever receiver it was registered with, so callers must skip the Messenger subscription on
	/// false.
	/// </summary>
	private static bool AddListenerContext(string type, int numArgs, LuaFunction f, System.Delegate callback, LuaTable obj = null) {
		if (!listeners.ContainsKey (type)) {
			listeners[type] = new List<ListenerContext>();
		} else {
			ListenerContext old = listeners[type].Find((c) => c.luaFunction.Equals(f));
			if (old != null) {
				DebugEx.LogErrorFormatted("Duplicated listener for event: {0}, callstack: {1}", type, UtilEx.DumpLuaStack());
				return false;
			}
		}
		ListenerContext context = new ListenerContext();
		context.luaFunction = f;
		context.numArgs = numArgs;
		context.callback = callback;
		context.obj = obj;
		listeners[type].Add(context);
		return true;
	}

	private static ListenerContext GetListenerContext(string type, LuaFunction f) {
		if (!listeners.ContainsKey (type)) {
			return null;
		}
		foreach (ListenerContext context in listeners[type]) {
			if (context.luaFunction.Equals(f)) {
				return context;
			}
		}
		return null;
	}

	/// <summary>
	/// Broadcast overloads forward to Messenger with object-typed arguments, matching the
	/// object-typed callbacks built by AddListener.
	/// </summary>
	public static void Broadcast(string message) {
		Messenger.Broadcast (message);
	}

	public static void Broadcast(string message, object arg1) {
		Messenger.Broadcast<object>(message, arg1);
	}

	public static void Broadcast(string message, object arg1, object arg2) {
		Messenger.Broadcast<object, object>(message, arg1, arg2);
	}

	public static void Broadcast(string message, object arg1, object arg2, object arg3) {
		Messenger.Broadcast<object, object, object>(message, arg1, arg2, arg3);
	}

	/// <summary>
	/// The delegate type is chosen by numArgs so it matches the Broadcast overload that will fire
	/// it; a numArgs outside 0 to 3 registers nothing.
	/// </summary>
	public static void AddListener(string type, int numArgs, LuaFunction f) {
        if (numArgs == 0) {
            Callback callback = () => f.Call();
            if (AddListenerContext(type, numArgs, f, callback)) {
                 Messenger.AddListener(type, callback);
            }
        } else if (numArgs == 1) {
            Callback<object> callback = (t) => f.Call(t);
            if (AddListenerContext(type, numArgs, f, callback)) {
                Messenger.AddListener<object>(type, callback);
            }
        } else if (numArgs == 2) {
            Callback<object, object> callback = (a0, a1) => f.Call(a0, a1);
            if (AddListenerContext(type, numArgs, f, callback)) {
                Messenger.AddListener<object, object>(type, callback);
            }
        } else if (numArgs == 3) {
            Callback<object, object, object> callback = (a0, a1, a2) => f.Call(a0, a1, a2);
            if (AddListenerContext(type, numArgs, f, callback)) {
                Messenger.AddListener<object, object, object>(type, callback);
            }
        }
	}

	/// <summary>
	/// These wrappers are not recorded in listeners, so RemoveListener and
	/// RemoveListenersByReceiver cannot cancel them before they fire.
	/// </summary>
	public static void AddListenerOnce(string type, int numArgs, LuaFunction f) {
		if (numArgs == 0) {
			// The variable is declared before assignment so the lambda can pass itself to
			// RemoveListener; the removal runs before f so a re-broadcast from inside f does not
			// call it again.
			Callback callback = null;
			callback = () => {
				Messenger.RemoveListener(type, callback);
				f.Call();
			};
			Messenger.AddListener(type, callback);
		} else if (numArgs == 1) {
			Callback<object> callback = null;
			callback = (t) => {
				Messenger.RemoveListener<object>(type, callback);
				f.Call(t);
			};
			Messenger.AddListener<object>(type, callback);
		} else if (numArgs == 2) {
			Callback<object, object> callback = null;
			callback = (a0, a1) => {
				Messenger.RemoveListener<object, object>(type, callback);
				f.Call(a0, a1);
			};
			Messenger.AddListener<object, object>(type, callback);
		} else if (numArgs == 3) {
			Callback<object, object, object> callback = null;
			callback = (a0, a1, a2) => {
				Messenger.RemoveListener<object, object, object>(type, callback);
				f.Call(a0, a1, a2);
			};
			Messenger.AddListener<object, object, object>(type, callback);
		}
	}
    /// <summary>
    /// Same as the other AddListener, but the receiver table is passed to the Lua function as its
    /// first argument and stored so RemoveListenersByReceiver can find it.
    /// </summary>
    public static void AddListener(string type, int numArgs, LuaFunction f, LuaTable self) {
        if (numArgs == 0) {
            Callback callback = () => f.Call(self);
            if (AddListenerContext(type, numArgs, f, callback, self)) {
                Messenger.AddListener(type, callback);
            }
        } else if (numArgs == 1) {
            Callback<object> callback = (t) => f.Call(self, t);
            if (AddListenerContext(type, numArgs, f, callback, self)) {
                Messenger.AddListener<object>(type, callback);
            }
        } else if (numArgs == 2) {
            Callback<object, object> callback = (a0, a1) => f.Call(self, a0, a1);
            if (AddListenerContext(type, numArgs, f, callback, self)) {
                Messenger.AddListener<object, object>(type, callback);
            }
        } else if (numArgs == 3) {
			Callback<object, object, object> callback = (a0, a1, a2) => f.Call(self, a0, a1, a2);
            if (AddListenerContext(type, numArgs, f, callback, self)) {
                Messenger.AddListener<object, object, object>(type, callback);
            }

        }
    }

	/// <summary>
	/// An unknown type or function only logs a warning.
	/// </summary>
	public static void RemoveListener(string type, LuaFunction f) {
		ListenerContext context = GetListenerContext (type, f);
		if (context == null) {
		    DebugEx.LogWarningFormatted("Removing listener not registered! event={0}, lua stack:{1}", type, UtilEx.DumpLuaStack());
            return;
		}
		// The stored delegate is cast back to its typed form so the Messenger overload matching
		// the original subscription is used.
		switch (context.numArgs) {
		case 0:
			Messenger.RemoveListener(type, context.callback as Callback);
			break;
		case 1:
            Messenger.RemoveListener(type, context.callback as Callback<object>);
			break;
		case 2:
            Messenger.RemoveListener(type, context.callback as Callback<object, object>);
			break;
		case 3:
            Messenger.RemoveListener(type, context.callback as Callback<object, object, object>);
			break;
		}
		listeners [type].Remove (context);
		if (listeners [type].Count == 0) {
			listeners.Remove (type);
		}
	}

	/// <summary>
	/// Matching entries are gathered first and removed afterwards, because RemoveListener changes
	/// the listeners map and its lists, which would break the enumeration running over them.
	/// </summary>
	public static void RemoveListenersByReceiver(LuaTable o) {
		List<ListenerContext> contexts = new List<ListenerContext>();
		List<string> types = new List<string>();
		foreach (KeyValuePair<string, List<ListenerContext>> pair in listeners) {
			string type = pair.Key;
			List<ListenerContext> entries = pair.Value;

			foreach (ListenerContext context in entries) {
				// Only registrations made with a receiver table carry obj, so plain AddListener
				// registrations are never matched here.
				if(context.obj != null && context.obj.Equals(o)) {
					contexts.Add(context);
					types.Add(type);
				}
			}
		}
		for (int i = 0; i < contexts.Count; i++) {
			RemoveListener(types[i], contexts[i].luaFunction);
		}
		contexts.Clear();
		types.Clear();
	}
}
