// The game's own state machine of namespace AIBehavior (reshaped from the "AI Behavior" package): runs one machine of states and triggers.
using System.Collections.Generic;
using UnityEngine;

namespace AIBehavior
{
	/// <summary>
	/// Runs one state machine. Its states and triggers are components on statesGameObject, told apart by
	/// their own name field. Each frame the current state reasons and acts, then its triggers and the
	/// global transition rules are evaluated, and the first one that fires changes the state.
	/// </summary>
	public class AIBehaviors : MonoBehaviour
	{
		/// <summary>
		/// Asked before every change. Returning true vetoes the change; a non-null finalState goes there instead.
		/// </summary>
		public delegate bool StateChangeHandler(BaseState curState, BaseState newState, out BaseState finalState);

		public delegate void StateChangedHandler(BaseState newState, BaseState previousState);

		public GameObject statesGameObject;
		public BaseState initialState;
		public float sightDistance;

		/// <summary>
		/// Global rules whose triggers are evaluated in every state, after the current state's own triggers.
		/// </summary>
		public List<TransitionRule> transitionRules = new List<TransitionRule>();

		public StateChangeHandler stateChangeHandler;
		public event StateChangedHandler onStateChanged;

		public BaseState currentState { get; private set; }
		public BaseState previousState { get; private set; }

		// Collected from statesGameObject on first use, so fields set right after AddComponent count.
		private BaseState[] states;
		private bool isActive = true;
		// Counts the changes made, so a change (re-entry included) made during a call can be told.
		private int changeCount;
		// The triggers inited for the current state and the rules, uninited when they stop applying.
		private List<BaseTrigger> activeTriggers = new List<BaseTrigger>();

		void Start()
		{
			CollectStates();
			// A change made before Start (e.g. by a spawn) is kept.
			if (currentState == null && initialState != null)
			{
				ChangeActiveState(initialState);
			}
		}

