/*
 * Singleton that moves character replication traffic between CharacterSyncAgent objects and the
 * replicator servers through PomeloClientManager. An agent's buffer is wrapped with the client
 * GUID and the character's network ID, then sent as a notify on the TCP replicator client when
 * reliable or on the other replicator client when not. Incoming onCharStateChange and
 * onReliableStateChange messages both go through HandleStateChange, which finds the slave agent by
 * charID. While syncing is disabled, incoming messages are queued and replayed on enable.
 * RegisterNetEvents must be called before anything is received.
 */
using UnityEngine;

using Pomelo.DotNetClient;
using SimpleJson;
using System;
using System.Collections.Generic;
using LuaInterface;


public class CharacterSyncManager
{
    /// <summary>
    /// Send counters. UpdateStats counts a packet and then resets the per-second counter once more
    /// than a second has passed since lastUpdateTime. For example, after Start at 0 s, sends at 0.2
    /// s and 0.5 s leave it at 2, and a send at 1.3 s raises it to 3 and then sets it to 0.
    /// </summary>
    public class QosData
    {
        /// <summary>
        /// Set only through SetLatency.
        /// </summary>
        public int latency;

        public float lastUpdateTime;
        public int packetSentCntPerSec;
        public int totalSentCnt;
        public float startTime;

        public QosData()
        {
            
        }

        public void UpdateStats()
        {
            ++packetSentCntPerSec;
            ++totalSentCnt;
            var now = Time.realtimeSinceStartup;
            if (now - lastUpdateTime > 1.0)
            {
                lastUpdateTime = now;
                packetSentCntPerSec = 0;
            }
        }

