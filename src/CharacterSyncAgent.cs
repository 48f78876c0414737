/*
 * Links one Character to network replication. In the master role it writes pose, state and user
 * events into two JsonObject buffers and asks CharacterSyncManager to send them; in the slave role
 * it applies received data to the character. SendState, SendRotation and SendPosition fill the
 * unreliable buffer, and SyncTransform sends it. The reliable buffer carries only user events from
 * the SendReliableEvent methods. Update must run each frame for pose-change detection, and role
 * reads as Local whenever the manager's syncing is off, so every send path stops then.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Pomelo.DotNetClient;
using SimpleJson;


public class CharacterSyncAgent
{
    /// <summary>
    /// A named event with optional parameter lists. A list is null when the received data lacked
    /// that key, so handlers must check before reading it.
    /// </summary>
    public struct UserEvent
    {
        public string name;
        public List<string> strParam;
        public List<int> intParam;
        public List<float> floatParam;

        public UserEvent(string name, List<string> sParam, List<int> iParam, List<float> fParam)
        {
            this.name = name;
            this.strParam = sParam;
            this.intParam = iParam;
            this.floatParam = fParam;
        }
    }

    public delegate void UserEventCallback(UserEvent e);

    /// <summary>
    /// Holds one callback per event name. RegisterUserEventCallback will not replace an existing
    /// entry, so RemoveUserEventCallback must come first to rebind a name.
    /// </summary>
    private Dictionary<string, UserEventCallback> userEventCallbacks = new Dictionary<string, UserEventCallback>();

    /// <summary>
    /// Unreliable outgoing buffer. Fields from several Send calls collect here until
    /// CharacterSyncManager sends the buffer and clears it.
    /// </summary>
    public JsonObject localCharStateChangeEvent = new JsonObject();
    /// <summary>
    /// Reliable outgoing buffer for user events. It is sent through the TCP replicator client and
    /// cleared after each send.
    /// </summary>
    public JsonObject reliableEvent = new JsonObject();

    /// <summary>
    /// AutoDetect is not interpreted here. CharacterSyncManager.ResetCharacterNetworkRole calls the
    /// character's ResetNetworkRole for it instead of assigning it.
    /// </summary>
    public enum Role
    {
        AutoDetect,
        Local,
        Master,
        Slave,
    };

    /// <summary>
    /// Chooses which of the two buffers GetStateChangeEvent returns.
    /// </summary>
    public enum ReliableFlag
    {
        Reliable = 0,
        Unreliable = 1,
    }

    /// <summary>
    /// The stored role. Callers read it through role, which can override it.
    /// </summary>
    private Role _role = Role.Local;
    public Character character;


    /// <summary>
    /// Subscribes to the character's state changes, so each transition is pushed with
    /// forceChangeState set when this agent is master. All four sync switches start on.
    /// </summary>
    public CharacterSyncAgent(Character character)
    {
        this.character = character;
        character.OnCurrentStateChangedEvent += OnCurrentStateChanged;
        this.enableStateSync = true;
        this.enablePosSync = true;
        this.enableAutoDetect = true;
        this.enableMandatorySync = true;
    }

    public bool enableStateSync { get; set; }
    public bool enablePosSync { get; set; }
    public bool enableAutoDetect { get; set; }
    public bool enableMandatorySync { get; set; }
    

    /// <summary>
    /// The getter hides the stored role while syncing is disabled. For example, an agent stored as
    /// Master acts as Local until CharacterSyncManager.isEnabled becomes true, and every isMaster
    /// check fails until then.
    /// </summary>
    public Role role
    {
        get
        {
            return CharacterSyncManager.Instance.isEnabled ? _role : Role.Local;
        }
        set
        {
            _role = value;
            DebugEx.LogFormatted("[Network] Set role: character={0}, role={1}", character.name, _role);
        }
    }

    public bool isLocal
    {
        get { return role == Role.Local; }
    }

    public bool isMaster
    {
        get { return role == Role.Master; }
    }

    public bool isSlave
    {
        get { return role == Role.Slave; }
    }

    public bool isLocalOrMaster
    {
        get { return ((role == Role.Local) || (role == Role.Master)); }
    }

    /// <summary>
    /// Builds "name:instanceID". For example, "Hero" with instance ID 1234 gives "Hero:1234".
    /// </summary>
    public static string MakeUniqueName(GameObject c)
    {
        return c.name + ":" + c.GetInstanceID().ToString();
    }

    /// <summary>
    /// Only the text before the first colon is hashed. So "Hero:1234" and "Hero:5678" give the same
    /// ID.
    /// </summary>
    public static int MakeNetID(GameObject c)
    {
        string[] splitted = c.name.Split(':');
        return splitted[0].GetHashCode();
    }

    /// <summary>
    /// Callers write fields straight into the returned object; nothing is copied.
    /// </summary>
    public JsonObject GetStateChangeEvent(ReliableFlag reliable)
    {
        return (reliable == ReliableFlag.Reliable) ? reliableEvent : localCharStateChangeEvent;
    }

    /// <summary>
    /// If a name is already bound, the first callback stays and the new one is only logged.
    /// </summary>
    public void RegisterUserEventCallback(string name, UserEventCallback callback)
    {
        if (!this.userEventCallbacks.ContainsKey(name))
        {
            this.userEventCallbacks[name] = callback;
        }
        else
        {
            DebugEx.LogErrorFormatted("User event [{0}] already bound a callback", name);
        }
    }

    public void RemoveUserEventCallback(string name)
    {
        this.userEventCallbacks.Remove(name);
    }

    /// <summary>
    /// Reads the event name and up to three parameter arrays, converts each element with Convert,
    /// and calls the callback bound to that name. Arrays that are absent become null lists. Names
    /// with no callback are logged and dropped.
    /// </summary>
    public void HandleRemoteEvents(JsonObject state)
    {
        object eventName = null;
        state.TryGetValue("event", out eventName);

        JsonArray sParam = null;
        state.TryGetValue<JsonArray>("strParam", out sParam);
        JsonArray iParam = null;
        state.TryGetValue<JsonArray>("intParam", out iParam);
        JsonArray fParam = null;
        state.TryGetValue<JsonArray>("floatParam", out fParam);

        var name = Convert.ToString(eventName);
        if (!this.userEventCallbacks.ContainsKey(name))
        {
            DebugEx.LogErrorFormatted("Network event has no handler! eventName:{0}", name);
            return;
        }

        this.userEventCallbacks[name].Invoke(new UserEvent(
            name,
            sParam != null ? sParam.ToList<string>(Convert.ToString) : null,
            iParam != null ? iParam.ToList<int>(Convert.ToInt32) : null,
            fParam != null ? fParam.ToList<float>(Convert.ToSingle) : null
        ));
    }

    /// <summary>
    /// Only a master sends. Each non-null argument becomes a one-element array, and the buffer is
    /// sent at once. For example, ("hit", intParam: 3) sends event "hit" with intParam [3] and no
    /// other parameter keys.
    /// </summary>
    public void SendReliableEvent(string name, string strParam = null, int? intParam = null, float? floatParam = null)
    {
        if (!this.isMaster) return;
        var ret = GetStateChangeEvent(ReliableFlag.Reliable);
        ret["event"] = name;

        if (strParam != null) { ret["strParam"] = new JsonArray { strParam }; }
        if (intParam != null) { ret["intParam"] = new JsonArray { intParam }; }
        if (floatParam != null) { ret["floatParam"] = new JsonArray { floatParam }; }
        CharacterSyncManager.Instance.SendReliableSyncEventToServer(this);
    }

    /// <summary>
    /// Same as SendReliableEvent, but each array argument is copied whole into a JsonArray, so one
    /// event can carry several values of a type.
    /// </summary>
    public void SendReliableEventWithArgs(string name, string[] strParam = null, int[] intParam = null, float[] floatParam = null)
    {
        if (!this.isMaster) return;
        var ret = GetStateChangeEvent(ReliableFlag.Reliable);
        ret["event"] = name;

        if (strParam != null) { ret["strParam"] = new JsonArray(strParam); }
        if (intParam != null) { ret["intParam"] = new JsonArray(intParam); }
        if (floatParam != null) { ret["floatParam"] = new JsonArray(floatParam); }
        CharacterSyncManager.Instance.SendReliableSyncEventToServer(this);
    }

    /// <summary>
    /// These fields share the unreliable buffer with pose and state data, so the send also carries
    /// any pose or state fields still pending.
    /// </summary>
    public void SendUnreliableEvent(string name, string strParam = null, int? intParam = null, float? floatParam = null)
    {
        if (!this.isMaster) return;
        var ret = GetStateChangeEvent(ReliableFlag.Unreliable);
        ret["event"] = name;

        if (strParam != null) { ret["strParam"] = new JsonArray { strParam }; }
        if (intParam != null) { ret["intParam"] = new JsonArray { intParam }; }
        if (floatParam != null) { ret["floatParam"] = new JsonArray { floatParam }; }
        CharacterSyncManager.Instance.SendUnreliableSyncEventToServer(this);
    }

    /// <summary>
    /// Array form of SendUnreliableEvent.
    /// </summary>
    public void SendUnreliableEventWithArgs(string name, string[] strParam = null, int[] intParam = null, float[] floatParam = null)
    {
        if (!this.isMaster) return;
        var ret = GetStateChangeEvent(ReliableFlag.Unreliable);
        ret["event"] = name;

        if (strParam != null) { ret["strParam"] = new JsonArray(strParam); }
        if (intParam != null) { ret["intParam"] = new JsonArray(intParam); }
        if (floatParam != null) { ret["floatParam"] = new JsonArray(floatParam); }
        CharacterSyncManager.Instance.SendUnreliableSyncEventToServer(this);
    }

    /// <summary>
    /// Only a master polls for pose changes.
    /// </summary>
    public void Update()
    {
        if (!isMaster)
            return;
        this.DetectStateChangeAndSync();
    }

    /// <summary>
    /// The last pose sent. DetectStateChangeAndSync compares against it to decide whether to send
    /// again.
    /// </summary>
    Vector3 lastPosition;
    Quaternion lastRotation;
    public Vector3 syncPos;
    public Quaternion syncRotation;

    /// <summary>
    /// Records the pose as last sent, writes rotation then position into the unreliable buffer, and
    /// sends it. That send also carries any state fields SendState wrote just before.
    /// </summary>
    public void SyncTransform(Transform tr)
    {
        if (!enablePosSync) return;
        lastRotation = tr.rotation;
        lastPosition = tr.position;
        this.SendRotation(lastRotation);
        this.SendPosition(lastPosition);
        CharacterSyncManager.Instance.SendUnreliableSyncEventToServer(this);
    }

    /// <summary>
    /// Sends only if the current state opts in: syncOnDirChange compares rotation and
    /// syncOnPosChange compares position. A state with neither flag never sends from here. A state
    /// that is not a CharacterBaseState fails the as-cast and is skipped.
    /// </summary>
    void DetectStateChangeAndSync()
    {
        if (!enablePosSync) return;
        var state = this.character.GetCurrentState() as CharacterBaseState;
        if(state)
        {
            var tr = this.character.cachedTransform;
            bool changed = false;
            if(state.syncOnDirChange)
                changed |= tr.rotation != lastRotation;
            if(state.syncOnPosChange)
                changed |= tr.position != lastPosition;

            if(changed)
                SyncTransform(tr);
        }
    }

    /// <summary>
    /// The stateName argument is ignored; the current state is read again. Passing true makes
    /// slaves re-enter the state even if they are already in it.
    /// </summary>
    public void OnCurrentStateChanged(string stateName)
    {
        var state = this.character.GetCurrentState();
        if (state)
        {
            this.SendState(state.name, state.initParam, true);
        }
    }

    /// <summary>
    /// Periodic resend, gated by master role, the mandatory switch and the state's
    /// allowMandatorySync. It is not forced, so a slave already in that state only takes the pose.
    /// </summary>
    public void ScheduledSync()
    {
        if (!isMaster)
            return;
        if (!enableMandatorySync)
            return;
        var state = this.character.GetCurrentState() as CharacterBaseState;
        if (state && state.allowMandatorySync)
        {
            this.SendState(state.name, state.initParam);
        }
    }

    /// <summary>
    /// Unlike ScheduledSync, ignores enableMandatorySync and allowMandatorySync and needs only a
    /// current state. It is not forced either.
    /// </summary>
    public void ForceSync()
    {
        if (!isMaster)
            return;
        var state = this.character.GetCurrentState();
        if (state)
        {
            this.SendState(state.name, state.initParam);
        }
    }

    /// <summary>
    /// Encodes the state as its index from CharacterStatesManager, written as a string. It adds
    /// forceChangeState as 1 or 0 and only the init parameters whose flag is set; a bool becomes 1
    /// or 0 and a vector becomes three float keys. For example, a state at index 5 with only INT
    /// set and intParam 2 gives state "5", forceChangeState 0 and stateIntParam 2.
    /// OnReceiveBasicStateChanges reads exactly these keys.
    /// </summary>
    protected void SendState(string stateName, AIBehavior.BaseState.InitParam param, bool forceChangeState = false)
    {
        if (!isMaster)
            return;
        if (enableStateSync)
        {
            var ret = GetStateChangeEvent(ReliableFlag.Unreliable);
            ret["state"] = Convert.ToString(CharacterStatesManager.GetStateIndexByName(stateName));
            ret["forceChangeState"] = forceChangeState ? 1 : 0;

            if (param.HasFlag(AIBehavior.BaseState.InitParam.Type.BOOL))
            {
                ret["stateBoolParam"] = param.boolParam ? 1 : 0;
            }

            if (param.HasFlag(AIBehavior.BaseState.InitParam.Type.INT))
            {
                ret["stateIntParam"] = param.intParam;
            }

            if (param.HasFlag(AIBehavior.BaseState.InitParam.Type.FLOAT))
            {
                ret["stateFloatParam"] = param.floatParam;
            }

            if (param.HasFlag(AIBehavior.BaseState.InitParam.Type.STR))
            {
                ret["stateStrParam"] = param.strParam;
            }

            if (param.HasFlag(AIBehavior.BaseState.InitParam.Type.VECTOR3))
            {
                ret["stateVec3xParam"] = param.vec3Param.x;
                ret["stateVec3yParam"] = param.vec3Param.y;
                ret["stateVec3zParam"] = param.vec3Param.z;
            }
        }

        // Followed by a pose sync, which flushes the unreliable buffer. With position sync disabled
        // the buffer is flushed directly so the state still goes out.
        if (enablePosSync)
            SyncTransform(character.cachedTransform);
        else if (enableStateSync)
            CharacterSyncManager.Instance.SendUnreliableSyncEventToServer(this);
    }

    /// <summary>
    /// Only writes posX, posY and posZ; the caller sends the buffer.
    /// </summary>
    protected void SendPosition(Vector3 position)
    {
        if (!isMaster)
            return;
        if (!enablePosSync)
            return;
        var ret = GetStateChangeEvent(ReliableFlag.Unreliable);
        ret["posX"] = position.x;
        ret["posY"] = position.y;
        ret["posZ"] = position.z;
    }

    /// <summary>
    /// Writes the four quaternion components, not Euler angles, and does not send.
    /// </summary>
    protected void SendRotation(Quaternion rotation)
    {
        if (!isMaster)
            return;
        if (!enablePosSync)
            return;
        var ret = GetStateChangeEvent(ReliableFlag.Unreliable);
        ret["rotX"] = rotation.x;
        ret["rotY"] = rotation.y;
        ret["rotZ"] = rotation.z;
        ret["rotW"] = rotation.w;
    }

    /// <summary>
    /// Slave only. It starts from the current pose and overwrites only the components present, so a
    /// message carrying only posX moves the character along x alone. The pose is applied only while
    /// CharacterManager.IsLockingCharacters is false, but a state change still goes through while
    /// characters are locked.
    /// </summary>
    public void OnReceiveBasicStateChanges(JsonObject state)
    {
        if (!isSlave)
            return;
        
        var rot = this.character.cachedTransform.rotation;
        var pos = this.character.cachedTransform.position;
        if (state.ContainsKey("posX")) pos.x = Convert.ToSingle(state["posX"]);
        if (state.ContainsKey("posY")) pos.y = Convert.ToSingle(state["posY"]);
        if (state.ContainsKey("posZ")) pos.z = Convert.ToSingle(state["posZ"]);

        if (state.ContainsKey("rotX")) rot.x = Convert.ToSingle(state["rotX"]);
        if (state.ContainsKey("rotY")) rot.y = Convert.ToSingle(state["rotY"]);
        if (state.ContainsKey("rotZ")) rot.z = Convert.ToSingle(state["rotZ"]);
        if (state.ContainsKey("rotW")) rot.w = Convert.ToSingle(state["rotW"]);

        if (state.ContainsKey("state"))
        {
            // SendState always writes forceChangeState together with state, so it is read here
            // without a key check.
            var forceChangeState = Convert.ToInt32(state["forceChangeState"]) != 0;
            var stateName = CharacterStatesManager.GetStateNameByIndex(Convert.ToInt32(state["state"]));
            var curState = this.character.GetCurrentState();
            var targetState = this.character.GetStateByName(stateName);
            // The state is re-entered only when forced or when it differs from the current one.
            // Otherwise only the pose is applied.
            if (forceChangeState || (curState != targetState))
            {
                // Fields missing from the message keep InitParam's defaults. The bool is true only
                // for exactly 1, and the vector is set only when all three components arrived.
                AIBehavior.BaseState.InitParam param = new AIBehavior.BaseState.InitParam();

                if (state.ContainsKey("stateBoolParam"))
                {
                    param.boolParam = Convert.ToInt32(state["stateBoolParam"]) == 1;
                }

                if (state.ContainsKey("stateIntParam"))
                {
                    param.intParam = Convert.ToInt32(state["stateIntParam"]);
                }

                if (state.ContainsKey("stateStrParam"))
                {
                    param.strParam = Convert.ToString(state["stateStrParam"]);
                }

                if (state.ContainsKey("stateFloatParam"))
                {
                    param.floatParam = Convert.ToSingle(state["stateFloatParam"]);
                }

                if (state.ContainsKey("stateVec3xParam") &&
                    state.ContainsKey("stateVec3yParam") &&
                    state.ContainsKey("stateVec3zParam"))
                {
                    param.vec3Param = new Vector3
                    {
                        x = Convert.ToSingle(state["stateVec3xParam"]),
                        y = Convert.ToSingle(state["stateVec3yParam"]),
                        z = Convert.ToSingle(state["stateVec3zParam"]),
                    };
                }

                // The pose is applied before SyncRemoteState, so the state is entered at the
                // received pose.
                if (!CharacterManager.IsLockingCharacters())
                {
                    this.character.cachedTransform.position = pos;
                    this.character.cachedTransform.rotation = rot;
                }
                this.character.SyncRemoteState(stateName, param);
            }
            else if (!CharacterManager.IsLockingCharacters())
            {
                this.character.cachedTransform.position = pos;
                this.character.cachedTransform.rotation = rot;
            }
        }
        else if (!CharacterManager.IsLockingCharacters())
        {
            this.character.cachedTransform.position = pos;
            this.character.cachedTransform.rotation = rot;
        }
    }

    class Fixed
    {
        public const int FRACT_BITS = 7;

        public static int FromFloat(float v)
        {
            return (int)(v * (1 << FRACT_BITS));
        }

        public static float ToFloat(int v)
        {
            return v / (float)(1 << FRACT_BITS);
        }
    }
}
