/*
 * A diggable ore spot driven by two checks each frame. The first is a one-time trigger when any
 * player comes within triggerRadius. The second fires when the local player enters or leaves
 * digRadius, which registers the point with that player and shows or hides a tip. Dig, called from
 * outside, runs a timer that fills an optional progress bar and switches the AI state. On
 * completion it hides the bar and minimap mark, fires the end and digged callbacks, and tells
 * BattleManager the ore count changed. Cancel returns to idle without completing.
 */
using System;
using UnityEngine;

[RequireComponent(typeof (AIBehavior.AIBehaviors))]
public class OrePoint : MonoBehaviour {
	public String idleStateName = "Idle";
	public String digStateName = "Dig";
	public String completedStateName = "Completed";
	public float triggerRadius = 10f;
	public float digRadius = 3f;
	public float digTime = 1f;
	public GameObject minimapMarkPrefab = null;
	public Color minimapMarkColor = Color.white;
	public float tipHeightOffset = 0.1f;

	public Action onTriggered;
	public Action onDigged;

	public bool isTriggered { get; private set; }
	public bool isDigged { get; private set; }

	bool isInDigZone = false;
	bool isDigging = false;
	float digRemainTime = 0;
	Action onDigEnd;

	AIBehavior.AIBehaviors fsm;
	/// <summary>
	/// Squared radii are cached in Awake so Update can compare sqrMagnitude without a square root;
	/// changing the radii after Awake has no effect.
	/// </summary>
	float sqrTriggerRadius;
	float sqrDigRadius;

	GameObject minimapMarkIns;

	string digTipText = null;
    Transform digBar = null;
    UISlider digSlider = null;
    UILabel digLabel = null;


	void Awake() {
		this.fsm = GetComponent<AIBehavior.AIBehaviors>();
		this.sqrTriggerRadius = triggerRadius * triggerRadius;
		this.sqrDigRadius = digRadius * digRadius;
		this.isTriggered = false;
		this.isDigged = false;

		if (null != this.minimapMarkPrefab) {
            this.minimapMarkIns = GameObject.Instantiate(minimapMarkPrefab) as GameObject;
            this.minimapMarkIns.transform.AttachToParent(transform, false);
            var minimapMarkRenderer = this.minimapMarkIns.GetComponentInChildren<Renderer>();
            var sourceMaterial = minimapMarkRenderer ? minimapMarkRenderer.material : null;
            if (null != sourceMaterial) {
                // The mark gets its own material copy, which is then tinted with minimapMarkColor.
                var markMaterial = new Material(sourceMaterial);
                minimapMarkRenderer.material = markMaterial;
                markMaterial.color = minimapMarkColor;
            }
        }

		var floatingRoot = UtilEx.GetFloatingPivot(this.transform, "HudTextPivot", tipHeightOffset);
		Messenger.Broadcast<GameObject, Transform>("OnAddTipText", gameObject, floatingRoot);
	}

	void OnDestroy() {
		Singleton<BattleManager>.Instance.UnregisterSceneObject(this);
		Singleton<BattleManager>.Instance.NotifyOrePointCountChanged();

		Messenger.Broadcast<GameObject>("OnRemoveTipText", gameObject);
	}

	void Start() {
		Singleton<BattleManager>.Instance.RegisterSceneObject(this);
		Singleton<BattleManager>.Instance.NotifyOrePointCountChanged();

		digTipText = Localization.Get("UIBattle_OrePointTip");
	}

	void Update() {
		UpdateTrigger();
		UpdateDig();
	}

	void UpdateTrigger() {
		if (isTriggered) {
			return;
		}

		// Distances are measured in full 3D, so height difference counts toward the radius.
		for (int i = 0; i < CharacterManager.players.Count; ++i) {
			Player player = CharacterManager.players[i];
			float sqrDistance = (player.transform.position - transform.position).sqrMagnitude;
			if (sqrDistance <= sqrTriggerRadius) {
				OnPlayerEnterTriggerZone();
				break;
			}
		}
	}

	void OnPlayerEnterTriggerZone() {
		this.isTriggered = true;
		CommonExtern.SafeCall(onTriggered);
	}