        public void Start()
        {
            lastUpdateTime = startTime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Notify route used for reliable sends on the TCP client; REPLICATION_HANDLER below is used
    /// for unreliable sends.
    /// </summary>
    private const string REPLICATION_TCP_HANDLER = "replicatorTcp.replicationTcpHandler.uploadCharState";
    private const string REPLICATION_HANDLER= "replicator.replicationHandler.uploadCharState";
    
    public bool showCharSyncDataLog = false;
    /// <summary>
    /// Also decides whether received reliable messages are logged, through the swap in
    /// RegisterNetEvents.
    /// </summary>
    public bool showCharSyncReliableDataLog = false;

    /// <summary>
    /// A nonzero ID means a handler is registered. RegisterNetEvents refuses to run while either ID
    /// is nonzero, and UnregisterNetEvents sets both back to 0.
    /// </summary>
    private int onCharStateChangeCallbackID = 0;
    private int onReliableCharStateChangeCallbackID = 0;

    /// <summary>
    /// Sent as __routeID with room requests.
    /// </summary>
    public int __routeID = 0;
    public QosData Qos = new QosData();

    private bool _isEnabled = false;

    /// <summary>
    /// One reused envelope for all agents and both channels; each send overwrites its three keys.
    /// </summary>
    SimpleJson.JsonObject stateChangeEventParam = new SimpleJson.JsonObject();
    /// <summary>
    /// Messages received while disabled, replayed in arrival order on enable and dropped on
    /// disable.
    /// </summary>
    private List<SimpleJson.JsonObject> packagesOnDisable = new List<JsonObject>();
    private CharacterSyncManager()
    {
        this.enableMandatorySync = true;
    }

    private bool _isHostClient = true;
    public bool isHostClient
    {
        get { return _isHostClient; }
        set
        {
            _isHostClient = value;
        }
    }

    private bool _enableMandatorySync = true;
    /// <summary>
    /// Pushes the value to every fightable character's agent. The role-reset methods copy it again
    /// for characters reset later.
    /// </summary>
    public bool enableMandatorySync
    {
        get { return _enableMandatorySync; }
        set
        {
            _enableMandatorySync = value;
            DebugEx.LogFormatted("Char Mandatory Syncing Enabled:{0}", value);
            foreach (var cha in CharacterManager.fightableCharacters)
            {
                cha.syncAgent.enableMandatorySync = value;
            }
        }
    }

    /// <summary>
    /// Enabling replays queued messages, tells characters sync started and restarts Qos timing.
    /// Disabling unregisters network handlers, drops the queue and tells characters sync stopped.
    /// </summary>
    public bool isEnabled
    {
        get { return _isEnabled; }
        set
        {
            _isEnabled = value;
            DebugEx.LogFormatted("Char Syncing Enabled:{0}", value);
            if (_isEnabled)
            {
                // _isEnabled is already true here, so HandleStateChange handles these messages
                // instead of queueing them again.
                foreach (var data in this.packagesOnDisable)
                {
                    HandleStateChange(data, 0);
                }
                OnSyncStateChanged(true);
                Qos.Start();
            }
            else
            {
                UnregisterNetEvents();
				this.packagesOnDisable.Clear();
                OnSyncStateChanged(false);
            }
        }
    }
    private static CharacterSyncManager m_Instace = new CharacterSyncManager();
    public static CharacterSyncManager Instance { get { return m_Instace; } }

    /// <summary>
    /// Each client is looked up through AppFacade on every access and may be null, so callers check
    /// it before use.
    /// </summary>
    Pomelo.DotNetClient.PomeloClient replicationPomeloClient
    {
        get
        {
            return this.pomeloClientManager.replicatorClient;
        }
    }
    Pomelo.DotNetClient.PomeloClient replicationPomeloClientTcp
    {
        get
        {
            return this.pomeloClientManager.replicatorClientTcp;
        }
    }
    Pomelo.DotNetClient.PomeloClient pomeloClient
    {
        get
        {
            return this.pomeloClientManager.pomeloClient;
        }
    }
    
    PomeloClientManager pomeloClientManager
    {
        get
        {
            return AppFacade.Instance.GetManager<PomeloClientManager>("PomeloClientManager");
        }
    }

    public void SetLatency(int latency)
    {
        Qos.latency = latency;
    }
    
    /// <summary>
    /// A message is dropped when charID is missing, the character is unknown or not a slave, or
    /// there is no "state" key. The inner state object goes to the agent for pose and state, and
    /// also to HandleRemoteEvents when it holds an event.
    /// </summary>
    void HandleStateChange(JsonObject data, uint msgID)
    {
        if(!this.isEnabled)
        {
            this.packagesOnDisable.Add(data);
            return;
        }
        var cha = GetRemoteCharByJson(data);
        if (cha == null) { return; }
        if (!data.ContainsKey("state")) { return; }
        var state = data["state"] as JsonObject;
        if (this.showCharSyncDataLog)
        {
            DebugEx.Log("Receive " + state);
        }
        cha.OnReceiveBasicStateChanges(state);
        if (state.ContainsKey("event"))
        {
            cha.HandleRemoteEvents(state);
        }
    }

    /// <summary>
    /// Registers each handler only if its client exists. The reliable wrapper temporarily puts the
    /// reliable log switch in place of showCharSyncDataLog, so received reliable messages are
    /// logged by that switch, then restores the old value.
    /// </summary>
    public void RegisterNetEvents()
    {
        if (this.onCharStateChangeCallbackID != 0 ||
            this.onReliableCharStateChangeCallbackID != 0)
        {
            DebugEx.LogWarning("network events already registered");
            return;
        }
        if(replicationPomeloClient != null)
            onCharStateChangeCallbackID = pomeloClientManager.RegisterNetEvent(
                replicationPomeloClient, "onCharStateChange", HandleStateChange);
        if (this.replicationPomeloClientTcp != null)
            onReliableCharStateChangeCallbackID = pomeloClientManager.RegisterNetEvent(
                replicationPomeloClientTcp, "onReliableStateChange",
                (data, msgID) =>
                {
                    var old = this.showCharSyncDataLog;
                    this.showCharSyncDataLog = this.showCharSyncReliableDataLog;
                    this.HandleStateChange(data, msgID);
                    this.showCharSyncDataLog = old;
                });
    }
    /// <summary>
    /// Zeroing the IDs lets RegisterNetEvents run again later.
    /// </summary>
    void UnregisterNetEvents()
    {
        if (replicationPomeloClient != null)
            pomeloClientManager.UnregisterNetEvent(
            replicationPomeloClient, "onCharStateChange", onCharStateChangeCallbackID);
        if (this.replicationPomeloClientTcp != null)
            pomeloClientManager.UnregisterNetEvent(
            replicationPomeloClientTcp, "onReliableStateChange", onReliableCharStateChangeCallbackID);
        this.onCharStateChangeCallbackID = 0;
        this.onReliableCharStateChangeCallbackID = 0;
    }

    /// <summary>
    /// While disabled, returns without sending or clearing, so the fields stay in the agent's
    /// buffer and go out with its next send after enabling.
    /// </summary>
    public void SendReliableSyncEventToServer(CharacterSyncAgent agent)
    {
        if (!this.isEnabled) return;
        
        SendAgentEvent(agent, agent.reliableEvent, true);
        agent.reliableEvent.Clear();
    }

    public void SendUnreliableSyncEventToServer(CharacterSyncAgent agent)
    {
        if (!this.isEnabled) return;

        SendAgentEvent(agent, agent.localCharStateChangeEvent, false);
        agent.localCharStateChangeEvent.Clear();
    }

    /// <summary>
    /// An empty buffer sends nothing and is not counted by Qos. Otherwise the buffer is wrapped in
    /// the envelope and sent on the chosen channel. If that client is null, nothing is sent, but
    /// the buffer is still cleared and counted.
    /// </summary>
    public void SendAgentEvent(CharacterSyncAgent agent, SimpleJson.JsonObject syncEvent, bool reliable)
    {
        if (syncEvent.Count > 0)
        {
            if (this.showCharSyncDataLog || (reliable && this.showCharSyncReliableDataLog))
            {
                DebugEx.LogFormatted("Send {0}", syncEvent);
            }
            stateChangeEventParam["clientGuid"] = pomeloClientManager.clientGuid;
            stateChangeEventParam["charID"] = agent.character.networkID;
            stateChangeEventParam["state"] = syncEvent;
            if (reliable)
            {
                if (this.replicationPomeloClientTcp != null)
                {
                    pomeloClientManager.Notify(this.replicationPomeloClientTcp, REPLICATION_TCP_HANDLER, stateChangeEventParam);
                }
            }
            else
            {
                if (this.replicationPomeloClient != null)
                {
                    pomeloClientManager.Notify(this.replicationPomeloClient, REPLICATION_HANDLER, stateChangeEventParam);
                }
            }

            syncEvent.Clear();
            Qos.UpdateStats();
        }
    }

    /// <summary>
    /// Returns the agent only when it is a slave, so messages about local or master characters are
    /// ignored. An unknown ID logs a warning and dumps the known IDs.
    /// </summary>
    CharacterSyncAgent GetRemoteCharByJson(SimpleJson.JsonObject json)
    {
        if (!json.ContainsKey("charID"))
        {
            return null;
        }
        int netID = Convert.ToInt32(json["charID"]);
        FightableCharacter cha = CharacterManager.GetCharacterByNetworkID(netID);
        if (cha == null)
        {
            DebugEx.LogWarningFormatted("character {0} not found!", netID);
            CharacterManager.DumpNetIDs();
            return null;
        }
        return cha.syncAgent.isSlave ? cha.syncAgent : null;
    }

    /// <summary>
    /// AutoDetect calls the character's own ResetNetworkRole; any other role is assigned directly.
    /// If syncing is running, OnSyncStarted is called so the character reacts to the new role at
    /// once. An unknown name does nothing.
    /// </summary>
    public void ResetCharacterNetworkRole(string name, CharacterSyncAgent.Role role)
    {
        this.ActionOnCharacter(name, cha =>
        {
            if (role == CharacterSyncAgent.Role.AutoDetect)
            {
                cha.ResetNetworkRole();
            }
            else
            {
                cha.syncAgent.role = role;
            }
            cha.syncAgent.enableMandatorySync = this.enableMandatorySync;
            if (this.isEnabled)
            {
                cha.OnSyncStarted();
            }
        });
    }
    
    /// <summary>
    /// Runs op only when the name resolves to a GameObject that has a Character component.
    /// </summary>
    void ActionOnCharacter(string name, Action<Character> op)
    {
        var go = CharacterManager.GetCharacter(name);
        if (go != null)
        {
            var c = go.GetComponent<Character>();
            if (c)
            {
                op.Invoke(c);
            }
        }
    }

    /// <summary>
    /// Unlike ResetCharacterNetworkRole, does not call OnSyncStarted afterwards.
    /// </summary>
    public void ResetAllCharacterNetworkRole()
    {
        foreach (var cha in CharacterManager.fightableCharacters)
        {
            cha.ResetNetworkRole();
            cha.syncAgent.enableMandatorySync = this.enableMandatorySync;
        }
    }
    public void OnSyncStateChanged(bool started)
    {
        foreach(var cha in CharacterManager.fightableCharacters)
        {
            if(started)
                cha.OnSyncStarted();
            else
                cha.OnSyncStopped();
        }
    }

    /// <summary>
    /// The Local role makes no request and calls back at once with ID 100 and the given pose. A
    /// master sends its pose; other roles send only flags and take the pose from the reply. A
    /// failure code also calls back with ID 100 and the given pose.
    /// </summary>
    public void CreateReplicationObject(CharacterSyncAgent.Role role, int creatorID, string type, Vector3 pos, Vector3 dir, Action<int, Vector3, Vector3> cb)
    {
        if(role == CharacterSyncAgent.Role.Local)
        {
            cb(100, pos, dir);
            return;
        }
        JsonObject d = new JsonObject { 
            { "isMaster", role == CharacterSyncAgent.Role.Master ? 1 : 0 },
            { "creatorID", creatorID },
            { "objType", type },
            { "__routeID", __routeID }};
        if(role == CharacterSyncAgent.Role.Master)
        {
            d["posX"] = pos.x;
            d["posY"] = pos.y;
            d["posZ"] = pos.z;
            d["dirX"] = dir.x;
            d["dirY"] = dir.y;
            d["dirZ"] = dir.z;
        }
        pomeloClientManager.Request("room.roomHandler.createReplicationObject", d, (data, msgID) =>
        {
            if ((int)data["code"] == GameConsts.Code.OK)
            {
                var rtPos = new Vector3((float)data["posX"], (float)data["posY"], (float)data["posZ"]);
                var rtDir = new Vector3((float)data["dirX"], (float)data["dirY"], (float)data["dirZ"]);
                cb((int)data["objID"], rtPos, rtDir);
            }
            else
            {
                cb(100, pos, dir);
            }
        });
    }

    /// <summary>
    /// The response is ignored.
    /// </summary>
    public void SendCustomRoomMessage(string type, string message)
    {
        var req = new JsonObject { { "type", type }, { "message", message }, { "__routeID", this.__routeID } };

        pomeloClientManager.Request("room.roomHandler.sendCustomRoomMessage", req, (data, msgID) =>
        {
        }
        );
    }

    /// <summary>
    /// One instance is reused for every broadcast, so a listener that keeps the reference sees it
    /// overwritten by the next message.
    /// </summary>
    CustomRoomMessage _customRoomMessage = new CustomRoomMessage();

    /// <summary>
    /// Fills the shared instance from the Lua table and broadcasts it as
    /// "OnReceiveCustomRoomMessage".
    /// </summary>
    public void ReceiveCustomRoomMessage(LuaTable data)
    {
        _customRoomMessage.From(data);
        Messenger.Broadcast<CustomRoomMessage>("OnReceiveCustomRoomMessage", _customRoomMessage);
    }
}
