/*
 * Moves a gate's state machine between open and closed states, either directly or, when gate sync
 * is enabled in the Lua config, through custom room messages. With sync on, only the host client
 * acts on Open and Close, sending a "name|state" command. Each Gate that registered a listener in
 * Awake applies a received command whose name equals its own object name. The listener is removed
 * in OnDestroy under the same flag. In the editor, OnDrawGizmos outlines the collider in yellow.
 */
using UnityEngine;
using AIBehavior;

public class Gate : MonoBehaviour {
    private AIBehaviors fsm;

    void Awake() {
        fsm = GetComponent<AIBehaviors>();
        if (GameConfig.luaConfig.enableGateSync) {
            Messenger.AddListener<CustomRoomMessage>("OnReceiveCustomRoomMessage", this.OnReceiveCustomRoomMessage);
        }
    }

    void OnDestroy() {
        if (GameConfig.luaConfig.enableGateSync) {
            Messenger.RemoveListener<CustomRoomMessage>("OnReceiveCustomRoomMessage", this.OnReceiveCustomRoomMessage);
        }
    }

    void OnReceiveCustomRoomMessage(CustomRoomMessage data) {
        // Other message types share this event and are ignored. A payload like "NorthGate|Opening"
        // splits into exactly two parts, while a gate name containing '|' gives more parts and is
        // never matched.
        if (data.type == "GateCommand") {
            string[] arr = data.message.Split('|');
            if (arr.Length == 2 && arr[0] == this.name) {
                fsm.ChangeActiveStateByName(arr[1]);
            }
        }
    }

    /// <summary>
    /// Builds the payload that OnReceiveCustomRoomMessage parses, so the object name and the state
    /// name must not contain '|'.
    /// </summary>
    void SendCustomRoomMessage(string stateName) {
        string message = string.Format("{0}|{1}", this.name, stateName);
        CharacterSyncManager.Instance.SendCustomRoomMessage("GateCommand", message);
    }

    public void Open() {
        if (GameConfig.luaConfig.enableGateSync) {
            // Non-host clients do nothing here and wait for the host's command. The state check
            // keeps Opening from being sent again while the gate is already opening or open.
            if (CharacterSyncManager.Instance.isHostClient && IsInCloseStates()) {
                SendCustomRoomMessage("Opening");
            }
        }
        else if (IsInCloseStates()) {
            fsm.ChangeActiveStateByName("Opening");
        }
    }

    public void Close() {
        if (GameConfig.luaConfig.enableGateSync) {
            // Mirrors Open: only the host sends Closing, and only from Opened or Opening.
            if (CharacterSyncManager.Instance.isHostClient && IsInOpenStates()) {
                SendCustomRoomMessage("Closing");
            }
        }
        else if (IsInOpenStates()) {
            fsm.ChangeActiveStateByName("Closing");
        }
    }

    bool IsInOpenStates() {
        // A missing FSM or current state counts as neither open nor closed, so Open and Close then
        // do nothing.
        if (fsm == null || fsm.currentState == null) {
            return false;
        }
        return fsm.currentState.name == "Opened" || fsm.currentState.name == "Opening";
    }

    bool IsInCloseStates() {
        if (fsm == null || fsm.currentState == null) {
            return false;
        }
        return fsm.currentState.name == "Closed" || fsm.currentState.name == "Closing";
    }

    void OnDrawGizmos() {
        if (collider == null || !collider.enabled) {
            return;
        }
        Gizmos.color = Color.yellow;
        Gizmos.matrix = transform.localToWorldMatrix;
        // Box and sphere shapes use their local center and size under the transform matrix set
        // above.
        if (collider is BoxCollider) {
            BoxCollider boxCollider = (BoxCollider)collider;
            Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
        }
        else if (collider is SphereCollider) {
            SphereCollider sphereCollider = (SphereCollider)collider;
            Gizmos.DrawWireSphere(sphereCollider.center, sphereCollider.radius);
        }
        else if (collider is MeshCollider) {
            MeshCollider meshCollider = (MeshCollider)collider;
            Gizmos.DrawWireCube(meshCollider.bounds.center, meshCollider.bounds.size);
        }
    }
}