		void Update()
		{
			if (!isActive || currentState == null)
			{
				return;
			}

			BaseState state = currentState;
			int count = changeCount;
			state.HandleUpdate(this);
			// A state that changed the state itself has had its turn.
			if (count != changeCount || state.triggersDisabled)
			{
				return;
			}

			SyncTriggers();
			BaseTrigger[] triggers = state.triggers;
			if (triggers != null)
			{
				for (int i = 0; i < triggers.Length; ++i)
				{
					if (Fire(triggers[i], count))
					{
						return;
					}
				}
			}
			for (int i = 0; i < transitionRules.Count; ++i)
			{
				TransitionRule rule = transitionRules[i];
				if (rule == null || rule.triggers == null)
				{
					continue;
				}
				for (int j = 0; j < rule.triggers.Length; ++j)
				{
					if (Fire(rule.triggers[j], count))
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// Returns true once the state has changed, so no further trigger is evaluated this frame.
		/// </summary>
		private bool Fire(BaseTrigger trigger, int count)
		{
			if (trigger == null || !trigger.HandleEvaluate(this))
			{
				return false;
			}
			trigger.HandleChangeToTransitionState(this);
			return count != changeCount;
		}

		public void ChangeActiveState(BaseState state, BaseState.InitParam param = null)
		{
			if (state == null)
			{
				return;
			}

			if (stateChangeHandler != null)
			{
				BaseState finalState;
				if (stateChangeHandler(currentState, state, out finalState))
				{
					return;
				}
				if (finalState != null)
				{
					state = finalState;
				}
			}

			BaseState oldState = currentState;
			if (oldState != null)
			{
				oldState.BeforeSwitchState(state);
				oldState.HandleStateEnded(this);
			}
			UninitTriggers();

			previousState = oldState;
			currentState = state;
			int count = ++changeCount;

			state.HandleInit(this, param);
			// Init may have changed the state again; that change has done the rest.
			if (count != changeCount)
			{
				return;
			}
			state.PlayRandomAnimation(this);
			SyncTriggers();

			if (onStateChanged != null)
			{
				onStateChanged(state, oldState);
			}
		}

		public void ChangeActiveStateByName(string name, BaseState.InitParam param = null)
		{
			BaseState state = GetStateByName(name);
			if (state == null)
			{
				Debug.LogWarning(string.Format("Cannot find the state [{0}] of [{1}]", name, gameObject.name));
				return;
			}
			ChangeActiveState(state, param);
		}

		private void CollectStates()
		{
			if (states != null)
			{
				return;
			}
			if (statesGameObject == null)
			{
				statesGameObject = gameObject;
			}
			states = statesGameObject.GetComponents<BaseState>();
		}

		public BaseState GetStateByName(string name)
		{
			CollectStates();
			for (int i = 0; i < states.Length; ++i)
			{
				if (states[i] != null && states[i].name == name)
				{
					return states[i];
				}
			}
			return null;
		}

		public BaseState GetStateByIndex(int index)
		{
			CollectStates();
			return index >= 0 && index < states.Length ? states[index] : null;
		}

		public BaseState[] GetAllStates()
		{
			CollectStates();
			return states;
		}

		/// <summary>
		/// The new set may hold states of other objects (merged AI details); the current state runs on until the next change.
		/// </summary>
		public void ReplaceAllStates(BaseState[] newStates)
		{
			states = newStates != null ? newStates : new BaseState[0];
		}

		/// <summary>
		/// Pauses (false) or resumes (true) the frame updates; changes made by calls still happen.
		/// </summary>
		public void SetActive(bool active)
		{
			isActive = active;
		}

		/// <summary>
		/// The animation callback on this object (LegacyAnimationCallback.OnAnimationState) plays it.
		/// </summary>
		public void PlayAnimation(AIAnimationState animState)
		{
			SendMessage("OnAnimationState", animState, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Inits the triggers that now apply (the current state's and the rules') and uninits those that no longer do.
		/// </summary>
		private void SyncTriggers()
		{
			for (int i = activeTriggers.Count - 1; i >= 0; --i)
			{
				BaseTrigger trigger = activeTriggers[i];
				if (!IsTriggerApplying(trigger))
				{
					activeTriggers.RemoveAt(i);
					if (trigger != null)
					{
						trigger.HandleUninit(this);
					}
				}
			}

			if (currentState != null)
			{
				ActivateTriggers(currentState.triggers);
			}
			for (int i = 0; i < transitionRules.Count; ++i)
			{
				if (transitionRules[i] != null)
				{
					ActivateTriggers(transitionRules[i].triggers);
				}
			}
		}

		private bool IsTriggerApplying(BaseTrigger trigger)
		{
			if (trigger == null)
			{
				return false;
			}
			if (currentState != null && currentState.triggers != null && System.Array.IndexOf(currentState.triggers, trigger) >= 0)
			{
				return true;
			}
			for (int i = 0; i < transitionRules.Count; ++i)
			{
				TransitionRule rule = transitionRules[i];
				if (rule != null && rule.triggers != null && System.Array.IndexOf(rule.triggers, trigger) >= 0)
				{
					return true;
				}
			}
			return false;
		}

		private void ActivateTriggers(BaseTrigger[] triggers)
		{
			if (triggers == null)
			{
				return;
			}
			for (int i = 0; i < triggers.Length; ++i)
			{
				BaseTrigger trigger = triggers[i];
				if (trigger != null && !activeTriggers.Contains(trigger))
				{
					activeTriggers.Add(trigger);
					trigger.HandleInit(this);
				}
			}
		}

		private void UninitTriggers()
		{
			for (int i = activeTriggers.Count - 1; i >= 0; --i)
			{
				BaseTrigger trigger = activeTriggers[i];
				if (trigger != null)
				{
					trigger.HandleUninit(this);
				}
			}
			activeTriggers.Clear();
		}
	}
}
