/*
 * A treasure box placed in battle polls the self player's position every 0.1 seconds. When the
 * player enters or leaves a cone in front of the box, the box registers or unregisters itself with
 * that player and shows or hides a tip saying whether it can be opened. Open hides the tip,
 * records the opening player and switches the AI behaviour to the open state; setting isOpened
 * also ends the polling loop. The tip texts and key requirement come from the RewardManager data
 * looked up in Init.
 */
using UnityEngine;
using System.Collections;
using SimpleJson;
using AIBehavior;

public class TreasureBox : MonoBehaviour
{
    const float DEFAULT_PIVOT_HEIGHT_OFFSET = 0.1f;

    public bool isOpened { get; private set; }
    public int treasureBoxID { get; private set; }
    public Player playerToGainReward { get; private set; }

    private bool isPlayerDetected;
    /// <summary>
    /// Computed once in Awake, so later changes to detectionAngle do not affect detection until the
    /// next Awake.
    /// </summary>
    private float detectionAngleCos;
    /// <summary>
    /// One cached wait object is reused on every loop iteration instead of allocating a new one
    /// each time.
    /// </summary>
    private WaitForSeconds updateStatusWait = new WaitForSeconds(0.1f);
    private string tipTextLocked;
    private string tipTextOpenable;

    public int treasureBoxGuid { get; set; }
    public string openStateName = "Open";
    public float detectionRadius = 1.0f;
    public float detectionAngle = 90.0f;
    public float tipHeightOffset = DEFAULT_PIVOT_HEIGHT_OFFSET;

    #region Unity interface
    void Awake()
    {
        detectionAngleCos = MathHelper.CosDegree(detectionAngle);
        isOpened = false;

        Transform tipTextPivot = UtilEx.GetFloatingPivot(transform, "HudTextPivot", tipHeightOffset);

        Messenger.Broadcast<GameObject, Transform>("OnAddTipText", this.gameObject, tipTextPivot);
    }

    void OnDestroy()
    {
        Singleton<BattleManager>.Instance.UnregisterSceneObject(this);

        Messenger.Broadcast<GameObject>("OnRemoveTipText", this.gameObject);
    }

    void Start()
    {
        Singleton<BattleManager>.Instance.RegisterSceneObject(this);

        StartCoroutine(UpdateStatus());
    }

    void Update() { }
    #endregion

    /// <summary>
    /// tipTextLocked is set only when the box needs a key item whose data is found, and
    /// tipTextOpenable only when the box data exists; otherwise they keep their earlier values.
    /// </summary>
    public void Init(int id)
    {
        treasureBoxID = id;
        playerToGainReward = null;

        TreasureBoxData data = RewardManager.GetTreasureBoxData(treasureBoxID);
        if (data != null)
        {
            tipTextOpenable = Localization.Get("UIBattle_TreasureBoxTip_Openable");
            if (data.keyItemID > 0)
            {
                ItemData itemData = ItemDataManager.GetItemData(data.keyItemID);
                if (itemData != null)
                {
                    tipTextLocked = string.Format(Localization.Get("UIBattle_TreasureBoxTip_Locked"), itemData.name);
                }
            }
        }
    }

    /// <summary>
    /// isPlayerDetected makes enter and exit fire only on change, not on every poll. The loop
    /// condition is checked after each pass, so the coroutine stops on the first check after Open
    /// sets isOpened.
    /// </summary>
    private IEnumerator UpdateStatus()
    {
        while (!this.isOpened)
        {
            yield return updateStatusWait;

            Player player = CharacterManager.selfPlayer;
            if (player != null)
            {
                if (IsPlayerInTriggerZone(player))
                {
                    if (!isPlayerDetected)  //为避免频繁触发，平时不能频繁初始化
                    {
                        OnPlayerEnterZone(player);
                        isPlayerDetected = true;
                    }
                }
                else
                {
                    if (isPlayerDetected)
                    {
                        OnPlayerExitZone(player);
                        isPlayerDetected = false;
                    }
                }
            }

        }
    }

    private bool IsPlayerInTriggerZone(Player player)
    {
        // The distance is taken from CharacterManager.selfPlayer's position.
        Vector3 deltaPosition = CharacterManager.selfPlayer.transform.position - this.transform.position;

        // A zero offset cannot be normalised for the angle test, so standing exactly on the pivot
        // counts as inside.
        if (deltaPosition == Vector3.zero) return true;

        if (deltaPosition.magnitude > detectionRadius) return false;

        // Always detected in full-turn direction
        if (detectionAngleCos == -1.0f) return true;

        float dot = Vector3.Dot(this.transform.forward, deltaPosition.normalized);
        // With detectionAngle 60 the cosine is 0.5; a player 45 degrees off forward gives a dot
        // product of about 0.707, which is at least 0.5, so the player is detected.
        return dot >= detectionAngleCos;
    }

    private void OnPlayerEnterZone(Player player)
    {
        player.RegisterAvailableTreasureBox(this);

        string tipText = RewardManager.HasKeyForTreasureBox(treasureBoxID) ? tipTextOpenable : tipTextLocked;
        Messenger.Broadcast<GameObject, bool, string>("OnShowTipText", this.gameObject, true, tipText);
    }

    private void OnPlayerExitZone(Player player)
    {
        player.UnregisterAvailableTreasureBox(this);

        Messenger.Broadcast<GameObject, bool, string>("OnShowTipText", this.gameObject, false, string.Empty);
    }

    public void Open(Player player)
    {
        // A second Open call does nothing, so the reward player is set only once.
        if (isOpened) return;

        Messenger.Broadcast<GameObject, bool, string>("OnShowTipText", this.gameObject, false, string.Empty);
        player.UnregisterAvailableTreasureBox(this);

        playerToGainReward = player;

        AIBehaviors behaviors = GetComponent<AIBehaviors>();
        if (behaviors != null)
        {
            behaviors.ChangeActiveStateByName(openStateName, null);
        }

        isOpened = true;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;

        Vector3 rayStartPoint = this.transform.position + Vector3.up * 0.5f;
        // Draws a fan of rays every 5 degrees from minus to plus detectionAngle around forward,
        // matching the cone that IsPlayerInTriggerZone tests.
        for (float a = -detectionAngle; a < detectionAngle; a += 5.0f)
        {
            Vector3 rayDir = CommonExtern.RotateByUp(this.transform.forward, a);
            Gizmos.DrawRay(rayStartPoint, rayDir * detectionRadius);
        }
    }
}
