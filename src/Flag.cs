/*
 * Models a capturable point. While no capture is running, Update tests every living player against
 * a zone that is limited by detectionRadius and by a cone around the flag's forward. A player
 * inside gets the flag registered, and the local player is shown the capture tip; a player outside
 * gets it unregistered. StartCaptureFlag only broadcasts a request. The state itself changes later
 * through OnSetFlagState, which stores the state and team, recolours the minimap mark on capture
 * and can switch the attached behaviour state by name. Start and OnDestroy register and unregister
 * the flag with BattleManager.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
    public enum CaptureState
    {
        Neutrality,     // 中立
        Captureing,     // 夺取中
        Captured        // 已夺取
    }

    // 检测区域半径
    public float detectionRadius = 1.0f;

    // 检测区域扇形角度
    public float detectionAngle = 90f;
    /// <summary>
    /// Cosine of detectionAngle, computed once in Awake so the zone test compares a dot product
    /// instead of an angle. Changing detectionAngle after Awake has no effect.
    /// </summary>
    private float detectionAngleCos;

    // 文字头顶位置
    public float tipHeightOffset = 0.1f;

    // 小地图标记
    public GameObject minimapMarkPrefab;
    public Color minimapNormal = Color.white;
    public Color minimapOurs = Color.green;
    public Color minimapOthers = Color.red;

    // 据点属性定义
    public CaptureState captureState { get; set; }
    /// <summary>
    /// 0 means no team holds the flag. OnSetFlagState forces it to 0 whenever the state becomes
    /// Neutrality.
    /// </summary>
    public int captureTeamID { get; set; }

    // flag info
    public int flagID { get; private set; }

    private string flagName;
    private string digTipText;

    // minimap resource
    private GameObject minimapMarkIns;
    private Material minimapMat;

    void Awake()
    {
        captureState = CaptureState.Neutrality;
        detectionAngleCos = MathHelper.CosDegree(detectionAngle);
        captureTeamID = 0;

        // 头顶文字
        Transform tfHudText = UtilEx.GetFloatingPivot(transform, "HudTextPivot", tipHeightOffset);
        Messenger.Broadcast("OnAddTipText", gameObject, tfHudText);

        // minimap
        if (minimapMarkPrefab)
        {
            minimapMarkIns = (GameObject)Instantiate(minimapMarkPrefab);
            minimapMarkIns.transform.AttachToParent(transform, false);

            Renderer minimapMarkRenderer = minimapMarkIns.GetComponentInChildren<Renderer>();
            Material originalMat = minimapMarkRenderer ? minimapMarkRenderer.material : null;
            if (originalMat)
            {
                // The material is copied and assigned back, so SetMinimapColor changes a material
                // held only by this flag's mark.
                minimapMat = new Material(originalMat);
                minimapMarkRenderer.material = minimapMat;
            }
            // This runs even when no material was found; SetMinimapColor then does nothing.
            UpdateMinimapColor();
        }
    }

    void OnDestroy()
    {
        BattleManager.Instance.UnregisterSceneObject(this);

        // tips
        Messenger.Broadcast("OnRemoveTipText", gameObject);
    }

    void Start()
    {
        BattleManager.Instance.RegisterSceneObject(this);

        digTipText = Localization.Get("UIBattle_FlagTip");
    }

    public void Init(int guid, string flagNameID)
    {
        flagID = guid;
        if (!string.IsNullOrEmpty(flagNameID))
        {
            flagName = Localization.Get(flagNameID);
        }

        // Covers an empty name key and an empty lookup result alike, so after Init flagName is
        // never null.
        if (string.IsNullOrEmpty(flagName))
        {
            flagName = string.Empty;
        }
    }

    public bool CheckCanCapture(int teamID)
    {
        // Capture is allowed only when no capture is in progress and the team does not already
        // hold the flag. For example, team 2 on a flag held by team 0 passes, while team 2 on a
        // flag held by team 2 fails.
        if (captureState != CaptureState.Captureing && captureTeamID != teamID)
        {
            return true;
        }

        return false;
    }

    private bool IsPlayerInTriggerZone(Player player)
    {
        // 位置
        Vector3 diff = player.transform.position - transform.position;
        // A player exactly at the flag counts as inside. This also keeps a zero vector away from
        // the normalization below.
        if (diff == Vector3.zero)
        {
            return true;
        }

        if (diff.magnitude > detectionRadius)
        {
            return false;
        }

        // 角度
        if (detectionAngleCos == -1.0f)
        {
            // 全方向检测
            return true;
        }
        else
        {
            float angleCos = Vector3.Dot(transform.forward, diff.normalized);
            // The flag's facing is compared with the direction from the flag to the player, e.g.
            // 90 degrees gives cos 0, so a player within 90 degrees of that facing passes.
            return angleCos >= detectionAngleCos;
        }
    }

    /// <summary>
    /// Update calls this every frame a living player stays inside, so registration and the tip
    /// broadcast repeat each frame, not only on entry. The tip is shown only to the local player,
    /// and only when that player's team does not hold the flag.
    /// </summary>
    private void OnPlayerEnterZone(Player player)
    {
        // 注册到玩家状态
        player.RegisterAvailableFlag(this);

        // UI
        if (player == CharacterManager.selfPlayer && captureTeamID != player.characterTeam)
        {
            Messenger.Broadcast("OnShowTipText", gameObject, true, digTipText);
        }
    }

    /// <summary>
    /// Likewise called every frame for each living player outside the zone, not only at the moment
    /// of leaving.
    /// </summary>
    private void OnPlayerExitZone(Player player)
    {
        // 从玩家状态中注销
        player.UnregisterAvailableFlag(this);

        // UI
        if (player == CharacterManager.selfPlayer)
        {
            Messenger.Broadcast("OnShowTipText", gameObject, false, string.Empty);
        }
    }

    public void StartCaptureFlag(Player player)
    {
        // A request made while a capture is already running is dropped without any broadcast.
        if (captureState == CaptureState.Captureing)
        {
            return;
        }

        // 逻辑
        Messenger.Broadcast("OnStartCaptureFlag", flagID, player.playerID, flagName);

        // UI
        Messenger.Broadcast("OnShowTipText", gameObject, false, string.Empty);
    }

    /// <summary>
    /// A call with the current state is ignored even when teamID or statusName differ.
    /// </summary>
    public void OnSetFlagState(CaptureState state, int teamID, string statusName)
    {
        if (captureState == state)
        {
            return;
        }

        if (state == CaptureState.Neutrality)
        {
            teamID = 0;
        }

        captureState = state;
        captureTeamID = teamID;

        // Only a change to Captured recolours the minimap.
        if (state == CaptureState.Captured)
        {
            // 小地图
            UpdateMinimapColor();
        }

        AIBehavior.AIBehaviors fsm = this.GetComponent<AIBehavior.AIBehaviors>();
        // An empty statusName leaves the behaviour state unchanged.
        if (fsm != null && statusName != string.Empty)
        {
            fsm.ChangeActiveStateByName(statusName, null);
        }
        
    }

    private void UpdateMinimapColor()
    {
        if (captureTeamID == 0)
        {
            SetMinimapColor(minimapNormal);
        }
        else
        {
            Player selfPlayer = CharacterManager.selfPlayer;
            // With no local player, every held flag shows minimapOthers.
            bool isSelfTeam = selfPlayer && captureTeamID == selfPlayer.characterTeam;
            SetMinimapColor(isSelfTeam ? minimapOurs : minimapOthers);
        }
    }

    private void SetMinimapColor(Color color)
    {
        if (minimapMat)
        {
            minimapMat.color = color;
        }
    }

    protected void Update()
    {
        // During a capture no zone checks run, so players are neither registered nor unregistered
        // until the state changes.
        if (captureState != CaptureState.Captureing)
        {
            foreach (Player player in CharacterManager.players)
            {
                if (!player || player.isDead)
                {
                    continue;
                }

                if (IsPlayerInTriggerZone(player))
                {
                    OnPlayerEnterZone(player);
                }
                else
                {
                    OnPlayerExitZone(player);
                }
            }
        }
    }
}
