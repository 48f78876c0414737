/*
 * Exposes static UILuaHelper methods to Lua scripts through the LuaInterface binding layer.
 * Register builds a table that pairs Lua-visible names with static callbacks, adds one field, and
 * passes both to LuaScriptMgr.RegisterLib under the global name "UILuaHelper". Most callbacks
 * follow the same Lua C function contract: read arguments from the Lua stack by 1-based index,
 * convert them to C# types, call the matching UILuaHelper method, push any result, and return how
 * many values were pushed. Fixed-arity wrappers check their argument count with CheckArgsCount.
 * PlaySound, StopMusic, PlayUIFX and BuildScreenShotImageBytes are overloaded, so they choose a
 * branch from the stack height that lua_gettop returns. The only state kept here is the cached
 * classType.
 */
using System;
using UnityEngine;
using LuaInterface;

public class UILuaHelperWrap {
	/// <summary>
	/// Cached once and pushed by GetClassType, so Lua receives the same Type object on every call.
	/// </summary>
	private static Type classType = typeof(UILuaHelper);

	/// <summary>
	/// Call this with a live Lua state before any script uses UILuaHelper. The string in each
	/// LuaMethod is the name scripts call, so renaming a string changes the Lua API even if the C#
	/// method keeps its name.
	/// </summary>
	public static void Register(IntPtr L) {
		// The "New" entry points at _CreateUILuaHelper, which raises a Lua error, so scripts can
		// only use the static functions and cannot create instances.
		LuaMethod[] regs = new LuaMethod[]{
			new LuaMethod("VoidDelegate", VoidDelegate),
			new LuaMethod("BoolDelegate", BoolDelegate),
			new LuaMethod("FloatDelegate", FloatDelegate),
			new LuaMethod("VectorDelegate", VectorDelegate),
			new LuaMethod("ObjectDelegate", ObjectDelegate),
			new LuaMethod("KeyCodeDelegate", KeyCodeDelegate),
			new LuaMethod("AttachExtraInfo", AttachExtraInfo),
			new LuaMethod("GetExtraInfo", GetExtraInfo),
			new LuaMethod("OnTweenFinished", OnTweenFinished),
			new LuaMethod("SetTweenMethod", SetTweenMethod),
			new LuaMethod("OnScrollViewDragFinished", OnScrollViewDragFinished),
			new LuaMethod("OnInputSubmit", OnInputSubmit),
			new LuaMethod("GetLabelUrl", GetLabelUrl),
			new LuaMethod("GetChildrenByNamePrefix", GetChildrenByNamePrefix),
			new LuaMethod("PlaySound", PlaySound),
			new LuaMethod("StopSound", StopSound),
			new LuaMethod("StopAllSound", StopAllSound),
			new LuaMethod("StopMusic", StopMusic),
			new LuaMethod("PlayMusic", PlayMusic),
			new LuaMethod("PlayUIFX", PlayUIFX),
			new LuaMethod("StopUIFX", StopUIFX),
			new LuaMethod("PlayAnimation", PlayAnimation),
			new LuaMethod("AddHUDChild", AddHUDChild),
			new LuaMethod("GetUIObjectLocalPosition", GetUIObjectLocalPosition),
			new LuaMethod("MatrixMultiplyVector", MatrixMultiplyVector),
			new LuaMethod("Reposition", Reposition),
			new LuaMethod("CreateRenderTexture", CreateRenderTexture),
			new LuaMethod("ReleaseRenderTexture", ReleaseRenderTexture),
			new LuaMethod("BuildScreenShotImageBytes", BuildScreenShotImageBytes),
			new LuaMethod("PickPlayer", PickPlayer),
			new LuaMethod("SyncTransform", SyncTransform),
			new LuaMethod("SyncLayer", SyncLayer),
			new LuaMethod("AttachToParent", AttachToParent),
			new LuaMethod("AddFollower", AddFollower),
			new LuaMethod("DisableFollower", DisableFollower),
			new LuaMethod("SetAnchor", SetAnchor),
			new LuaMethod("EnableAnimators", EnableAnimators),
			new LuaMethod("SetGraySingle", SetGraySingle),
			new LuaMethod("SetGray", SetGray),
			new LuaMethod("ToggleMaterialSwitcher", ToggleMaterialSwitcher),
			new LuaMethod("SetAsBlackEquip", SetAsBlackEquip),
			new LuaMethod("AddFunctionLock", AddFunctionLock),
			new LuaMethod("ListenFinishOfTweener", ListenFinishOfTweener),
			new LuaMethod("IsGUIVisible", IsGUIVisible),
			new LuaMethod("LoadFX", LoadFX),
			new LuaMethod("GetBatteryLevel", GetBatteryLevel),
			new LuaMethod("SetOrePointDigBar", SetOrePointDigBar),
			new LuaMethod("GenerateGuid", GenerateGuid),
			new LuaMethod("GetBounds", GetBounds),
			new LuaMethod("New", _CreateUILuaHelper),
			new LuaMethod("GetClassType", GetClassType),
		};

		// The only exposed field is FunctionLockName, registered with a getter and null for the
		// setter.
		LuaField[] fields = new LuaField[]{
			new LuaField("FunctionLockName", get_FunctionLockName, null),
		};

		LuaScriptMgr.RegisterLib(L, "UILuaHelper", typeof(UILuaHelper), regs, fields, null);
	}