	void UpdateDig() {
		if (this.isDigged) { return; }

		Player player = CharacterManager.selfPlayer;
		if (!player) { return; }

		// Zone checks pause while digging, so walking away does not cancel; only Cancel or
		// completion ends the dig.
		if (this.isDigging) {
			this.digRemainTime -= Time.deltaTime;
			if (digRemainTime <= 0) { 
				OnDigCompleted();
			} else {
				// Example: digTime 2 with 0.5 s left shows progress 0.75, displayed as 75%.
				UpdateDigBar(1f - this.digRemainTime / this.digTime);
			}
		} else {
			float sqrDistance = (player.transform.position - transform.position).sqrMagnitude;
			// isInDigZone makes enter and exit fire once per crossing instead of every frame.
			if (this.isInDigZone) {
				if (sqrDistance > this.sqrDigRadius) {
					OnPlayerExitDigZone(player);
					this.isInDigZone = false;
				}
			}
			else {
				if (sqrDistance <= this.sqrDigRadius) {
					OnPlayerEnterDigZone(player);
					this.isInDigZone = true;
				}
			}
		}
	}

	void OnPlayerEnterDigZone(Player player) {
		player.RegisterAvailableOrePoint(this);

		Messenger.Broadcast<GameObject, bool, string>("OnShowTipText",
			gameObject, true, this.digTipText);
	}

	void OnPlayerExitDigZone(Player player) {
		player.UnregisterAvailableOrePoint(this);

		Messenger.Broadcast<GameObject, bool, string>("OnShowTipText",
			gameObject, false, string.Empty);
	}

	public void Dig(Player player, Action onEnd){
		// Ignored while digging or once dug, so the first caller's onEnd is the one kept.
		if (this.isDigged || this.isDigging) { return; }

		this.isDigging = true;
		this.digRemainTime = this.digTime;
        this.onDigEnd = onEnd;

		this.fsm.ChangeActiveStateByName(this.digStateName);

		Messenger.Broadcast<OrePoint>("OnDigOrePoint", this);

		Messenger.Broadcast<GameObject, bool, string>("OnShowTipText",
			gameObject, false, string.Empty);
	}

	public void Cancel() {
		if (!this.isDigging) { return; }
		this.isDigging = false;
		// Dropping onDigEnd keeps the cancelled caller from being called back; isInDigZone stays
		// set, so the tip stays hidden until the player leaves and re-enters the zone.
		this.onDigEnd = null;

        if (digBar) {
            digBar.gameObject.SetActive(false);
        }

		this.fsm.ChangeActiveStateByName(this.idleStateName);
	}

	void OnDigCompleted() {
		Player player = CharacterManager.selfPlayer;
		if(player) {
			player.UnregisterAvailableOrePoint(this);
		}

        if (digBar) {
            digBar.gameObject.SetActive(false);
        }

		if (this.minimapMarkIns) {
			this.minimapMarkIns.gameObject.SetActive(false);
		}

		// Set before the callbacks, so a callback that calls Dig again is ignored.
		this.isDigged = true;
		this.isDigging = false;
		CommonExtern.SafeCall(onDigEnd);
		CommonExtern.SafeCall(onDigged);

		this.fsm.ChangeActiveStateByName(this.completedStateName);
		Singleton<BattleManager>.Instance.NotifyOrePointCountChanged();

		Messenger.Broadcast<GameObject, bool, string>("OnShowTipText",
			gameObject, false, string.Empty);
	}

    /// <summary>
    /// The bar is optional; its slider and label are looked up among its children and reset to 0%.
    /// </summary>
    public void SetDigBar(Transform tr) {
        digBar = tr;
        if(digBar) {
            digSlider = digBar.GetComponentInChildren<UISlider>();
            digLabel = digBar.GetComponentInChildren<UILabel>();
            UpdateDigBar(0);
        }
    }

    void UpdateDigBar(float progress) {
        // Clamping keeps the slider and the percent text within 0 to 100 for any input.
        progress = Mathf.Clamp01(progress);            
        if (digSlider) {
            digSlider.value = progress;
        }
        if (digLabel) {
            digLabel.text = string.Format("{0}%", (int)(progress * 100));
        }
    }
    
	void OnDrawGizmosSelected() {
		var pos = transform.position;
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(pos, digRadius);
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(pos, triggerRadius);
	}
}
