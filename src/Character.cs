/*
 * Drives a pooled gameplay character: Awake wires the state machine, status effect repository,
 * shadow and movement components, Start records the initial position and starts network syncing,
 * and the pool spawn and despawn callbacks reset or tear down that runtime state. Status effects
 * are added and removed here and mirrored to peers as reliable sync events, whose string, int and
 * float arguments must keep matching positions on sender and receiver. While the sync agent is a
 * slave, adding and removing effects is refused unless the call is marked as syncing, and the
 * state machine's change handler returns true unless ForceChangeState is making the change. The
 * class also keeps a superior and subordinate tree for passing string commands, activates itself
 * by camera frustum tests, and broadcasts dialogue, FX and sound requests to shared managers.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using StatusEffectNameSpace;
using PathologicalGames;


/// <summary>
/// Character logic that relies on a CharacterMoveAgent on the same object; Awake fetches it and
/// SimulateMove calls it with no null check.
/// </summary>
[RequireComponent(typeof(CharacterMoveAgent))]
public class Character : GameplayObject
{
    public GameObject shadowPrefab;
    public Vector3 shadowOffset;
    public Transform projectileLaunchPoint;
    public float shadowScale = 1.0f;

    /// <summary>
    /// Null means no position has been set yet; Start fills it from the transform only in that
    /// case, so a value set earlier through initialPosition is kept.
    /// </summary>
    private Vector3? _initPos = null;
    protected AIBehavior.AIBehaviors fsm;
    protected Animation animCom = null;
    protected StatusEffectRepository effectRepository = null;
    /// <summary>
    /// Set only for the duration of ForceChangeState's call into the state machine;
    /// ChangeStateHandler reads it to let a slave's forced change through.
    /// </summary>
    private bool canSlaveChangeState = false;

    /// <summary>
    /// Dialogue IDs already shown with triggerOnce; cleared in OnSpawned, so "once" means once per
    /// spawn.
    /// </summary>
    private List<string> triggeredDialogue3Ds = new List<string>();

    public Action onSpawned;

    /// <summary>
    /// Raised by every FixedUpdate and cleared by LateUpdate, so syncAgent.Update runs at most once
    /// per rendered frame, and only in frames that had at least one physics step.
    /// </summary>
    private bool needNetworkSyncing = false;
    public CharacterSyncAgent syncAgent;

    private string originName;
    /// <summary>
    /// Set to this in Awake and by SetSuperior(null), so a character without a parent is its own
    /// superior.
    /// </summary>
    protected Character superior;

    protected List<Character> subordinates = new List<Character>();	

    public Character()
    {
        // Created in the constructor so the agent already exists when Awake, Start and the status
        // callbacks use it.
        syncAgent = new CharacterSyncAgent(this);
    }

    public delegate void EventAttrChange(string name, string attribName, float amount);
    public event EventAttrChange OnAttrChange;

    public delegate void EventOnCurrentStateChanged(string stateName);
    public event EventOnCurrentStateChanged OnCurrentStateChangedEvent;

    // is character allowed for interaction?
    public virtual bool interactive
    {
        get
        {
            return true;
        }
    }

    // is building or not
    public virtual bool isBuilding { get { return false; } }
    public float bodyRadius { get; private set; }
    public GameObject shadow { get; private set; }

    public bool locked { get; protected set; }

    public string fxClass { get; set; }

    public CharacterMoveAgent moveAgent { get; private set; }
    public StatusController statusController { get; private set; }
    public CharacterController characterController { get; private set; }

    /// <summary>
    /// Starts as a 5-unit cube, extents 2.5; Awake widens it by the controller size, e.g. radius
    /// 0.5 and height 2 give extents (3, 4.5, 3). Used only for the frustum test.
    /// </summary>
    private Bounds characterBounds = new Bounds(Vector3.zero, Vector3.one * 5.0f);

    // initial position
    public Vector3 initialPosition
    {
        get
        {
            // Reads as Vector3.zero until a value is set or Start records the spawn position.
            return _initPos == null ? Vector3.zero : (Vector3)_initPos;
        }
        set
        {
            _initPos = value;
        }
    }

    //movement speed
    public float movementSpeed { get; set; }
    public float rotationSpeed { get; set; }

    public bool simulateMove { get; set; }

    public Transform cachedTransform { get; set; }

    public virtual StatusEffectRepositoryFlag effectRepositoryFlag
    {
        get
        {
            return StatusEffectRepositoryFlag.Common;
        }
    }

    public int m_networkID;
    public virtual int networkID
    {
        get
        {
            // A zero ID is treated as unassigned and built from the game object on first read,
            // then cached; a value set through the setter is kept as is.
            if (m_networkID == 0)
                m_networkID = CharacterSyncAgent.MakeNetID(gameObject);
            return m_networkID;
        }

        set
        {
            m_networkID = value;
        }
    }

    public virtual bool allowDeactivatedByViewport
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Shared by all characters as a scratch buffer and fully rewritten before each frustum test.
    /// </summary>
    private static Plane[] camPlanes = new Plane[6];
    private bool isDeactivatedByViewport = false;

    protected virtual void PreloadFXs()
    {
        // Walks every state of the machine; PreloadStateFXs skips states that are not
        // AnimationBasedState.
        AIBehavior.BaseState[] states = fsm.GetAllStates();
        foreach (AIBehavior.BaseState state in states)
            PreloadStateFXs(state as AnimationBasedState);
    }

    protected virtual void PreloadStateFXs(AnimationBasedState state)
    {
        if (state == null)
            return;

        CharacterUtils.PreloadBaseFXs(state.stateFXs);
        // Both casts are tried on each state, and each helper returns at once when its cast gave
        // null.
        PreloadAttackStateFXs(state as AttackStateEx);
        PreloadAttackStateAIFXs(state as AttackStateAI);
    }

    private void PreloadAttackStateFXs(AttackStateEx state)
    {
        if (state == null)
            return;

        // Projectile prefabs carry their own state machine, so their FX are collected by walking
        // that machine's states rather than this character's.
        foreach (ProjectileInfo projectileInfo in state.projectiles)
            PreloadProjectileFXs(projectileInfo.projectile);
        foreach (BatchProjectileInfo projectileInfo in state.batchProjectiles)
            PreloadProjectileFXs(projectileInfo.projectile);
        foreach (AttackInfo attackInfo in state.attackInfos)
            CharacterUtils.PreloadHitOnFXs(attackInfo.hitOnEffectProvider);
    }

    private void PreloadAttackStateAIFXs(AttackStateAI state)
    {
        if (state == null)
            return;

        CharacterManager.AddPreloadFX(state.signInfo.baseFX.stateFXName);
    }

    private void PreloadProjectileFXs(GameObject projectile)
    {
        if (projectile == null)
            return;

        AIBehavior.AIBehaviors aiBehaviors = projectile.GetComponent<AIBehavior.AIBehaviors>();
        if (aiBehaviors == null)
            return;

        AIBehavior.BaseState[] states = aiBehaviors.GetAllStates();
        foreach (AIBehavior.BaseState state in states)
        {
            ProjectileBaseState pbState = state as ProjectileBaseState;
            if (pbState != null)
                CharacterUtils.PreloadBaseFXs(pbState.projectileFXs);
        }
    }

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        // Makes the character its own superior until AddSubordinate or SetSuperior links it into a
        // hierarchy.
        superior = this;
        cachedTransform = transform;

        // Each character gets its own repository, built with the flag from effectRepositoryFlag,
        // which subclasses can override.
        effectRepository = StatusEffects.Instance.BuildRepository(gameObject, effectRepositoryFlag);
        statusController = GetComponent<StatusController>();
        characterController = GetComponent<CharacterController>();

        fsm = GetComponent<AIBehavior.AIBehaviors>();
        fsm.onStateChanged += OnStateChanged;
        // Every state change the machine makes is passed to ChangeStateHandler, which the sync
        // logic uses to hold back slave-side changes.
        fsm.stateChangeHandler = new AIBehavior.AIBehaviors.StateChangeHandler(ChangeStateHandler);

        animCom = GetComponent<Animation>();

        moveAgent = GetComponent<CharacterMoveAgent>();

        fsm.sightDistance = 0;

        locked = false;

        // create shadow for this character
        if (shadowPrefab != null)
        {
            shadow = (GameObject)GameObject.Instantiate(shadowPrefab);
            shadow.transform.AttachToParent(transform, false);
            // The shadow grows with controller radius through 5 * (r - r³/(1+r³)): radius 0.5
            // gives about 1.94 and radius 1 gives 2.5, multiplied into shadowScale. Height stays
            // at 1.
            float scale = shadowScale;
            if (characterController != null)
            {
                float r = characterController.radius;
                float r_cubed = Mathf.Pow(r, 3);
                float bonus = 5 * (r - (r_cubed / (1+r_cubed)));
                scale *= bonus;
            }

            shadow.transform.localScale = new Vector3(scale, 1.0f, scale);
            ResetShadowPosition(transform.position);
        }

        if (statusController)
        {
            statusController.Setup(this);
        }
        if (characterController != null)
        {
            characterBounds.extents += new Vector3(characterController.radius, characterController.height, characterController.radius);
        }

        originName = gameObject.name;

        // Taken from the collider once at Awake and not updated afterwards.
        bodyRadius = gameObject.GetColliderRadius();
    }

    protected override void Start()
    {
        base.Start();

        if (_initPos == null)
            _initPos = cachedTransform.position;

        // Copies the root's layer onto all child objects so the whole hierarchy shares one layer.
        gameObject.SetLayerIncludeChildren(gameObject.layer);

        InitNetwork();
        InitUI();
    }

    protected override void OnDestroy()
    {
        CharacterManager.RemoveCharacter(gameObject);
        // Unhooks the handler added in Awake.
        fsm.onStateChanged -= OnStateChanged;
        UnintUI();
        RemoveAllStatusEffects();

        base.OnDestroy();
    }

	// Update is called once per frame
    protected virtual void Update()
    {
        // A locked character skips simulated movement; subclasses overriding Update should keep
        // this guard if they also move.
        if (locked)
            return;

        if (simulateMove)
            SimulateMove();
    }

    protected virtual void LateUpdate()
    {
        if (needNetworkSyncing)
        {
            syncAgent.Update();
            needNetworkSyncing = false;
        }
    }

    // FixedUpdate is called once per frame of physical computation
    private void FixedUpdate()
    {
        needNetworkSyncing = true;
    }

    //called when pooled from pool.
    public virtual void InvokeOnSpawned(SpawnPool pool)
    {
        OnSpawned(pool);
    }

    protected virtual void OnSpawned(SpawnPool pool)
    {
        // Spawning always resets to an unlocked, locally owned character; any slave role must be
        // assigned again after this, for example through ResetNetworkRole.
        locked = false;

        syncAgent.role = CharacterSyncAgent.Role.Local;
        EnableRender(true);
        EnableCollider(true);

        ResetShadowPosition(cachedTransform.position);

        fsm.SetActive(true);
        // Restarts from the machine's initial state so a reused pooled instance does not resume
        // the state it was despawned in.
        fsm.ChangeActiveState(fsm.initialState, null);

        triggeredDialogue3Ds.Clear();

        // Fired last, after rendering, collider, shadow, state and dialogue have been reset.
        if (onSpawned != null)
            onSpawned();
    }

    protected virtual void OnDespawned(SpawnPool pool)
    {
        fsm.SetActive(false);
        ClearFXs();
        RemoveAllStatusEffects();
        CloseDialogue3D();
        ClearStateGlobalAction();
    }

    public void EnableShadow(bool enabled)
    {
        if (shadow != null)
            shadow.SetActive(enabled);
    }

    public void ResetShadowPosition(Vector3 pos)
    {
        if (shadow != null)
        {
            shadow.transform.position = pos;
            // Translate applies the offset in the shadow's own local space after it is moved to
            // pos.
            shadow.transform.Translate(shadowOffset);
        }
    }

    protected virtual void InitNetwork()
    {
        // Calls ScheduledSync three times per second from the first frame; the method is found by
        // its string name, so renaming it stops this timer.
        InvokeRepeating("ScheduledSync", 0.0f, 1.0f/3.0f);

        if (statusController)
        {
            // Local effect changes are sent to peers through these callbacks, and the two
            // registered event names must match those used in OnStatusEffectAdded and
            // OnStatusEffectRemoved.
            statusController.onEffectAdded = OnStatusEffectAdded;
            statusController.onEffectRemoved = OnStatusEffectRemoved;

            syncAgent.RegisterUserEventCallback("AddStatusEffect", OnAddStatusEffectRemotely);
            syncAgent.RegisterUserEventCallback("RemoveStatusEffect", OnRemoveStatusEffectRemotely);
        }
    }

    protected virtual void UninitNetwork()
    {

    }

    public virtual void OnSyncStarted()
    {

    }

    public virtual void OnSyncStopped()
    {

    }

    public void ScheduledSync()
    {
        syncAgent.ScheduledSync();
    }

    public void ResetNetworkRole()
    {
        syncAgent.role = CalcNetworkRole();
        // A character that becomes a slave is unlocked, which also reactivates its state machine
        // and resumes a paused state.
        if (syncAgent.isSlave)
            LockCharacter(false);
    }

    public virtual CharacterSyncAgent.Role CalcNetworkRole()
    {
        return CharacterSyncAgent.Role.Local;
    }

    public virtual void SyncRemoteState(string stateName, AIBehavior.BaseState.InitParam param)
    {
        // Goes through ForceChangeState, so the remote state is applied even while this side is a
        // slave.
        if (!ForceChangeStateByName(stateName, param))
        {
            DebugEx.LogErrorFormatted("Cannot find synced state [{0}] on character [{1}], did you forget to run Game/Gen CharacterStates menu command?.",
                stateName,
                name);
        }
    }

    private void OnStatusEffectAdded(StatusEffect effect, GameObject maker)
    {
        // Arguments are read back by position in OnAddStatusEffectRemotely: name in string 0,
        // level in int 0 (0 when the effect has no data), maker network ID in int 1, duration in
        // float 0.
        syncAgent.SendReliableEventWithArgs("AddStatusEffect", new string[] { effect.name },
            new int[] { effect.effectData != null ? effect.effectData.level : 0, CharacterManager.GetCharacterNetworkID(maker) },
            new float [] { effect.duration });
    }

    private void OnStatusEffectRemoved(StatusEffect effect, bool removeRemotely)
    {
        // The receiver reads removeRemotely from int 0, where 1 means true.
        syncAgent.SendReliableEventWithArgs("RemoveStatusEffect", new string[] { effect.name }, 
            new int[] { removeRemotely ? 1 : 0}, null);
    }

    private void OnAddStatusEffectRemotely(CharacterSyncAgent.UserEvent e)
    {
        string effectName = e.strParam[0];
        float duration = e.floatParam[0];

        int level = e.intParam[0];
        int makerNetId = e.intParam[1];

        FightableCharacter characterMaker = CharacterManager.GetCharacterByNetworkID(makerNetId);
        GameObject maker = characterMaker ? characterMaker.gameObject : null;
        // Level 0 means the sender's effect had no data, so it is rebuilt by name with the sent
        // duration; otherwise the data is looked up by name and level and its configured time is
        // used instead of the sent duration.
        if (level == 0)
        {
            // isSyncing is true so the add passes the slave check in AddStatusEffect.
            AddStatusEffect(effectName, duration, null, maker, BuffType.None, 0, 0, true);
        }
        else
        {
            StatusEffectData data = StatusEffectDataManager.GetStatusEffectData(effectName, level);
            if (data != null)
            {
                AddStatusEffect(data.name, data.time, data, maker, BuffType.None, 0, 0, true);
            }
            else
            {
                DebugEx.LogFormatted("Cannot sync added status effect {0}-{1} from remote.", duration, level);
            }
        }
    }

    private void OnRemoveStatusEffectRemotely(CharacterSyncAgent.UserEvent e)
    {
        string effectName = e.strParam[0];
        bool removeRemotely = e.intParam[0] != 0;
        // Passing isSyncing lets a slave apply the removal its master sent.
        RemoveStatusEffect(effectName, removeRemotely, true);
    }

    private void SimulateMove()
    {
        // Moves along the current facing each frame, e.g. speed 4 at a 0.02 s frame gives a
        // 0.08-unit step.
        Vector3 delta = movementSpeed * Time.deltaTime * cachedTransform.forward;
        moveAgent.Move(delta);
    }

    public virtual void InitCharacter()
    {
        // FX are preloaded once per name the object had in Awake, shared across all characters
        // with that name, and only while a pool named "FX" exists; until then no name is recorded,
        // so a later call can still preload.
        if (!CharacterManager.preloadFXCharacters.Contains(originName) &&
            PoolManager.Pools.ContainsKey("FX"))
        {
            PreloadFXs();
            CharacterManager.preloadFXCharacters.Add(originName);
        }
    }

    public override void EnableRender(bool enabled)
    {
        base.EnableRender(enabled);
        EnableShadow(enabled);
    }

    public AIBehavior.BaseState GetStateByName(string stateName)
    {
        return fsm.GetStateByName(stateName);
    }

    public void ChangeActiveState(AIBehavior.BaseState state)
    {
        fsm.ChangeActiveState(state, null);
    }

    public bool ChangeStateByName(string stateName, bool nullable = false)
    {
        AIBehavior.BaseState state = fsm.GetStateByName(stateName);
        // Uses the object's truth test, so a missing state takes the error or silent branch below.
        if (state)
        {
            ChangeActiveState(state);
            return true;
        }
        else if (!nullable && !isBuilding)
        {
            // if nullable or isBuilding is true, silently ignore
            DebugEx.LogErrorFormatted("Cannot find state [{0}] on character [{1}].", stateName, name);
        }

        return false;
    }

    public bool ForceChangeStateByName(string stateName, AIBehavior.BaseState.InitParam param = null)
    {
        AIBehavior.BaseState state = fsm.GetStateByName(stateName);
        if (state)
        {
            ForceChangeState(state, param);
            return true;
        }

        return false;
    }

    public void ForceChangeState(AIBehavior.BaseState newState, AIBehavior.BaseState.InitParam param = null)
    {
        // The flag is set only around this call so that ChangeStateHandler returns false for it
        // even on a slave, and it is cleared again right after.
        canSlaveChangeState = true;
        fsm.ChangeActiveState(newState, param);
        canSlaveChangeState = false;
    }

    public void SetInitialStateName(String stateName, bool forceToInitialState = false)
    {
        AIBehavior.BaseState state = fsm.GetStateByName(stateName);
        if (state != null)
        {
            fsm.initialState = state;

            // Plays the clip of the state's first animation entry as a preview; the active state
            // changes only when forceToInitialState is true.
            AnimationClip clip = animCom.GetClip(state.animationStates[0].name);
            if (clip)
            {
                animCom.clip = clip;
                animCom.Play();
            }

            if (forceToInitialState)
                ChangeActiveState(state);
        }
    }

    protected virtual void OnStateChanged(AIBehavior.BaseState newState, AIBehavior.BaseState previousState)
    {
        // Does nothing when no listener is attached or the new state is null.
        if (newState != null && OnCurrentStateChangedEvent != null)
            OnCurrentStateChangedEvent(newState.name);
    }

    public string GetCurrentStateName()
    {
        if (fsm.currentState != null)
            return fsm.currentState.name;

        return string.Empty;
    }

    public AIBehavior.BaseState GetCurrentState()
    {
        return fsm.currentState;
    }

    public int GetCurrentStateAnimationFrameDiff()
    {
        AnimationBasedState state = fsm.currentState as AnimationBasedState;
        if (state != null)
            return state.GetAnimationFrameDiff();

        // Zero for states that are not animation based.
        return 0;
    }

    public bool IsStatusEffectValidInScene()
    {
        return statusController != null && BattleManager.Instance.IsInBattleStage();
    }

    // effectTime: if greater than 0, overrides the effect's duration
    public StatusEffect AddStatusEffect(string effectName, GameObject maker)
    {
        return AddStatusEffect(effectName, 0.0f, null, maker, BuffType.None, 0, 0);
    }

    public StatusEffect AddStatusEffect(string effectName, float effectTime, GameObject maker,
                                        BuffType buffType = BuffType.None, float timeBonus = 0, float hpRecoveryBonus = 0)
    {
        return AddStatusEffect(effectName, effectTime, null, maker, buffType, timeBonus, hpRecoveryBonus);
    }

    public StatusEffect AddStatusEffect(StatusEffectData data, GameObject maker, 
                                        BuffType buffType = BuffType.None, float timeBonus = 0, float hpRecoveryBonus = 0)
    {
        return AddStatusEffect(data.name, data.time, data, maker, buffType, timeBonus, hpRecoveryBonus);
    }

    private StatusEffect AddStatusEffect(string effectName, float effectTime, StatusEffectData data,
                                         GameObject maker, BuffType buffType, float timeBonus,
                                         float hpRecoveryBonus, bool isSyncing = false)
    {
        if (!interactive)
            return null;

        // Slaves add effects only through sync events, so a local gameplay add on a slave returns
        // null and nothing is sent.
        if (!isSyncing && syncAgent.isSlave)
            return null;

        if (effectRepository == null)
            return null;

        // find status effect by name
        StatusEffect effect = effectRepository.GetStatusEffect(effectName);
        // The repository only holds effects known to this character, so an unknown name logs an
        // error and returns null.
        if (effect == null)
        {
            DebugEx.LogErrorFormatted("Connot find status effect [{0}] for character [{1}]", effectName, gameObject.name);
            return null;
        }

        if (statusController != null)
        {
            // add the effect
            StatusEffect newEffect = effect;
            // The repository hands back this character's own StatusEffect instance. It is reset
            // and overwritten on every add, so it carries no leftover values from the last add.
            newEffect.assistData.Reset();
            newEffect.assistData.buffType = buffType;
            newEffect.assistData.hpRecoveryBonus = hpRecoveryBonus;

            // An effectTime of 0 or below uses the effect's original duration. timeBonus
            // is then applied as a ratio: a duration of 10 with timeBonus 0.2 becomes 12.
            newEffect.duration = (effectTime > 0 ? effectTime : newEffect.originDuration) * (1 + timeBonus);

            newEffect.effectData = data;
            statusController.AddStatus(newEffect, maker);

            // Runs only after the effect is handed to the status controller; the base
            // implementation is empty.
            OnBuffAdded(maker, effectName, newEffect.effectType);
        }
        else
        {
            DebugEx.LogErrorFormatted("[{0}] is needed for character [{1}] for adding status effect", typeof(StatusController), gameObject.name);
        }

        // Returns the repository's instance even when no status controller exists and the effect
        // was not added.
        return effect;
    }

    public void RemoveStatusEffect(string effectName, bool removeRemotely = false, bool isSyncing = false)
    {
        if (!interactive)
            return;

        // A slave removes locally only when asked to remove remotely or when applying a synced
        // removal.
        if (syncAgent.isSlave && !removeRemotely && !isSyncing)
            return;

        if (statusController != null)
            statusController.RemoveStatus(effectName, syncAgent.isSlave, removeRemotely);
    }

    public void RemoveAllStatusEffects(bool isSyncing = false)
    {
        if (!interactive)
            return;

        if (!isSyncing && syncAgent.isSlave)
            return;

        if (statusController != null)
            statusController.RemoveAllStatuses();
    }

    public StatusEffect GetStatusEffect(string effectName)
    {
        if (statusController)
            return statusController.GetStatus(effectName);

        return null;
    }

    public bool ContainsStatusEffect(string effectName)
    {
        if (statusController)
            return statusController.ContainsStatus(effectName);

        return false;
    }

    public void RemoveAllDebuffs(bool isSyncing = false)
    {
        if (!interactive)
            return;

        if (!isSyncing && syncAgent.isSlave)
            return;

        if (statusController != null)
            statusController.RemoveAllDebuffs();
    }

    public bool ContainsDebuff()
    {
        if (statusController != null)
            return statusController.ContainsDebuff();

        return false;
    }

    public StatusEffect AddBuff(string name, int level, BuffType type, GameObject goMaker = null, float timeBonus = 0, float hpRecoveryBonus = 0, bool loosely = false)
    {
        return AddBuff(name, level, 0.0f, type, goMaker, timeBonus, hpRecoveryBonus, loosely);
    }

    public StatusEffect AddBuff(string name, int level, float time, BuffType type, GameObject goMaker, float timeBonus = 0, float hpRecoveryBonus = 0, bool loosely = false)
    {
        if (!interactive)
            return null;

        StatusEffectData data = StatusEffectDataManager.GetStatusEffectData(name, level);
        if (data != null)
        {
            // Configured data wins over the time argument: a found entry uses its own duration,
            // and time is only used by the loose fallback.
            return AddStatusEffect(data, goMaker, type, timeBonus, hpRecoveryBonus);
        }
        else if (loosely)
        {
            // With loosely set, a missing level entry falls back to the repository effect by name
            // and time, with no data attached.
            return AddStatusEffect(name, time, null, goMaker, type, timeBonus, hpRecoveryBonus);
        }
        else
        {
            DebugEx.LogErrorFormatted("Cannot find status config: {0} - {1}", name, level);
            return null;
        }
    }

    public void RemoveBuffs(BuffType type)
    {
        if (!interactive)
            return;

        if (statusController)
        {
            statusController.RemoveAllStatuses(delegate(StatusEffect e)
                {
                    // Only effects that carry data take part, so effects added by name alone are
                    // never removed by buff type.
                    return e.effectData != null && e.assistData.buffType == type;
                });
        }
    }

    public void RemoveBuffs(string tag)
    {
        if (!interactive)
            return;

        if (statusController)
        {
            statusController.RemoveAllStatuses(delegate(StatusEffect e)
                {
                    return e.effectTags.Contains(tag);
                });
        }
    }

    protected virtual void OnBuffAdded(GameObject maker, string buffName, StatusEffectType type)
    {

    }

    public bool IsBuffAvailable(string buffName)
    {
        if (statusController)
            return statusController.IsStatusAvailable(buffName);

        return false;
    }

    public void GetAllStatusEffectNames(List<string> names)
    {
        if (statusController)
        {
            List<StatusEffect> statusList = statusController.GetAllStatuses();
            for (int i = 0; i < statusList.Count; ++i)
                names.Add(statusList[i].name);
        }
    }

    public void LockCharacter(bool locked)
    {
        this.locked = locked;
        // Unlike LockCharacterAI, this also deactivates the state machine and pauses or resumes
        // the current state when it is a GameObjectBaseState.
        fsm.SetActive(!locked);

        if (moveAgent != null)
            moveAgent.Stop();

        GameObjectBaseState state = fsm.currentState as GameObjectBaseState;
        if (state != null)
        {
            if (locked)
                state.Pause();
            else
                state.Resume();
        }
    }

    public virtual void LockCharacterAI(bool locked)
    {
        // A slave is never locked through this path; only the locked flag and movement are
        // touched, not the state machine.
        this.locked = locked && !syncAgent.isSlave;

        if (moveAgent != null)
            moveAgent.Stop();
    }

    protected virtual bool ChangeStateHandler(AIBehavior.BaseState curState, AIBehavior.BaseState newState, out AIBehavior.BaseState finalState)
    {
        finalState = null;

        // Returns true for changes on a slave unless ForceChangeState has set the flag; finalState
        // is always null here.
        if (syncAgent.isSlave && !canSlaveChangeState)
            return true;

        return false;
    }

    public int GetSubordinateCount()
    {
        return subordinates.Count;
    }

    public List<Character> GetSubordiantes()
    {
        return subordinates;
    }

    public Character GetSuperior()
    {
        return superior;
    }
		
	public virtual void SetSuperior(Character sup)
	{
        // Null resets the superior to the character itself, keeping superior non-null.
        superior = sup == null ? this : sup;
	}

    public virtual void AddSubordinate(Character sub)
    {
        // Duplicates and null are ignored; the added character's superior is set to this one.
        if (sub != null && !subordinates.Contains(sub))
        {
            subordinates.Add(sub);
            sub.SetSuperior(this);
        }
	}
		
	public virtual void RemoveSubordinate(Character sub)
	{
        if (sub != null)
        {
            subordinates.Remove(sub);

            // The subordinate's superior is reset only if it still points here, so a link already
            // moved to another character is left alone.
            if (sub.GetSuperior() == this)
                sub.SetSuperior(null);
        }
    }

    public void SendCharacterCommand(CharacterCommand cmd)
    {
        if (cmd.target == CharacterCommand.Target.Superior)
        {
            // A character without a parent is its own superior, so this can call its own handlers.
            if (superior != null && superior.onCharacterCommand != null)
                superior.onCharacterCommand(cmd.command);
        }
        else
        {
            // The index advances only past non-null entries; null entries are removed in place,
            // and the next entry shifts into the same index so none is skipped.
            for (int i = 0; i < subordinates.Count; )
            {
                Character c = subordinates[i];
                if (c != null)
                {
                    if (c.onCharacterCommand != null)
                        c.onCharacterCommand(cmd.command);
                    ++i;
                    continue;
                }

                subordinates.RemoveAt(i);
            }
        }
    }

    public event Action<string> onCharacterCommand;

    public void UpdateActivationByViewport(Camera cam)
    {
        if (!allowDeactivatedByViewport)
            return;

        // Returns when the object was disabled by something other than this culling, so an object
        // disabled elsewhere is never switched back on here.
        if (!(gameObject.activeSelf || isDeactivatedByViewport))
            return;

        characterBounds.center = cachedTransform.position;
        GeometryUtilityUser.CalculateFrustumPlanes(cam, ref camPlanes);
        // True when the bounds box centred on the character touches the camera frustum.
        bool active = GeometryUtility.TestPlanesAABB(camPlanes, characterBounds);

        if (CanChangeActivation(active))
        {
            gameObject.SetActive(active);
            // Records that the culling made the change, which lets the check above bring the
            // object back later.
            isDeactivatedByViewport = !active;

            if (active)
                fsm.ChangeActiveState(fsm.currentState, null);
        }
    }

    public virtual bool CanChangeActivation(bool active)
    {
        // By default activation changes only when the frustum result differs from the object's own
        // active flag.
        return active != gameObject.activeSelf;
    }

    /// <summary>
    /// Shared scratch object; PlayFX overwrites every field it sets before exporting, so no values
    /// carry over between calls.
    /// </summary>
    private static BaseFX fxData = new BaseFX();

    public virtual void InitUI()
    {

    }

    public virtual void UnintUI()
    {
        Messenger.Broadcast<GameObject>("OnDestroyDialogue3D", gameObject);
    }

    public void OpenDiagloue3D(string dialogueID, Dialogue3DOptions options = null)
    {
        if (options != null)
        {
            // The probability roll comes first, so with triggerOnce a failed roll does not mark
            // the dialogue as shown and it can appear on a later try.
            if (!MathHelper.TestRatio(options.probability))
                return;

            if (options.triggerOnce)
            {
                if (triggeredDialogue3Ds.Contains(dialogueID))
                    return;

                triggeredDialogue3Ds.Add(dialogueID);
            }
        }

        OpenDialouge3D(dialogueID, OpenDialogueEventArgs.TextType.DialogueID);
    }

    public void OpenDialogue3DWithText(String text, bool isRichText)
    {
        OpenDialouge3D(text, isRichText ? OpenDialogueEventArgs.TextType.RichText : OpenDialogueEventArgs.TextType.PlainText);
    }

    private void OpenDialouge3D(String text, OpenDialogueEventArgs.TextType textType)
    {
        OpenDialogueEventArgs evt = new OpenDialogueEventArgs();
        evt.go = gameObject;
        // The dialogue is anchored to the floating pivot named "FloatingDialogue3D", placed with
        // the offset from the global character options.
        evt.target = GetFloatingPivot("FloatingDialogue3D");
        evt.text = text;
        evt.textType = textType;
        Messenger.Broadcast<OpenDialogueEventArgs>("OnOpenDialogue3D", evt);
    }

    public void CloseDialogue3D()
    {
        Messenger.Broadcast<GameObject>("OnCloseDialogue3D", gameObject);
    }

    protected Transform GetFloatingPivot(String name)
    {
        return cachedTransform.GetFloatingPivot(name, GameGlobalSettings.Instance.characterOptions.floatingPivotOffset);
    }

    public virtual string GetStateDialogueText(string stateName)
    {
        return null;
    }

    public virtual string GetStateSkillSound(string stateName)
    {
        return null;
    }

    public void PlayFX(string fxName, bool bindRotation = false)
    {
        // Plays once bound to the actor, with no bone, offset or rotation and unit scale.
        PlayFX(fxName, (int)FXBindType.ActorOnce, string.Empty, bindRotation, Vector3.zero, Vector3.zero, Vector3.one);
    }

    public void PlayFX(string fxName, int bindType, string boneName, bool bindRotation,
                       Vector3 offset, Vector3 rotation, Vector3 scale)
    {
        fxData.stateFXName = fxName;
        fxData.bindType = (FXBindType)bindType;
        fxData.bindBoneName = boneName;
        fxData.bindRotation = bindRotation;
        fxData.translate = offset;
        fxData.rotation = rotation;
        fxData.scale = scale;

        // The FX info is exported at once from the shared fxData, before any other PlayFX call can
        // change it.
        FXManager.Instance.Play(fxData.ExportFXInfo(gameObject));
    }

    public void PlaySound(string soundName, float volume = 1f)
    {
        // A new clip descriptor is built on every call, with only the event name set.
        FmodAudioClip clip = new FmodAudioClip();
        clip.eventName = soundName;
        SoundManager.Instance.PlaySound(gameObject, clip, volume);
    }
}
