/*
 * Serializable actions that states fire when the animation passes a set frame or time.
 * StartGlobalAction plays its FX and audio on the object and registers itself by name,
 * StopGlobalAction unregisters named actions or clears them all, and GlobalMarkAction adds or
 * removes a scoped mark. GlobalMarkActionEx makes the same mark change immediately with no timing,
 * and each timed Execute fires only on the update whose range crosses the trigger point.
 */
using UnityEngine;
using System;

[Serializable]
public class StartGlobalAction
{
    public enum Lifecycle
    {
        StopOnSwitchToNewState,
        Always,
    }

    public string actionName;
    public int startFrame;  // Used when "disableAnimLoop" is false.
    public float startTime; // Used when "disableAnimLoop" is true.
    public Lifecycle lifecycle;
	public BaseFX[] baseFXs;
	public BaseAudioInfo[] audioInfos;

	public StartGlobalAction ()
    {
    }

    public void Execute(GameplayObject go, int prevFrame, int curFrame)
    {
		// Example: startFrame 12 with prevFrame 10 and curFrame 13 fires; the next update starts
		// at 13 and does not fire again.
		if ( prevFrame < startFrame && curFrame >= startFrame) {
			ExecuteImpl( go );
		}
    }

	public void Execute(GameplayObject go, float preTime, float curTime)
    {
		if ( preTime < startTime && curTime >= startTime ) {
			ExecuteImpl( go );
		}
    }

	private void ExecuteImpl( GameplayObject go ) {
		// Skips the whole action when the name is empty or the object already reports it
		// registered, so FX and audio are not replayed on top of a live registration.
		if ( !string.IsNullOrEmpty( actionName ) && !go.ContainsStateGlobalAction( actionName ) ) {
			var sourceGO = go.gameObject;
			StateComponent.PlayFX( sourceGO, ref baseFXs );
			StateComponent.PlayAudio( sourceGO, ref audioInfos );
			go.RegisterStateGlobalAction( this );
		}
	}

	/// <summary>
	/// Stops the FX and audio started by ExecuteImpl.
	/// </summary>
	public void Stop() {
		StateComponent.StopFX( ref baseFXs );
		StateComponent.StopAudio( ref audioInfos );
	}
}

[Serializable]
public class StopGlobalAction
{
    public string[] actionNames;
    public bool stopAll = false;
    public int startFrame;  // Used when "disableAnimLoop" is false.
    public float startTime; // Used when "disableAnimLoop" is true.

	public StopGlobalAction ()
    {
    }

    public void Execute(GameplayObject go, int prevFrame, int curFrame)
    {
		if ( prevFrame < startFrame && curFrame >= startFrame) {
			ExecuteImpl( go );
		}
    }

	public void Execute(GameplayObject go, float preTime, float curTime)
    {
		if ( preTime < startTime && curTime >= startTime ) {
			ExecuteImpl( go );
		}
    }

	private void ExecuteImpl( GameplayObject go ) {
		// stopAll ignores actionNames and clears every registered action on the object.
		if ( stopAll ) {
			go.ClearStateGlobalAction();
		} else {
			foreach ( var actionName in actionNames ) {
				go.UnregisterStateGlobalAction( actionName );
			}
		}
	}
}

[Serializable]
public class GlobalMarkAction
{
    public enum Action
    {
        Add,
        Remove,
    }
    
    public GameplayObject.MarkScope markScope;
    public Action action;
    public string mark;
    public int startFrame;  // Used when "disableAnimLoop" is false.
    public float startTime; // Used when "disableAnimLoop" is true.

	public GlobalMarkAction ()
    {
    }

    public void Execute(GameplayObject go, int prevFrame, int curFrame)
    {
		if ( prevFrame < startFrame && curFrame >= startFrame) {
			ExecuteImpl( go );
		}
    }

	public void Execute(GameplayObject go, float preTime, float curTime)
    {
		if ( preTime < startTime && curTime >= startTime ) {
			ExecuteImpl( go );
		}
    }

	private void ExecuteImpl( GameplayObject go ) {
		// Any action other than Add removes the mark.
		if ( action == Action.Add ) {
			go.AddStateGlobalMark( mark, markScope );
		} else {
			go.RemoveStateGlobalMark( mark, markScope );
		}
	}
}

[Serializable]
public class GlobalMarkActionEx
{
	public enum Action
	{
		Add,
		Remove,
	}
    
	public GameplayObject.MarkScope markScope;
	public Action action;
	public string mark;
    
	public GlobalMarkActionEx ()
	{
	}

	/// <summary>
	/// Applies at once; callers decide when.
	/// </summary>
	public void Execute(GameplayObject go)
	{
		if ( action == Action.Add ) {
			go.AddStateGlobalMark( mark, markScope );
		} else {
			go.RemoveStateGlobalMark( mark, markScope );
		}
	}
}
