// The game's own FSM state base of namespace AIBehavior: one state of an AIBehaviors machine.
using System;
using UnityEngine;

namespace AIBehavior
{
	/// <summary>
	/// A state is a component on the machine's statesGameObject. All states share that object, so each one
	/// is told apart by its own name field.
	/// </summary>
	public abstract class BaseState : MonoBehaviour
	{
		/// <summary>
		/// The values handed to a state on entry (and sent to network mirrors). Setting a value sets its flag.
		/// </summary>
		public class InitParam
		{
			[Flags]
			public enum Type
			{
				BOOL = 1 << 0,
				INT = 1 << 1,
				FLOAT = 1 << 2,
				STR = 1 << 3,
				VECTOR3 = 1 << 4,
			}

			private Type flags;
			private bool boolValue;
			private int intValue;
			private float floatValue;
			private string strValue;
			private Vector3 vec3Value;

			public bool boolParam
			{
				get { return boolValue; }
				set { boolValue = value; flags |= Type.BOOL; }
			}

			public int intParam
			{
				get { return intValue; }
				set { intValue = value; flags |= Type.INT; }
			}

			public float floatParam
			{
				get { return floatValue; }
				set { floatValue = value; flags |= Type.FLOAT; }
			}

			public string strParam
			{
				get { return strValue; }
				set { strValue = value; flags |= Type.STR; }
			}

			public Vector3 vec3Param
			{
				get { return vec3Value; }
				set { vec3Value = value; flags |= Type.VECTOR3; }
			}

			public bool HasFlag(Type type)
			{
				return (flags & type) == type;
			}

			public void CopyFrom(InitParam other)
			{
				flags = other.flags;
				boolValue = other.boolValue;
				intValue = other.intValue;
				floatValue = other.floatValue;
				strValue = other.strValue;
				vec3Value = other.vec3Value;
			}

			internal void Clear()
			{
				flags = 0;
				boolValue = false;
				intValue = 0;
				floatValue = 0f;
				strValue = null;
				vec3Value = Vector3.zero;
			}
		}

		public new string name;
		public AIAnimationState[] animationStates = new AIAnimationState[0];
		public BaseTrigger[] triggers = new BaseTrigger[0];
		public float movementSpeed;
		public float rotationSpeed;

		/// <summary>
		/// What this entry was given and chose; cleared on each entry before Init. Never null.
		/// </summary>
		public InitParam initParam { get; private set; } = new InitParam();

		/// <summary>
		/// The frame time of the current update.
		/// </summary>
		protected float deltaTime;

		/// <summary>
		/// While true the machine does not evaluate this state's triggers nor the global rules.
		/// </summary>
		protected virtual bool disableTriggers { get { return false; } }

		internal bool triggersDisabled { get { return disableTriggers; } }

		protected virtual void Awake()
		{
		}

		protected abstract void Init(AIBehaviors fsm, InitParam param);

		/// <summary>
		/// Returns false to skip this frame's Action.
		/// </summary>
		protected abstract bool Reason(AIBehaviors fsm);

		protected abstract void Action(AIBehaviors fsm);

		protected abstract void StateEnded(AIBehaviors fsm);

		/// <summary>
		/// A trigger leading to a state that is not available does not fire.
		/// </summary>
		public virtual bool Available()
		{
			return true;
		}

		/// <summary>
		/// Called on the current state before it ends; newState may be this same state (re-entry).
		/// </summary>
		public virtual void BeforeSwitchState(BaseState newState)
		{
		}

		/// <summary>
		/// Called after Init: plays one of animationStates, picked at random.
		/// </summary>
		public virtual void PlayRandomAnimation(AIBehaviors fsm)
		{
			if (animationStates != null && animationStates.Length > 0)
			{
				fsm.PlayAnimation(animationStates[UnityEngine.Random.Range(0, animationStates.Length)]);
			}
		}

		internal void HandleInit(AIBehaviors fsm, InitParam param)
		{
			initParam.Clear();
			Init(fsm, param);
		}

		internal void HandleUpdate(AIBehaviors fsm)
		{
			deltaTime = Time.deltaTime;
			if (Reason(fsm))
			{
				Action(fsm);
			}
		}

		internal void HandleStateEnded(AIBehaviors fsm)
		{
			StateEnded(fsm);
		}
	}
}