	/// <summary>
	/// The attribute marks the method as a native-callable Lua callback; AOT builds such as iOS
	/// need it on static methods handed to native code.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateUILuaHelper(IntPtr L) {
		// Any script call to UILuaHelper.New ends here and reports this message to the script. The
		// return 0 after it only satisfies the int signature of a Lua C function.
		LuaDLL.luaL_error(L, "UILuaHelper class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(IntPtr L) {
		LuaScriptMgr.Push(L, classType);
		// Returning 1 tells Lua that one value, the pushed Type, is on the stack as the result.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_FunctionLockName(IntPtr L) {
		// The pushed value is this literal and is not read from UILuaHelper, so every read of the
		// field in Lua yields "FunctionLock".
		LuaScriptMgr.Push(L, "FunctionLock");
		return 1;
	}

	// args(LuaFunction luaFunc), return(VoidDelegate invokeFunc)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int VoidDelegate(IntPtr L) {
		// Exactly one argument is accepted. GetLuaFunction reads stack slot 1 as a function
		// reference that the C# side can invoke later.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 1);
		// UILuaHelper turns the Lua function into a UIEventListener.VoidDelegate. The delegate is
		// pushed back as the single return value, so the script receives a C# callable that wraps
		// its own function.
		UIEventListener.VoidDelegate ret = UILuaHelper.VoidDelegate(luaFunc);
		LuaScriptMgr.Push(L, ret);
		return 1;
	}

	// args(LuaFunction luaFunc), return(BoolDelegate invokeFunc)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int BoolDelegate(IntPtr L) {
		// Same pattern as VoidDelegate, except that the Lua function is wrapped as a
		// UIEventListener.BoolDelegate.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 1);
		UIEventListener.BoolDelegate ret = UILuaHelper.BoolDelegate(luaFunc);
		LuaScriptMgr.Push(L, ret);
		return 1;
	}

	// args(LuaFunction luaFunc), return(FloatDelegate invokeFunc)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int FloatDelegate(IntPtr L) {
		// Same pattern again, producing a UIEventListener.FloatDelegate from the single Lua
		// function argument.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 1);
		UIEventListener.FloatDelegate ret = UILuaHelper.FloatDelegate(luaFunc);
		LuaScriptMgr.Push(L, ret);
		return 1;
	}

	// args(LuaFunction luaFunc), return(VectorDelegate invokeFunc)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int VectorDelegate(IntPtr L) {
		// Wraps the Lua function as a UIEventListener.VectorDelegate; exactly one argument is
		// accepted.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 1);
		UIEventListener.VectorDelegate ret = UILuaHelper.VectorDelegate(luaFunc);
		LuaScriptMgr.Push(L, ret);
		return 1;
	}

	// args(LuaFunction luaFunc), return(ObjectDelegate invokeFunc)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ObjectDelegate(IntPtr L) {
		// Wraps the Lua function as a UIEventListener.ObjectDelegate and returns it as one value.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 1);
		UIEventListener.ObjectDelegate ret = UILuaHelper.ObjectDelegate(luaFunc);
		LuaScriptMgr.Push(L, ret);
		return 1;
	}

	// args(LuaFunction luaFunc), return(KeyCodeDelegate invokeFunc)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int KeyCodeDelegate(IntPtr L) {
		// Wraps the Lua function as a UIEventListener.KeyCodeDelegate; the counting and pushing
		// match the other delegate wrappers.
		LuaScriptMgr.CheckArgsCount(L, 1);
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 1);
		UIEventListener.KeyCodeDelegate ret = UILuaHelper.KeyCodeDelegate(luaFunc);
		LuaScriptMgr.Push(L, ret);
		return 1;
	}

	// args(Transform target,object info), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AttachExtraInfo(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Passing typeof(Transform) makes the lookup convert slot 1 to a Transform, so the script
		// must pass a Transform rather than a GameObject.
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		// GetVarObject reads slot 2 as a plain object, so the info argument is not limited to a
		// Unity type.
		object info = LuaScriptMgr.GetVarObject(L, 2);
		UILuaHelper.AttachExtraInfo(target, info);
		return 0;
	}

	// args(Transform target), return(object extraInfo)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetExtraInfo(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		object extraInfo = UILuaHelper.GetExtraInfo(target);
		// PushVarObject is the counterpart of the GetVarObject read in AttachExtraInfo, letting
		// Lua fetch back whatever it attached to the same Transform.
		LuaScriptMgr.PushVarObject(L, extraInfo);
		return 1;
	}

	// args(UITweener tweener, LuaFunction luaFunc), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnTweenFinished(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Slot 1 is converted as a UITweener component, not a Transform; compare
		// ListenFinishOfTweener below, which takes a Transform.
		UITweener tweener = (UITweener)LuaScriptMgr.GetUnityObject(L, 1, typeof(UITweener));
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 2);
		// Nothing is pushed, so the wrapper returns 0; the script learns about completion only
		// through luaFunc when UILuaHelper invokes it.
		UILuaHelper.OnTweenFinished(tweener, luaFunc);
		return 0;
	}

	// args(UITweener tweener, string methodName), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetTweenMethod(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		UITweener tweener = (UITweener)LuaScriptMgr.GetUnityObject(L, 1, typeof(UITweener));
		// The method name is read as a Lua string and handed through unchanged; its meaning is
		// decided inside UILuaHelper.SetTweenMethod.
		string methodName = LuaScriptMgr.GetLuaString(L, 2);
		UILuaHelper.SetTweenMethod(tweener, methodName);
		return 0;
	}

	// args(Transform target, LuaFunction luaFunc), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnScrollViewDragFinished(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 2);
		// The Lua function is passed along with the Transform; the wrapper itself returns no
		// values.
		UILuaHelper.OnScrollViewDragFinished(target, luaFunc);
		return 0;
	}

	// args(Transform target, LuaFunction luaFunc), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnInputSubmit(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 2);
		// Same argument layout as OnScrollViewDragFinished: a Transform in slot 1 and a callback
		// in slot 2.
		UILuaHelper.OnInputSubmit(target, luaFunc);
		return 0;
	}

	// args(UILabel label), return(string displayUrl)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetLabelUrl(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		UILabel label = (UILabel)LuaScriptMgr.GetUnityObject(L, 1, typeof(UILabel));
		// The string UILuaHelper returns for the label is pushed as the single result.
		string displayUrl = UILuaHelper.GetLabelUrl(label);
		LuaScriptMgr.Push(L, displayUrl);
		return 1;
	}

	// args(Transform target, string namePrefix, LuaFunction resultCallback), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetChildrenByNamePrefix(IntPtr L) {
		// All three arguments are required.
		LuaScriptMgr.CheckArgsCount(L, 3);
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		string namePrefix = LuaScriptMgr.GetLuaString(L, 2);
		LuaFunction resultCallback = LuaScriptMgr.GetLuaFunction(L, 3);
		// The matching children are delivered through resultCallback rather than returned, which
		// is why the wrapper returns 0.
		UILuaHelper.GetChildrenByNamePrefix(target, namePrefix, resultCallback);
		return 0;
	}

	// args(string audioName), return(FmodAudioSource playingSource)
	// args(string audioName, float delayTime, float fadeInTime, float fadeOutTime), return(FmodAudioSource playingSource)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PlaySound(IntPtr L) {
		// lua_gettop gives the number of arguments the script passed, which selects the overload.
		int count = LuaDLL.lua_gettop(L);

		// One argument selects the short overload, e.g. PlaySound("name"). Four arguments, e.g.
		// PlaySound("name", 0, 0.5, 1), select the timed overload. Two or three arguments fall
		// through to the error, because no defaults are filled in.
		if (count == 1) {
			string audioName = LuaScriptMgr.GetLuaString(L, 1);
			FmodAudioSource playingSource = UILuaHelper.PlaySound(audioName);
			LuaScriptMgr.Push(L, playingSource);
			return 1;
		} else if (count == 4) {
			string audioName = LuaScriptMgr.GetLuaString(L, 1);
			// GetNumber yields a double, which is narrowed to float for the three timing values.
			float delayTime = (float)LuaScriptMgr.GetNumber(L, 2);
			float fadeInTime = (float)LuaScriptMgr.GetNumber(L, 3);
			float fadeOutTime = (float)LuaScriptMgr.GetNumber(L, 4);
			// Both branches push the FmodAudioSource returned by UILuaHelper, so the script keeps
			// a handle it can later pass to StopSound or StopAllSound.
			FmodAudioSource playingSource = UILuaHelper.PlaySound(audioName, delayTime, fadeInTime, fadeOutTime);
			LuaScriptMgr.Push(L, playingSource);
			return 1;
		} else {
			// Wrong argument counts end in this error; the trailing return 0 exists only for the
			// compiler.
			LuaDLL.luaL_error(L, "invalid arguments to method: UILuaHelper.PlaySound");
		}
		return 0;
	}

	// args(FmodAudioSource targetAudio, string audioName, bool includeDSPFade), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopSound(IntPtr L) {
		// Three arguments are required in this order: source, audio name, then the DSP fade flag.
		LuaScriptMgr.CheckArgsCount(L, 3);
		FmodAudioSource targetAudio = (FmodAudioSource)LuaScriptMgr.GetUnityObject(L, 1, typeof(FmodAudioSource));
		string audioName = LuaScriptMgr.GetLuaString(L, 2);
		// GetBoolean reads slot 3 as a Lua boolean.
		bool includeDSPFade = LuaScriptMgr.GetBoolean(L, 3);
		UILuaHelper.StopSound(targetAudio, audioName, includeDSPFade);
		return 0;
	}

	// args(FmodAudioSource targetAudio, bool includeDSPFade), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopAllSound(IntPtr L) {
		// Same as StopSound but without an audio name, so only the source and the fade flag are
		// read.
		LuaScriptMgr.CheckArgsCount(L, 2);
		FmodAudioSource targetAudio = (FmodAudioSource)LuaScriptMgr.GetUnityObject(L, 1, typeof(FmodAudioSource));
		bool includeDSPFade = LuaScriptMgr.GetBoolean(L, 2);
		UILuaHelper.StopAllSound(targetAudio, includeDSPFade);
		return 0;
	}

	// args(), return(void)
	// args(string fadeOutGroupListName), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopMusic(IntPtr L) {
		// Unlike the fixed-arity wrappers, zero arguments are valid here.
		int count = LuaDLL.lua_gettop(L);

		// With no arguments the parameterless StopMusic is called. With one argument it is read as
		// the fade-out group list name. Any other count raises the error below.
		if (count == 0) {
			UILuaHelper.StopMusic();
			return 0;
		} else if (count == 1) {
			string fadeOutGroupListName = LuaScriptMgr.GetLuaString(L, 1);
			UILuaHelper.StopMusic(fadeOutGroupListName);
			return 0;
		} else {
			LuaDLL.luaL_error(L, "invalid arguments to method: UILuaHelper.StopMusic");
		}
		return 0;
	}

	// args(string audioName, float delayTime, float fadeInTime, float fadeOutTime), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PlayMusic(IntPtr L) {
		// Unlike PlaySound there is only the four-argument form, and nothing is returned to Lua.
		LuaScriptMgr.CheckArgsCount(L, 4);
		string audioName = LuaScriptMgr.GetLuaString(L, 1);
		// The three timing values are narrowed from double to float as in PlaySound.
		float delayTime = (float)LuaScriptMgr.GetNumber(L, 2);
		float fadeInTime = (float)LuaScriptMgr.GetNumber(L, 3);
		float fadeOutTime = (float)LuaScriptMgr.GetNumber(L, 4);
		UILuaHelper.PlayMusic(audioName, delayTime, fadeInTime, fadeOutTime);
		return 0;
	}

	// args(string fxName, Transform parent), return(void)
	// args(string fxName, int baseDepth, Transform parent, bool isAgent, LuaFunction luaFunc), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PlayUIFX(IntPtr L) {
		// The argument count picks between the two-argument and five-argument overloads.
		int count = LuaDLL.lua_gettop(L);

		// In the short form, parent sits in slot 2. In the long form it moves to slot 3 after
		// baseDepth, so scripts must match the exact order of the form they use.
		if (count == 2) {
			string fxName = LuaScriptMgr.GetLuaString(L, 1);
			Transform parent = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
			UILuaHelper.PlayUIFX(fxName, parent);
			return 0;
		} else if (count == 5) {
			string fxName = LuaScriptMgr.GetLuaString(L, 1);
			// The double from Lua is cast to int, which truncates toward zero, so a depth of 2.7
			// becomes 2.
			int baseDepth = (int)LuaScriptMgr.GetNumber(L, 2);
			Transform parent = (Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(Transform));
			bool isAgent = LuaScriptMgr.GetBoolean(L, 4);
			// The callback in slot 5 is only read in the long form; the short form has no way to
			// be notified.
			LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 5);
			UILuaHelper.PlayUIFX(fxName, baseDepth, parent, isAgent, luaFunc);
			return 0;
		} else {
			LuaDLL.luaL_error(L, "invalid arguments to method: UILuaHelper.PlayUIFX");
		}
		return 0;
	}

	// args(GameObject fx), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopUIFX(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		// This expects a GameObject in slot 1, while PlayUIFX takes its parent as a Transform.
		GameObject fx = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		UILuaHelper.StopUIFX(fx);
		return 0;
	}

	// args(Transform animTrans, string animName), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PlayAnimation(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		Transform animTrans = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		string animName = LuaScriptMgr.GetLuaString(L, 2);
		// Both the Transform and the animation name are passed straight through; nothing is
		// returned.
		UILuaHelper.PlayAnimation(animTrans, animName);
		return 0;
	}

	// args(Transform animTrans), return(Transform huodTrans)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddHUDChild(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		Transform animTrans = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		// The Transform returned by UILuaHelper for the given Transform is pushed as the single
		// result.
		Transform huodTrans = UILuaHelper.AddHUDChild(animTrans);
		LuaScriptMgr.Push(L, huodTrans);
		return 1;
	}

	// args(GameObject target), return(Vector3 localPosition)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetUIObjectLocalPosition(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Takes a GameObject rather than a Transform.
		GameObject target = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		Vector3 localPosition = UILuaHelper.GetUIObjectLocalPosition(target);
		// The Vector3 is pushed as one value; Push has a dedicated overload for Vector3.
		LuaScriptMgr.Push(L, localPosition);
		return 1;
	}

	// args(Matrix4x4 lhs, Vector3 point), return(Vector3 ret)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int MatrixMultiplyVector(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Matrix4x4 has no dedicated getter here, so it is read as a generic .NET object and
		// unboxed by the cast. Slot 1 must hold a boxed Matrix4x4, or the cast fails.
		Matrix4x4 lhs = (Matrix4x4)LuaScriptMgr.GetNetObject(L, 1, typeof(Matrix4x4));
		// The point uses the dedicated GetVector3 reader, unlike the matrix.
		Vector3 point = LuaScriptMgr.GetVector3(L, 2);
		Vector3 ret = UILuaHelper.MatrixMultiplyVector(lhs, point);
		LuaScriptMgr.Push(L, ret);
		return 1;
	}
	
	// args(GameObject target, LuaFunction callback), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Reposition(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject target = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		LuaFunction callback = LuaScriptMgr.GetLuaFunction(L, 2);
		// The target is a GameObject, and the callback is passed on for UILuaHelper to invoke.
		UILuaHelper.Reposition(target, callback);
		return 0;
	}

	// args(int width, int height, int pixFormat), return(RenderTexture renderTexture)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CreateRenderTexture(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 3);
		// Width, height and format arrive as Lua numbers and are truncated to int, so 256.9
		// becomes 256.
		int width = (int)LuaScriptMgr.GetNumber(L, 1);
		int height = (int)LuaScriptMgr.GetNumber(L, 2);
		// The pixel format is passed as a raw int; the wrapper does not map it to any enum.
		int pixFormat = (int)LuaScriptMgr.GetNumber(L, 3);
		RenderTexture renderTexture = UILuaHelper.CreateRenderTexture(width, height, pixFormat);
		// The created RenderTexture is returned to Lua and can later be passed to
		// ReleaseRenderTexture.
		LuaScriptMgr.Push(L, renderTexture);
		return 1;
	}

	// args(RenderTexture renderTexture), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ReleaseRenderTexture(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Expects a RenderTexture, such as one returned by CreateRenderTexture.
		RenderTexture renderTexture = (RenderTexture)LuaScriptMgr.GetUnityObject(L, 1, typeof(RenderTexture));
		UILuaHelper.ReleaseRenderTexture(renderTexture);
		return 0;
	}

	// args(Camera camera, int format, bool onlyPNG), return(byte[])
	// args(Camera camera, int width, int height, bool onlyPNG), return(byte[])
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int BuildScreenShotImageBytes(IntPtr L) {
		// The argument count picks the overload. In both forms the camera is in slot 1 and the PNG
		// flag is the last argument.
		int count = LuaDLL.lua_gettop(L);

		// With three arguments, slot 2 is a format code. With four arguments, slot 2 is the width
		// and slot 3 the height. For example, (cam, 640, 480, true) captures at 640 by 480, while
		// (cam, 640, true) treats 640 as a format.
		if (count == 3) {
			Camera camera = (Camera)LuaScriptMgr.GetUnityObject(L, 1, typeof(Camera));
			int format = (int)LuaScriptMgr.GetNumber(L, 2);
			bool onlyPNG = LuaScriptMgr.GetBoolean(L, 3);
			byte[] o = UILuaHelper.BuildScreenShotImageBytes(camera, format, onlyPNG);
			// PushArray pushes the byte array as one value, so both branches return 1.
			LuaScriptMgr.PushArray(L, o);
			return 1;
		} else if (count == 4) {
			Camera camera = (Camera)LuaScriptMgr.GetUnityObject(L, 1, typeof(Camera));
			int width = (int)LuaScriptMgr.GetNumber(L, 2);
			int height = (int)LuaScriptMgr.GetNumber(L, 3);
			bool onlyPNG = LuaScriptMgr.GetBoolean(L, 4);
			byte[] o = UILuaHelper.BuildScreenShotImageBytes(camera, width, height, onlyPNG);
			LuaScriptMgr.PushArray(L, o);
			return 1;
		} else {
			LuaDLL.luaL_error(L, "invalid arguments to method: UILuaHelper.BuildScreenShotImageBytes");
		}
		return 0;
	}

	// args(), return(LuaTable playerInfo)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PickPlayer(IntPtr L) {
		// Zero arguments are enforced, so any argument passed from Lua is rejected.
		LuaScriptMgr.CheckArgsCount(L, 0);
		LuaTable playerInfo = UILuaHelper.PickPlayer();
		// The LuaTable built by UILuaHelper is pushed as the single result.
		LuaScriptMgr.Push(L, playerInfo);
		return 1;
	}

	// args(Transform sourceTrans, Transform syncTrans), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SyncTransform(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The order matters: slot 1 is the source and slot 2 is the Transform being synced.
		Transform sourceTrans = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		Transform syncTrans = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		UILuaHelper.SyncTransform(sourceTrans, syncTrans);
		return 0;
	}

	// args(Transform sourceTrans, Transform syncTrans), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SyncLayer(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Same argument order as SyncTransform: source first, then the Transform being synced.
		Transform sourceTrans = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		Transform syncTrans = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		UILuaHelper.SyncLayer(sourceTrans, syncTrans);
		return 0;
	}

	// args(Transform child, Transform parent, bool syncAllLayer), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AttachToParent(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 3);
		Transform child = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		Transform parent = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		// The flag in slot 3 is passed through to UILuaHelper.AttachToParent as syncAllLayer.
		bool syncAllLayer = LuaScriptMgr.GetBoolean(L, 3);
		UILuaHelper.AttachToParent(child, parent, syncAllLayer);
		return 0;
	}

	// args(Transform follower, Transform leader, Vector3 offset), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddFollower(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 3);
		Transform follower = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		Transform leader = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		// The offset is read with GetVector3, so the script passes a Vector3 value.
		Vector3 offset = LuaScriptMgr.GetVector3(L, 3);
		UILuaHelper.AddFollower(follower, leader, offset);
		return 0;
	}
	// args(Transform follower), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int DisableFollower(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		// Only the follower is needed; the leader given to AddFollower is not passed again here.
		Transform follower = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		UILuaHelper.DisableFollower(follower);
		return 0;
	}

	// args(Transform anchorTrans, Transform targetTrans, int anchorX, int anchorY, int backupAnchorX, int backupAnchorY), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetAnchor(IntPtr L) {
		// All six arguments are required; no short form exists.
		LuaScriptMgr.CheckArgsCount(L, 6);
		Transform anchorTrans = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		Transform targetTrans = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		// The four anchor values are truncated to int, like the other integer arguments in this
		// file.
		int anchorX = (int)LuaScriptMgr.GetNumber(L, 3);
		int anchorY = (int)LuaScriptMgr.GetNumber(L, 4);
		int backupAnchorX = (int)LuaScriptMgr.GetNumber(L, 5);
		int backupAnchorY = (int)LuaScriptMgr.GetNumber(L, 6);
		UILuaHelper.SetAnchor(anchorTrans, targetTrans, anchorX, anchorY, backupAnchorX, backupAnchorY);
		return 0;
	}

	// args(Transform target, bool autoEnable), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EnableAnimators(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		// The boolean is forwarded as autoEnable; nothing is returned.
		bool autoEnable = LuaScriptMgr.GetBoolean(L, 2);
		UILuaHelper.EnableAnimators(target, autoEnable);
		return 0;
	}

	// args(Transform target, bool gray), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetGraySingle(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		bool gray = LuaScriptMgr.GetBoolean(L, 2);
		// SetGraySingle and SetGray have identical wrappers, so any difference between them lies
		// in UILuaHelper.
		UILuaHelper.SetGraySingle(target, gray);
		return 0;
	}

	// args(Transform target, bool gray), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetGray(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		bool gray = LuaScriptMgr.GetBoolean(L, 2);
		UILuaHelper.SetGray(target, gray);
		return 0;
	}

	// args(GameObject target, bool grayed), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ToggleMaterialSwitcher(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		GameObject target = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		bool grayed = LuaScriptMgr.GetBoolean(L, 2);
		// Takes a GameObject, unlike SetGray and SetGraySingle, which take a Transform.
		UILuaHelper.ToggleMaterialSwitcher(target, grayed);
		return 0;
	}

	// args(GameObject target), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetAsBlackEquip(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 1);
		GameObject target = (GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(GameObject));
		// Only the target GameObject is passed; nothing is returned.
		UILuaHelper.SetAsBlackEquip(target);
		return 0;
	}

	// args(Transform parent, string lockName), return(Transform funcLockTrans)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddFunctionLock(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		Transform parent = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		string lockName = LuaScriptMgr.GetLuaString(L, 2);
		// The lock Transform created under parent is returned so the script can reference it.
		Transform funcLockTrans = UILuaHelper.AddFunctionLock(parent, lockName);
		LuaScriptMgr.Push(L, funcLockTrans);
		return 1;
	}

	// args(Transform target, LuaFunction callback), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ListenFinishOfTweener(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Takes a Transform rather than the UITweener that OnTweenFinished uses, so the script can
		// pass the object that owns the tweener.
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		LuaFunction callback = LuaScriptMgr.GetLuaFunction(L, 2);
		UILuaHelper.ListenFinishOfTweener(target, callback);
		return 0;
	}

	// args(), return(bool isVisible)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IsGUIVisible(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 0);
		// Zero arguments are enforced and one boolean is returned.
		bool isVisible = UILuaHelper.IsGUIVisible();
		LuaScriptMgr.Push(L, isVisible);
		return 1;
	}

	// args(string fxName, LuaFunction luaFunc), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadFX(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		string fxName = LuaScriptMgr.GetLuaString(L, 1);
		LuaFunction luaFunc = LuaScriptMgr.GetLuaFunction(L, 2);
		// Loading reports back through luaFunc rather than a return value, so the wrapper pushes
		// nothing.
		UILuaHelper.LoadFX(fxName, luaFunc);
		return 0;
	}

	// args(), return(float batteryLevel)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetBatteryLevel(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 0);
		float batteryLevel = UILuaHelper.GetBatteryLevel();
		// The float from UILuaHelper is pushed as a Lua number.
		LuaScriptMgr.Push(L, batteryLevel);
		return 1;
	}

	// args(OrePoint orePoint, Transform barTrans), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetOrePointDigBar(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 2);
		// Slot 1 must hold an OrePoint component, which GetUnityObject checks against
		// typeof(OrePoint).
		OrePoint orePoint = (OrePoint)LuaScriptMgr.GetUnityObject(L, 1, typeof(OrePoint));
		Transform barTrans = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		UILuaHelper.SetOrePointDigBar(orePoint, barTrans);
		return 0;
	}

	// args(), return(string guid)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GenerateGuid(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 0);
		// The string produced by UILuaHelper.GenerateGuid is pushed unchanged.
		string guid = UILuaHelper.GenerateGuid();
		LuaScriptMgr.Push(L, guid);
		return 1;
	}

	// args(Transform relative, Transform target, LuaFunction callback), return(void)
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetBounds(IntPtr L) {
		LuaScriptMgr.CheckArgsCount(L, 3);
		Transform relative = (Transform)LuaScriptMgr.GetUnityObject(L, 1, typeof(Transform));
		Transform target = (Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(Transform));
		LuaFunction callback = LuaScriptMgr.GetLuaFunction(L, 3);
		// The order is the relative Transform, then the target, then the callback that receives
		// the result; nothing is pushed directly.
		UILuaHelper.GetBounds(relative, target, callback);
		return 0;
	}
}
