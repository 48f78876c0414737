/*
 * Exposes GameMainCamera to Lua scripts. Register collects method bindings and property accessors
 * and passes both to LuaScriptMgr.RegisterLib under the Lua name "GameMainCamera", together with
 * the Singleton<GameMainCamera> type. Each binding is a static callback that reads its arguments
 * from the Lua stack by position, with the camera object itself at index 1. It converts them to C#
 * types, calls the matching GameMainCamera member and returns the number of values it pushed back
 * to Lua. The property getters and setters share one guard that raises a Lua error when index 1
 * does not resolve to a camera object.
 */
using System;
using LuaInterface;

public class GameMainCameraWrap {
	/// <summary>
	/// Cached once per type load and pushed unchanged by GetClassType on every call.
	/// </summary>
	private static Type classType = typeof(GameMainCamera);

	public static void Register(IntPtr L) {
		// Each entry pairs the name Lua scripts call with its static callback; "New" is served by
		// _CreateGameMainCamera rather than by a method of the same name.
		LuaMethod[] regs = new LuaMethod[]{
			new LuaMethod("SetCamera", SetCamera),
			new LuaMethod("SetFollowTarget", SetFollowTarget),
			new LuaMethod("EnableZoom", EnableZoom),
			new LuaMethod("EnableBlur", EnableBlur),
			new LuaMethod("Shake", Shake),
			new LuaMethod("LateUpdate", LateUpdate),
			new LuaMethod("StartFreeMoveByPath", StartFreeMoveByPath),
			new LuaMethod("StartFreeMove", StartFreeMove),
			new LuaMethod("StopFreeMove", StopFreeMove),
			new LuaMethod("SetEnabled", SetEnabled),
			new LuaMethod("RecoverFrom", RecoverFrom),
			new LuaMethod("ResetToInitPosition", ResetToInitPosition),
			new LuaMethod("Rotate2D", Rotate2D),
			new LuaMethod("EnableFreeCamera", EnableFreeCamera),
			new LuaMethod("SetRenderTarget", SetRenderTarget),
			new LuaMethod("New", _CreateGameMainCamera),
			new LuaMethod("GetClassType", GetClassType),
		};

		// A null setter makes the field read-only from Lua, so camera, lockZoom, isInFreeMoveMode
		// and isValid can only be read, while forcedFollowTarget and enableSmoothing can also be
		// assigned.
		LuaField[] fields = new LuaField[]{
			new LuaField("forcedFollowTarget", get_forcedFollowTarget, set_forcedFollowTarget),
			new LuaField("camera", get_camera, null),
			new LuaField("enableSmoothing", get_enableSmoothing, set_enableSmoothing),
			new LuaField("lockZoom", get_lockZoom, null),
			new LuaField("isInFreeMoveMode", get_isInFreeMoveMode, null),
			new LuaField("isValid", get_isValid, null),
		};

		// Must run against a live Lua state before any script touches GameMainCamera, since the
		// name is only resolvable after this call.
		LuaScriptMgr.RegisterLib(L, "GameMainCamera", typeof(GameMainCamera), regs, fields, typeof(Singleton<GameMainCamera>));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateGameMainCamera(IntPtr L) {
		// lua_gettop gives the number of values on the stack, which for a freshly called function
		// equals the argument count.
		int count = LuaDLL.lua_gettop(L);

		// Only a call with no arguments constructs: GameMainCamera.New() pushes one object and
		// returns 1, while GameMainCamera.New(x) sees count 1 and raises an error.
		if (count == 0) {
			GameMainCamera obj = new GameMainCamera();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else {
			// luaL_error raises a Lua error and does not return normally, so the return 0 below
			// just gives every C# path a value.
			LuaDLL.luaL_error(L, "invalid arguments to method: GameMainCamera.New");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L) {
		// Pushes the System.Type itself, letting scripts hand it to C# APIs that expect a Type.
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_forcedFollowTarget(IntPtr L) {
		// Index 1 is the value being indexed from Lua; GetLuaObject maps it back to the C# object
		// it wraps.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		GameMainCamera obj = (GameMainCamera)o;

		// A null result has two causes, told apart by the Lua type: a plain table that is not a
		// wrapped object gets "unknown member name", and any other value, typically nil, gets the
		// "nil value" message.
		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE) {
				LuaDLL.luaL_error(L, "unknown member name forcedFollowTarget");
			}
			else {
				LuaDLL.luaL_error(L, "attempt to index forcedFollowTarget on a nil value");
			}
		}

		// Reached only with a non-null obj, because both error branches above leave the function
		// through luaL_error.
		LuaScriptMgr.Push(L, obj.forcedFollowTarget);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_camera(IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		GameMainCamera obj = (GameMainCamera)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE) {
				LuaDLL.luaL_error(L, "unknown member name camera");
			}
			else {
				LuaDLL.luaL_error(L, "attempt to index camera on a nil value");
			}
		}

		// The same guard pattern repeats in every accessor below, with only the member name
		// changed in the messages.
		LuaScriptMgr.Push(L, obj.camera);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_enableSmoothing(IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		GameMainCamera obj = (GameMainCamera)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE) {
				LuaDLL.luaL_error(L, "unknown member name enableSmoothing");
			}
			else {
				LuaDLL.luaL_error(L, "attempt to index enableSmoothing on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.enableSmoothing);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_lockZoom(IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		GameMainCamera obj = (GameMainCamera)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE) {
				LuaDLL.luaL_error(L, "unknown member name lockZoom");
			}
			else {
				LuaDLL.luaL_error(L, "attempt to index lockZoom on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.lockZoom);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isInFreeMoveMode(IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		GameMainCamera obj = (GameMainCamera)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE) {
				LuaDLL.luaL_error(L, "unknown member name isInFreeMoveMode");
			}
			else {
				LuaDLL.luaL_error(L, "attempt to index isInFreeMoveMode on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.isInFreeMoveMode);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_isValid(IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		GameMainCamera obj = (GameMainCamera)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE) {
				LuaDLL.luaL_error(L, "unknown member name isValid");
			}
			else {
				LuaDLL.luaL_error(L, "attempt to index isValid on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.isValid);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_forcedFollowTarget(IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		GameMainCamera obj = (GameMainCamera)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE) {
				LuaDLL.luaL_error(L, "unknown member name forcedFollowTarget");
			}
			else {
				LuaDLL.luaL_error(L, "attempt to index forcedFollowTarget on a nil value");
			}
		}

		// The assigned value is read from index 3, not 2, and converted to a Transform before the
		// assignment.
		obj.forcedFollowTarget = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_enableSmoothing(IntPtr L) {
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		GameMainCamera obj = (GameMainCamera)o;

		if (obj == null) {
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE) {
				LuaDLL.luaL_error(L, "unknown member name enableSmoothing");
			}
			else {
				LuaDLL.luaL_error(L, "attempt to index enableSmoothing on a nil value");
			}
		}

		// Same layout as set_forcedFollowTarget: object at index 1, new value at index 3.
		obj.enableSmoothing = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCamera(IntPtr L) {
		// Three stack slots means the object plus two arguments, so scripts call it with colon
		// syntax, as in cam:SetCamera(c, t).
		LuaScriptMgr.CheckArgsCount(L, 3);
		// GetNetObjectSelf resolves index 1 as the instance, checked against the name
		// "GameMainCamera".
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		UnityEngine.Camera arg0 = (UnityEngine.Camera)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Camera));
		UnityEngine.Transform arg1 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
		obj.SetCamera(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetFollowTarget(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		obj.SetFollowTarget(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableZoom(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.EnableZoom(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableBlur(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.EnableBlur(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Shake(IntPtr L) {
		// A count of 1 means the call takes no arguments beyond the object itself.
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		obj.Shake();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LateUpdate(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		// Runs the camera's LateUpdate only when a script calls it.
		obj.LateUpdate();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StartFreeMoveByPath(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 4);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		// The path is passed through as a string.
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// Lua numbers arrive as double and are narrowed to float here, so a value such as 0.1
		// loses precision.
		float arg1 = (float)LuaScriptMgr.GetNumber(L, 3);
		bool arg2 = LuaScriptMgr.GetBoolean(L, 4);
		obj.StartFreeMoveByPath(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StartFreeMove(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 4);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		// Same argument shape as StartFreeMoveByPath, except that the target is a Transform
		// instead of a path string.
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		float arg1 = (float)LuaScriptMgr.GetNumber(L, 3);
		bool arg2 = LuaScriptMgr.GetBoolean(L, 4);
		obj.StartFreeMove(arg0, arg1, arg2);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int StopFreeMove(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		// The single number after the object is narrowed from double to float before StopFreeMove
		// receives it.
		float arg0 = (float)LuaScriptMgr.GetNumber(L, 2);
		obj.StopFreeMove(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetEnabled(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.SetEnabled(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RecoverFrom(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 3);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		// The callback at index 3 can be either a Lua function or a .NET Action, and each form is
		// converted in its own branch.
		Action arg1 = null;
		LuaTypes funcType3 = LuaDLL.lua_type(L, 3);

		if (funcType3 != LuaTypes.LUA_TFUNCTION) {
			// For any non-function value, index 3 is fetched as an existing Action object.
			arg1 = (Action)LuaScriptMgr.GetNetObject(L, 3, typeof(Action));
		} else {
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 3);
			// A Lua function is wrapped in a closure that calls it with no arguments whenever
			// RecoverFrom invokes the Action, so the LuaFunction reference lives as long as the
			// delegate.
			arg1 = () => {
				func.Call();
			};
		}

		obj.RecoverFrom(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ResetToInitPosition(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		obj.ResetToInitPosition();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Rotate2D(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		// GetVector2 converts the value at index 2 into a UnityEngine.Vector2.
		UnityEngine.Vector2 arg0 = LuaScriptMgr.GetVector2(L, 2);
		obj.Rotate2D(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableFreeCamera(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		// Same shape as EnableZoom and SetEnabled: one boolean after the object.
		bool arg0 = LuaScriptMgr.GetBoolean(L, 2);
		obj.EnableFreeCamera(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetRenderTarget(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameMainCamera obj = (GameMainCamera)LuaScriptMgr.GetNetObjectSelf(L, 1, "GameMainCamera");
		// The value at index 2 must resolve to a RenderTexture, which is converted before
		// SetRenderTarget is called.
		UnityEngine.RenderTexture arg0 = (UnityEngine.RenderTexture)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.RenderTexture));
		obj.SetRenderTarget(arg0);
		return 0;
	}
}
