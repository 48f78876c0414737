/*
 * Runs the battle HUD. It builds the on-screen battle buttons, forwards their presses to
 * InputManager, and shows or hides their lock masks as the self player's SP and fury change. It
 * also spawns HUD children under HUDRoot that follow world transforms: character name/HP heads,
 * floating damage texts, tip texts, gold tips and dead-position markers. All of it is driven by
 * Messenger events, which are registered in Awake and removed in OnDestroy. Each per-character
 * overlay is stored in a dictionary keyed by the source GameObject's instance ID, so an Add event
 * must arrive before any show, enable or remove event for that object, and those later events do
 * nothing for unknown keys.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleUI : MonoBehaviour
{
    /// <summary>
    /// Provides the color codes and font sizes used by OnChangeHPFloatingText; Awake calls Cache on
    /// it before anything else, so it must be assigned in the inspector.
    /// </summary>
    public HPChangeUIConfig hpChangeUIConifg;

    /// <summary>
    /// InitHUD uses this object itself as the combo text rather than cloning it: it hides it and
    /// adds a UIFollowTarget aimed at comboTextTarget, but only when both fields are set.
    /// </summary>
    public GameObject comboTextPrefab = null;
    public Transform comboTextTarget = null;
    /// <summary>
    /// Hidden again whenever this component is enabled or disabled, so the combo text never carries
    /// over a visibility toggle of the battle UI.
    /// </summary>
    private GameObject comboText = null;
    private GameObject comboTextSprite = null;

    /// <summary>
    /// Cloned once per character under the HUD root; the clone must carry a HUDText component,
    /// otherwise nothing is registered and damage texts for that character are silently dropped.
    /// </summary>
    public GameObject floatingTextPrefab = null;

    /// <summary>
    /// Player characters get floatingCharInfoPrefab and every other FightableCharacter gets
    /// floatingMonInfoPrefab; a null prefab for the matching kind means no head info for that
    /// character.
    /// </summary>
    public GameObject floatingCharInfoPrefab = null;
    public GameObject floatingMonInfoPrefab = null;

    public GameObject floatingCharGoldTipsPrefab = null;
    /// <summary>
    /// Name and HP colors chosen in OnAddFloatingCharInfo by whether the character is friendly to
    /// the self player.
    /// </summary>
    public ColorInfo colorInfo;
    /// <summary>
    /// Per-character head record; showName decides whether ShowFloatingDetail may turn the name
    /// object back on, and hpTweenAlpha, when present, is restarted on every HP change.
    /// </summary>
    public class FloatingCharInfo
    {
        public GameObject instance;
        public FightableCharacter character;
        public UIFollowTarget followTarget;
        public CharacterHeadInfo headInfo;
        public GameObject goName;
        public GameObject goHP;
        public TweenAlpha hpTweenAlpha;
        public bool showName;
    }
    /// <summary>
    /// The three floating-text maps share one key and are filled together in OnAddFloatingText;
    /// ShowFloatingText checks only floatingTexts before indexing the other two.
    /// </summary>
    private Dictionary<int, GameObject> floatingTexts = new Dictionary<int, GameObject>();
    private Dictionary<int, UIFollowTarget> floatingTargets = new Dictionary<int, UIFollowTarget>();
    private Dictionary<int, HUDText> floatingHUDTexts = new Dictionary<int, HUDText>();
    private Dictionary<int, FloatingCharInfo> floatingCharInfoMap = new Dictionary<int, FloatingCharInfo>();
    private Dictionary<int, FloatingCharGoldTips> floatingCharGoldTipsMap = new Dictionary<int, FloatingCharGoldTips>();
    /// <summary>
    /// Tip texts keyed like the other maps; each instance stays hidden until OnShowTipText displays
    /// it.
    /// </summary>
    private Dictionary<int, TipTextInfo> tipTextMap = new Dictionary<int, TipTextInfo>();
    public GameObject tipTextPrefab;
    public GameObject dialogue3DPrefab;
    /// <summary>
    /// Initialised with dialogue3DPrefab in Awake and uninitialised in OnDestroy.
    /// </summary>
    private UIDialogue3DHandler dialogue3DHandler = new UIDialogue3DHandler();

    [System.Serializable]
    public class ColorInfo
    {
        public Color friendName = Color.white;
        public Color friendHP = Color.green;
        public Color opponentName = Color.red;
        public Color opponentHP = Color.red;
    }
    public class TipTextInfo
    {
        public GameObject instance;
        public UIFollowTarget followTarget;
        public UILabel lable;
    }

    /// <summary>
    /// Returns true when the button's lock mask should be shown for the given player.
    /// </summary>
    public delegate bool LockButtonDelegate(Player player);

    /// <summary>
    /// Runtime record for one found button; buttonLock is its optional ReleaseMask child.
    /// </summary>
    private class ButtonInfo
    {
        public GameObject button;
        public GameObject buttonLock;
        public LockButtonDelegate needLockButton;
    }
    /// <summary>
    /// Extra state for the Fury button: the mask sprite's fillAmount shows fury progress and fxRoot
    /// is shown only while the button is unlocked.
    /// </summary>
    private class FuryInfo
    {
        public ButtonInfo buttonInfo;
        public UISprite mask;
        public Transform fxRoot;
    }

    /// <summary>
    /// A null battleKey makes presses of that button do nothing; a null needLockButton means the
    /// button is never locked.
    /// </summary>
    public class ButtonData
    {
        public BattleKeyType? battleKey;
        public LockButtonDelegate needLockButton;

        public ButtonData(BattleKeyType? key, LockButtonDelegate del)
        {
            this.battleKey = key;
            this.needLockButton = del;
        }
    }
    private FuryInfo furyInfo = null;
    private List<ButtonInfo> buttons = new List<ButtonInfo>();
    /// <summary>
    /// Keys are button object names looked up under Frame/Buttons or Frame/RidingRoot, and
    /// OnButtonPressed matches on go.name, so object names must equal these keys. Attack and
    /// RideAttack both send BattleKeyType.Attack; Skill1 to Skill4 check equipped skill slots 0 to
    /// 3.
    /// </summary>
    public static Dictionary<string, ButtonData> battleKeyMap = new Dictionary<string, ButtonData>() {
    {"Attack", new ButtonData(BattleKeyType.Attack, null)},
    {"RideAttack", new ButtonData(BattleKeyType.Attack, null)},
    {"Dodge", new ButtonData(BattleKeyType.Dodge, (player) => NeedLockDodge(player))},
    {"Skill1", new ButtonData(BattleKeyType.Skill1, (player) => NeedLockSkill(player, 0))},
    {"Skill2", new ButtonData(BattleKeyType.Skill2, (player) => NeedLockSkill(player, 1))},
    {"Skill3", new ButtonData(BattleKeyType.Skill3, (player) => NeedLockSkill(player, 2))},
    {"Skill4", new ButtonData(BattleKeyType.Skill4, (player) => NeedLockSkill(player, 3))},
    {"Fury", new ButtonData(BattleKeyType.Fury, (player) => NeedLockFury(player))},
    };

    /// <summary>
    /// Cloned under the HUD root for each OnSpawnPlayerDeadPosition event; it needs a UILabel
    /// somewhere in its children for the name.
    /// </summary>
    public GameObject playerDeadPositionPrefab;

    /// <summary>
    /// The config is cached and the buttons are built before any listener is added, so SP, fury and
    /// HP events can rely on them. Each AddListener has a matching RemoveListener in OnDestroy with
    /// the same name, type arguments and handler; keep the two lists paired.
    /// </summary>
    private void Awake()
    {
        hpChangeUIConifg.Cache();
        dialogue3DHandler.Init(dialogue3DPrefab);
        InitButtons();
        InitHUD();

        Messenger.AddListener<GameObject, Transform>("OnAddFloatingCharInfo", OnAddFloatingCharInfo);
        Messenger.AddListener<GameObject>("OnRemoveFloatingCharInfo", OnRemoveCharInfo);
        Messenger.AddListener<GameObject, bool>("OnEnableFloatingCharInfo", OnEnableCharInfo);
        // The event named OnEnableFloatingCharInfoHP is bound to OnDisableCharInfoHP, which only
        // hides the HP object; senders must use this exact name.
        Messenger.AddListener<GameObject>("OnEnableFloatingCharInfoHP", OnDisableCharInfoHP);

        Messenger.AddListener<GameObject, Transform>("OnAddFloatingText", OnAddFloatingText);
        Messenger.AddListener<GameObject>("OnRemoveFloatingText", OnRemoveFloatingText);
        Messenger.AddListener<GameObject, HPChangeArgs>("OnChangeHPFloatingText", OnChangeHPFloatingText);

        Messenger.AddListener<Player>("OnSelfPlayerSPChanged", OnSelfPlayerSPChanged);
        Messenger.AddListener<Player>("OnSelfPlayerFuryChanged", OnSelfPlayerFuryChanged);

        Messenger.AddListener<bool>("OnShowBattleUI", OnShowBattleUI);

        Messenger.AddListener<GameObject, Transform>("OnAddTipText", OnAddTipText);
        Messenger.AddListener<GameObject>("OnRemoveTipText", OnRemoveTipText);
        Messenger.AddListener<GameObject, bool, string>("OnShowTipText", OnShowTipText);

        Messenger.AddListener<Vector3, string>("OnSpawnPlayerDeadPosition", OnSpawnPlayerDeadPosition);

        Messenger.AddListener<GameObject, Transform>("OnAddFloatingCharGoldTips", OnAddFloatingCharGoldTips);
        Messenger.AddListener<GameObject>("OnRemoveFloatingCharGoldTips", OnRemoveCharGoldTips);
        Messenger.AddListener<GameObject, string, string>("OnShowFloatingCharGoldTips", OnShowFloatingCharGoldTips);
        Messenger.AddListener<GameObject>("OnHideFloatingCharGoldTips", OnHideFloatingCharGoldTips);
        Messenger.AddListener<GameObject, Color>("OnSetCharacterFloatingNameColor", OnSetCharacterFloatingNameColor);
    }

    /// <summary>
    /// Listeners live from Awake to OnDestroy, so they stay active while the GameObject is merely
    /// deactivated.
    /// </summary>
    private void OnDestroy()
    {
        dialogue3DHandler.Uninit();

        Messenger.RemoveListener<GameObject, Transform>("OnAddFloatingCharInfo", OnAddFloatingCharInfo);
        Messenger.RemoveListener<GameObject>("OnRemoveFloatingCharInfo", OnRemoveCharInfo);
        Messenger.RemoveListener<GameObject, bool>("OnEnableFloatingCharInfo", OnEnableCharInfo);
        Messenger.RemoveListener<GameObject>("OnEnableFloatingCharInfoHP", OnDisableCharInfoHP);

        Messenger.RemoveListener<GameObject, Transform>("OnAddFloatingText", OnAddFloatingText);
        Messenger.RemoveListener<GameObject>("OnRemoveFloatingText", OnRemoveFloatingText);
        Messenger.RemoveListener<GameObject, HPChangeArgs>("OnChangeHPFloatingText", OnChangeHPFloatingText);

        Messenger.RemoveListener<Player>("OnSelfPlayerSPChanged", OnSelfPlayerSPChanged);
        Messenger.RemoveListener<Player>("OnSelfPlayerFuryChanged", OnSelfPlayerFuryChanged);

        Messenger.RemoveListener<bool>("OnShowBattleUI", OnShowBattleUI);

        Messenger.RemoveListener<GameObject, Transform>("OnAddTipText", OnAddTipText);
        Messenger.RemoveListener<GameObject>("OnRemoveTipText", OnRemoveTipText);
        Messenger.RemoveListener<GameObject, bool, string>("OnShowTipText", OnShowTipText);

        Messenger.RemoveListener<Vector3, string>("OnSpawnPlayerDeadPosition", OnSpawnPlayerDeadPosition);

        Messenger.RemoveListener<GameObject, Transform>("OnAddFloatingCharGoldTips", OnAddFloatingCharGoldTips);
        Messenger.RemoveListener<GameObject>("OnRemoveFloatingCharGoldTips", OnRemoveCharGoldTips);
        Messenger.RemoveListener<GameObject, string, string>("OnShowFloatingCharGoldTips", OnShowFloatingCharGoldTips);
        Messenger.RemoveListener<GameObject>("OnHideFloatingCharGoldTips", OnHideFloatingCharGoldTips);
        Messenger.RemoveListener<GameObject, Color>("OnSetCharacterFloatingNameColor", OnSetCharacterFloatingNameColor);

        // Battle key state is cleared through InputManager once all listeners are gone.
        InputManager.Instance.ClearBattleKeys();
    }

    /// <summary>
    /// Hiding the combo text on both enable and disable keeps it hidden after OnShowBattleUI
    /// toggles this object.
    /// </summary>
    void OnEnable()
    {
        if (comboText != null) { comboText.SetActive(false); }
    }

    void OnDisable()
    {
        if (comboText != null) { comboText.SetActive(false); }
    }
    /// <summary>
    /// Templates are hidden here; the Add handlers then set each clone's active state themselves,
    /// activating head infos and keeping tip texts and gold tips hidden until shown.
    /// </summary>
    private void InitHUD()
    {
        if (comboTextPrefab != null && comboTextTarget != null)
        {
            comboText = comboTextPrefab;
            comboText.SetActive(false);
            UIFollowTarget ft = comboText.AddComponent<UIFollowTarget>();
            ft.target = comboTextTarget;
        }
        if (floatingCharInfoPrefab != null) { floatingCharInfoPrefab.SetActive(false); }
        if (floatingMonInfoPrefab != null) { floatingMonInfoPrefab.SetActive(false); }
        if (floatingCharGoldTipsPrefab != null) { floatingCharGoldTipsPrefab.SetActive(false); }
    }

    /// <summary>
    /// Each battleKeyMap entry is searched under Frame/Buttons first and then under
    /// Frame/RidingRoot, and entries found in neither are skipped. Frame/Buttons must exist because
    /// Find is called on it for every key, and Frame/RidingRoot must exist whenever a key is absent
    /// from Frame/Buttons.
    /// </summary>
    private void InitButtons()
    {
        Transform btnRoot = transform.Find("Frame/Buttons");
        Transform ridingRoot = transform.Find("Frame/RidingRoot");
        foreach (var kvp in battleKeyMap)
        {
            Transform btnTransform = btnRoot.Find(kvp.Key);
            btnTransform = btnTransform ?? ridingRoot.Find(kvp.Key);

            if (btnTransform != null)
            {
                ButtonInfo btnInfo = new ButtonInfo()
                {
                    button = btnTransform.gameObject,
                    buttonLock = btnTransform.gameObject.FindChild("ReleaseMask"),
                    needLockButton = kvp.Value.needLockButton
                };
                // Lock masks start hidden and are only updated by the first SP or fury event.
                if (btnInfo.buttonLock) { btnInfo.buttonLock.SetActive(false); }

                // onDisable is routed to a release, so a button that is disabled while held still
                // reports key up.
                UIEventListener listener = UIEventListener.Get(btnInfo.button);
                listener.onPress = OnButtonPressed;
                listener.onDisable = OnButtonDisabled;

                buttons.Add(btnInfo);

                // furyInfo is created only when the Fury button has a ReleaseMask; its FX child is
                // optional, and without furyInfo OnSelfPlayerFuryChanged does nothing.
                if (kvp.Key == "Fury" && btnInfo.buttonLock)
                {
                    furyInfo = new FuryInfo()
                    {
                        buttonInfo = btnInfo,
                        mask = btnInfo.buttonLock.GetComponent<UISprite>(),
                        fxRoot = btnTransform.Find("FX")
                    };
                }
            }
        }
    }

    private void OnButtonDisabled(GameObject go)
    {
        OnButtonPressed(go, false);
    }

    /// <summary>
    /// The pressed flag is turned into a BattleKeyState by InputManager before the key is sent;
    /// objects whose names are not in battleKeyMap are ignored.
    /// </summary>
    private void OnButtonPressed(GameObject go, bool pressed)
    {
        if (battleKeyMap.ContainsKey(go.name))
        {
            BattleKeyType? key = battleKeyMap[go.name].battleKey;
            if (key != null)
            {
                BattleKeyState state = InputManager.Instance.GetBattleKeyState(pressed);
                InputManager.Instance.OnBattleKey((BattleKeyType)key, state);
            }
        }
    }

    /// <summary>
    /// Refreshes the lock mask of every active button that has both a lock delegate and a mask, the
    /// Fury button included, but only OnSelfPlayerFuryChanged updates the fury fill and FX.
    /// </summary>
    private void OnSelfPlayerSPChanged(Player player)
    {
        int i = 0, cnt = buttons.Count;
        for (; i < cnt; i++)
        {
            ButtonInfo btn = buttons[i];
            if (btn.button.activeSelf && btn.needLockButton != null && btn.buttonLock)
            { btn.buttonLock.SetActive(btn.needLockButton(player)); }
        }
    }

    /// <summary>
    /// Updates the Fury button's lock, FX and fill together.
    /// </summary>
    private void OnSelfPlayerFuryChanged(Player player)
    {
        if (furyInfo == null) { return; }
        ButtonInfo btn = furyInfo.buttonInfo;
        if (btn.button.activeSelf && btn.needLockButton != null && btn.buttonLock)
        {
            bool locked = btn.needLockButton(player);
            btn.buttonLock.SetActive(locked);
            if (furyInfo.fxRoot) { furyInfo.fxRoot.gameObject.SetActive(!locked); }
            // The fill is only written while locked. For example, if MAX_FURY_VALUE were 100 and
            // furyValue 30, the mask fill would be 1 - 0.3 = 0.7; Clamp01 keeps it between 0 and
            // 1.
            if (locked) { furyInfo.mask.fillAmount = 1 - Mathf.Clamp01((float)player.furyValue / FightableCharacter.MAX_FURY_VALUE); }
        }
    }

    /// <summary>
    /// Fury stays locked until the value reaches MAX_FURY_VALUE.
    /// </summary>
    public static bool NeedLockFury(Player player)
    {
        return player.furyValue < FightableCharacter.MAX_FURY_VALUE;
    }
    public static bool NeedLockDodge(Player player)
    {
        SkillInitiativeData skill = SkillDataManager.GetDodgeSkillData(player);
        // Locks when the flat spRequirement plus spRequirementBonus taken as a share of maxSP is out
        // of reach. With a requirement of 20, a bonus of 0.3 and maxSP 100, curSP must be at least
        // 50. A null skill never locks.
        return skill != null && ((int)skill.spRequirement + (float)skill.spRequirementBonus * player.maxSP > player.curSP);
    }
    /// <summary>
    /// The cost multiplier starts at 1 + nextSkillEnhancement.spCostBonus, and each spDiscount
    /// entry whose buff the player has adds its spCost, with the result floored at 0 after every
    /// step. With a bonus of -0.2 (0.8) and one active discount of -0.3 (0.5), a requirement of 40,
    /// a spRequirementBonus of 0.1 and a maxSP of 200 need 40*0.5 + 20*0.5 = 30 SP. A null skill
    /// never locks.
    /// </summary>
    public static bool NeedLockSkill(Player player, int skillIndex)
    {
        SkillInitiativeData skill = SkillDataManager.GetEquippedSkillData(skillIndex, player);
        float discount = Mathf.Max(0, 1 + player.nextSkillEnhancement.spCostBonus);
        if (skill != null && skill.spDiscount != null && skill.spDiscount.Count > 0)
        {
            for (int i = 0; i < skill.spDiscount.Count; i++)
            {
                if (player.ContainsStatusEffect(skill.spDiscount[i].buffName))
                {
                    discount = Mathf.Max(0, discount + skill.spDiscount[i].spCost);
                }
            }
        }
        // Both the flat and the maxSP-based cost are scaled by the same multiplier and summed before
        // comparing to curSP.
        return skill != null && ((int)skill.spRequirement * discount + (float)skill.spRequirementBonus * player.maxSP * discount > player.curSP);
    }

    /// <summary>
    /// NGUITools.AddChild clones the prefab as a child of HUDRoot.go, so every overlay shares that
    /// parent.
    /// </summary>
    private GameObject AddHUDChild(GameObject prefab)
    {
        return NGUITools.AddChild(HUDRoot.go, prefab);
    }

    /// <summary>
    /// A new empty GameObject placed at pos serves as the world anchor, and the marker is
    /// positioned with a single UpdateOnce rather than following continuously.
    /// </summary>
    private void OnSpawnPlayerDeadPosition(Vector3 pos, string name)
    {
        GameObject childObj = AddHUDChild(playerDeadPositionPrefab);
        childObj.GetComponentInChildren<UILabel>().text = name;
        childObj.SetActive(true);
        UIFollowTarget followTarget = childObj.AddComponent<UIFollowTarget>();
        followTarget.target = new GameObject().transform;
        followTarget.target.position = pos;
        followTarget.UpdateOnce(false);
    }

    /// <summary>
    /// Nothing is created when go, target or tipTextPrefab is null, and the new instance stays
    /// hidden until OnShowTipText.
    /// </summary>
    private void OnAddTipText(GameObject go, Transform target)
    {
        if (go == null || target == null || tipTextPrefab == null) { return; }

        int key = go.GetInstanceID();
        // Tweens may call OnAdd some times in short
        if (tipTextMap.ContainsKey(key)) { return; }

        GameObject childObj = AddHUDChild(tipTextPrefab);
        if (childObj != null)
        {
            UIFollowTarget followTarget = childObj.AddComponent<UIFollowTarget>();
            followTarget.target = target;

            tipTextMap[key] = new TipTextInfo()
            {
                instance = childObj,
                followTarget = followTarget,
                lable = childObj.GetComponentInChildren<UILabel>(),
            };
            childObj.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys the HUD instance and drops the key, so a later OnAddTipText for the same object
    /// builds a fresh one.
    /// </summary>
    private void OnRemoveTipText(GameObject go)
    {
        int key = go.GetInstanceID();
        if (tipTextMap.ContainsKey(key))
        {
            Destroy(tipTextMap[key].instance);
            tipTextMap.Remove(key);
        }
    }

    /// <summary>
    /// When displaying, the text is set (if the prefab has a label) and the position refreshed
    /// before activation; hiding leaves the last text in place.
    /// </summary>
    private void OnShowTipText(GameObject go, bool display, string text)
    {
        int key = go.GetInstanceID();
        if (tipTextMap.ContainsKey(key))
        {
            TipTextInfo info = tipTextMap[key];
            if (display)
            {
                if (info.lable != null)
                {
                    info.lable.text = text;
                }
                info.followTarget.UpdateOnce(false);
            }
            info.instance.SetActive(display);
        }
    }

    /// <summary>
    /// Objects without a FightableCharacter or without a matching prefab get no head info. The head
    /// follows its target even when invisible, and its HP object starts hidden until an HP change
    /// shows it.
    /// </summary>
    private void OnAddFloatingCharInfo(GameObject go, Transform target)
    {
        if (go == null || target == null) { return; }

        int key = go.GetInstanceID();
        // Tweens may call OnAdd some times in short
        if (floatingCharInfoMap.ContainsKey(key)) { return; }

        var character = go.GetComponent<FightableCharacter>();
        if (character == null) { return; }

        var prefab = character is Player ? floatingCharInfoPrefab : floatingMonInfoPrefab;
        if (prefab == null) { return; }

        GameObject childObj = AddHUDChild(prefab);
        if (childObj == null) { return; }
        childObj.SetActive(true);

        var info = new FloatingCharInfo()
        {
            instance = childObj,
            character = character,
            followTarget = childObj.AddComponent<UIFollowTarget>(),
            headInfo = UIUtils.GetLoadedCharacterHeadInfo(childObj),
            goName = childObj.FindChild("Name"),
            goHP = childObj.FindChild("HP"),
        };
        info.followTarget.target = target;
        info.followTarget.disableIfInvisible = false;
        info.followTarget.UpdateOnce(true);
        if (info.goHP)
        {
            info.goHP.SetActive(false);
            info.hpTweenAlpha = info.goHP.GetComponent<TweenAlpha>();
        }

        // Without a self player every character counts as an opponent and gets the opponent
        // colors.
        bool isFriendly = CharacterManager.selfPlayer && FactionManager.Instance.IsFriendlyFaction(CharacterManager.selfPlayer, character);
        info.headInfo.SetColorInfo(isFriendly ? colorInfo.friendName : colorInfo.opponentName,
                                    isFriendly ? colorInfo.friendHP : colorInfo.opponentHP);
        // For players the title is cleared first, so a player whose name is disabled shows no
        // title. Name, level and title are set only when the name is allowed, and the Level object
        // is toggled separately by disableLevelOfCharInfo. Non-player characters never show a
        // name.
        if (info.character is Player)
        {
            var data = (info.character as Player).playerData;
            info.showName = !data.disableNameOfCharInfo;
            info.headInfo.SetTitleName(string.Empty);
            if (info.showName)
            {
                info.headInfo.SetName(data.name);
                info.headInfo.SetLevel((int)data.level);
                info.headInfo.SetTitleName(data.titleName);
                var goLevel = info.instance.FindChild("Level");
                if (goLevel) { goLevel.SetActive(!data.disableLevelOfCharInfo); }
            }
        }
        else
        {
            info.showName = false;
        }
        if (!info.showName && info.goName) { info.goName.SetActive(false); }
        floatingCharInfoMap[key] = info;
    }

    /// <summary>
    /// Replaces the head's color through the single-color SetColorInfo overload; unknown objects
    /// are ignored.
    /// </summary>
    private void OnSetCharacterFloatingNameColor(GameObject go, Color color)
    {
        int key = go.GetInstanceID();
        if (floatingCharInfoMap.ContainsKey(key))
        {
            FloatingCharInfo info = floatingCharInfoMap[key];
            info.headInfo.SetColorInfo(color);
        }
    }

    /// <summary>
    /// Destroys the head instance and forgets the key, so ShowFloatingDetail and the enable
    /// handlers ignore the object afterwards.
    /// </summary>
    private void OnRemoveCharInfo(GameObject go)
    {
        int key = go.GetInstanceID();
        if (floatingCharInfoMap.ContainsKey(key))
        {
            Destroy(floatingCharInfoMap[key].instance);
            floatingCharInfoMap.Remove(key);
        }
    }

    /// <summary>
    /// Re-enabling refreshes the position and hides the HP object again; it reappears only on the
    /// next HP change.
    /// </summary>
    private void OnEnableCharInfo(GameObject go, bool enabled)
    {
        int key = go.GetInstanceID();
        if (floatingCharInfoMap.ContainsKey(key))
        {
            var info = floatingCharInfoMap[key];
            info.instance.SetActive(enabled);
            if (enabled)
            {
                info.followTarget.UpdateOnce(true);
                if (info.goHP) { info.goHP.SetActive(false); }
            }
        }
    }

    /// <summary>
    /// Hides only the HP object and leaves the name as it is.
    /// </summary>
    private void OnDisableCharInfoHP(GameObject go)
    {
        int key = go.GetInstanceID();
        if (floatingCharInfoMap.ContainsKey(key))
        {
            var info = floatingCharInfoMap[key];
            if (info.goHP) { info.goHP.SetActive(false); }
        }
    }

    /// <summary>
    /// Called for every HP change except the SP, TP and LP types. While curHP is above 0 it shows
    /// the name (if allowed) and the HP bar with fresh values and restarts the fade tween; at 0 or
    /// below it hides both.
    /// </summary>
    private void ShowFloatingDetail(GameObject go)
    {
        int key = go.GetInstanceID();
        if (floatingCharInfoMap.ContainsKey(key))
        {
            var info = floatingCharInfoMap[key];
            info.followTarget.UpdateOnce(false);

            if (info.character.curHP > 0)
            {
                if (info.showName && info.goName) { info.goName.SetActive(true); }
                if (info.goHP)
                {
                    info.goHP.SetActive(true);
                    info.headInfo.SetHP(info.character.curHP, info.character.maxHP);
                    if (info.hpTweenAlpha)
                    {
                        info.hpTweenAlpha.ResetToBeginning();
                        info.hpTweenAlpha.PlayForward();
                    }
                }
            }
            else
            {
                if (info.goName) { info.goName.SetActive(false); }
                if (info.goHP) { info.goHP.SetActive(false); }
            }
        }
    }

    /// <summary>
    /// Per-frame following is turned off, so the text's position is refreshed only by UpdateOnce in
    /// ShowFloatingText. The object pool is initialised before HUDText is first used.
    /// </summary>
    private void OnAddFloatingText(GameObject go, Transform target)
    {
        if (go == null || target == null || floatingTextPrefab == null) { return; }

        int key = go.GetInstanceID();
        // Tweens may call OnAdd some times in short
        if (floatingTexts.ContainsKey(key)) { return; }

        GameObject childObj = AddHUDChild(floatingTextPrefab);
        if (childObj == null) { return; }
        HUDText component = childObj.GetComponent<HUDText>();
        if (component != null)
        {
            UIFollowTarget followTarget = childObj.AddComponent<UIFollowTarget>();
            followTarget.target = target;
            followTarget.enableUpdate = false;
            component.InitObjectsPool();
            component.followTarget = followTarget;

            floatingTexts[key] = childObj;
            floatingTargets[key] = followTarget;
            floatingHUDTexts[key] = component;
        }
    }

    /// <summary>
    /// Only floatingTexts loses the key, but that is enough for ShowFloatingText to ignore the
    /// object from then on.
    /// </summary>
    private void OnRemoveFloatingText(GameObject go)
    {
        int key = go.GetInstanceID();
        if (floatingTexts.ContainsKey(key))
        {
            Destroy(floatingTexts[key]);
            floatingTexts.Remove(key);
        }
    }

    /// <summary>
    /// Refreshes the anchor position once, then adds the text to HUDText with a 0 float value and
    /// the given font size.
    /// </summary>
    private void ShowFloatingText(GameObject go, string text, int fontSize)
    {
        int key = go.GetInstanceID();
        if (!floatingTexts.ContainsKey(key)) { return; }
        floatingTargets[key].UpdateOnce(false);
        floatingHUDTexts[key].Add(text, null, 0f, fontSize);
    }

    /// <summary>
    /// Wraps value in NGUI color markup; for example, "-12" with "FF0000" gives "[FF0000]-12[-]".
    /// </summary>
    private static string GetSimpleText(string value, string color)
    {
        return string.Format("[{0}]{1}[-]", color, value);
    }

    /// <summary>
    /// Two colored runs back to back, such as "[FFFFFF]cri[-][FF0000]\n-12[-]"; an empty symbol
    /// leaves an empty first run.
    /// </summary>
    private static string GetFullText(string symbol, string damage, string symbolColor, string damageColor)
    {
        return string.Format("[{0}]{1}[-][{2}]{3}[-]", symbolColor, symbol, damageColor, damage);
    }

    /// <summary>
    /// The HP head is refreshed before the Ignore check, so Ignore changes still update the bar but
    /// show no text.
    /// </summary>
    private void OnChangeHPFloatingText(GameObject go, HPChangeArgs args)
    {
        if (args.type != HPChangeValueType.PlayerSP && args.type != HPChangeValueType.PlayerTP && args.type != HPChangeValueType.PlayerLP)
        {
            ShowFloatingDetail(go);
        }
        if (args.type == HPChangeValueType.Ignore) { return; }

        HPChangeUIConfig config = this.hpChangeUIConifg;

        // Rounds away from zero: -3.2 becomes -4, 3.2 becomes 4 and 0.4 becomes 1. Only an exact 0
        // gives an empty text; positive numbers get a leading plus and negative ones keep their
        // minus.
        int value = args.value < 0 ? Mathf.FloorToInt(args.value) : Mathf.CeilToInt(args.value);
        string text = string.Empty;
        if (value < 0) { text = value.ToString(); }
        else if (value > 0) { text = string.Format("+{0}", value); }

        // Immune and Absorb are handled before the per-type color lookup; Absorb always shows "-0"
        // whatever the value.
        if (args.effect == HPChangeEffect.Immune)
        {
            ShowFloatingText(go, GetFullText("imm", text, config.colorCodeSymbol.immune, config.colorCodeText.immune), config.fontSize.normal);
        }
        else if (args.effect == HPChangeEffect.Absorb)
        {
            ShowFloatingText(go, GetSimpleText("-0", config.colorCodeText.absorb), config.fontSize.normal);
        }
        else
        {
            // The text color comes from the value type, and symbolColor defaults to white for
            // cases that add no symbol.
            string color = config.TextColors[args.type];
            string symbol = string.Empty;
            string symbolColor = "FFFFFF";
            switch (args.effect)
            {
                case HPChangeEffect.Block:
                    // A Block on PlayerAttack uses the dedicated block color; any other type keeps
                    // its own color, both in the small font.
                    if (args.type == HPChangeValueType.PlayerAttack)
                    {
                        ShowFloatingText(go, GetSimpleText(text, config.colorCodeText.block), config.fontSize.small);
                    }
                    else
                    {
                        ShowFloatingText(go, GetSimpleText(text, color), config.fontSize.small);
                    }
                    break;
                case HPChangeEffect.Crit:
                    // For types other than PlayerDamage, the cri symbol is put on its own line
                    // above the number; PlayerDamage crits show only the number, still in the crit
                    // font size.
                    if (args.type != HPChangeValueType.PlayerDamage)
                    {
                        symbol = "cri";
                        symbolColor = config.colorCodeSymbol.crit;
                        text = "\n" + text;
                    }
                    ShowFloatingText(go, GetFullText(symbol, text, symbolColor, color), config.fontSize.crit);
                    break;
                // BreakAttack only changes the font size: PlayerDamage uses specialAtk and other
                // types use normal.
                case HPChangeEffect.BreakAttack:
                    if (args.type != HPChangeValueType.PlayerDamage)
                    {
                        ShowFloatingText(go, GetSimpleText(text, color), config.fontSize.normal);
                    }
                    else
                    {
                        ShowFloatingText(go, GetSimpleText(text, color), config.fontSize.specialAtk);
                    }
                    break;
                // Same layout as Crit, with the bac symbol and the specialAtk font size.
                case HPChangeEffect.BackAttack:
                    if (args.type != HPChangeValueType.PlayerDamage)
                    {
                        symbol = "bac";
                        symbolColor = config.colorCodeSymbol.backAttack;
                        text = "\n" + text;
                    }
                    ShowFloatingText(go, GetFullText(symbol, text, symbolColor, color), config.fontSize.specialAtk);
                    break;
                // Restrain uses the restrain color at specialAtk size except on PlayerDamage,
                // which keeps the type color at normal size.
                case HPChangeEffect.Restrain:
                    if (args.type != HPChangeValueType.PlayerDamage)
                    {
                        ShowFloatingText(go, GetSimpleText(text, config.colorCodeText.restrain), config.fontSize.specialAtk);
                    }
                    else
                    {
                        ShowFloatingText(go, GetSimpleText(text, color), config.fontSize.normal);
                    }
                    break;
                default:
                    ShowFloatingText(go, GetSimpleText(text, color), config.fontSize.normal);
                    break;
            }
        }
    }

    /// <summary>
    /// A struct, so reads from the map are copies, but every field is a reference, so changes made
    /// through a copy still reach the same HUD objects.
    /// </summary>
    public struct FloatingCharGoldTips
    {
        public GameObject instance;
        public FightableCharacter character;
        public UIFollowTarget followTarget;
        public UISprite goldSprite;
        public UILabel goldAmount;
        public UITweener[] goldTweeners;
    }

    /// <summary>
    /// Requires a FightableCharacter and a gold tips prefab. The instance does not follow per frame
    /// and stays hidden until OnShowFloatingCharGoldTips.
    /// </summary>
    private void OnAddFloatingCharGoldTips(GameObject go, Transform target)
    {
        if (go == null || target == null) { return; }

        int key = go.GetInstanceID();
        // Tweens may call OnAdd some times in short
        if (floatingCharGoldTipsMap.ContainsKey(key)) { return; }

        var character = go.GetComponent<FightableCharacter>();
        if (character == null) { return; }

        var prefab = floatingCharGoldTipsPrefab;
        if (prefab == null) { return; }

        GameObject childObj = AddHUDChild(prefab);
        if (childObj == null) { return; }
        childObj.SetActive(true);

        // The prefab must have a Gold child with an Amount child carrying a UILabel, since these
        // lookups are dereferenced directly.
        Transform goldTf = childObj.transform.Find("Gold");
        UILabel goldAmount = goldTf.Find("Amount").GetComponent<UILabel>();
        UISprite goldSprite = goldTf.GetComponent<UISprite>();
        UITweener[] tweeners = goldTf.GetComponents<UITweener>();
        var info = new FloatingCharGoldTips()
        {
            instance = childObj,
            character = character,
            followTarget = childObj.AddComponent<UIFollowTarget>(),
            goldSprite = goldSprite,
            goldAmount = goldAmount,
            goldTweeners = tweeners,
        };
        info.followTarget.target = target;
        info.followTarget.disableIfInvisible = false;
        info.followTarget.enableUpdate = false;
        info.instance.SetActive(false);
        floatingCharGoldTipsMap[key] = info;
    }

    private void OnRemoveCharGoldTips(GameObject go)
    {
        int key = go.GetInstanceID();
        if (floatingCharGoldTipsMap.ContainsKey(key))
        {
            Destroy(floatingCharGoldTipsMap[key].instance);
            floatingCharGoldTipsMap.Remove(key);
        }
    }

    /// <summary>
    /// Toggles a gold tip and refreshes its position when it is enabled.
    /// </summary>
    private void OnEnableCharGoldTips(GameObject go, bool enabled)
    {
        int key = go.GetInstanceID();
        if (floatingCharGoldTipsMap.ContainsKey(key))
        {
            var info = floatingCharGoldTipsMap[key];
            info.instance.SetActive(enabled);
            if (enabled)
            {
                info.followTarget.UpdateOnce(true);
            }
        }
    }

    /// <summary>
    /// The position is refreshed first and the amount text is always replaced, while a null or
    /// empty spriteName keeps the previous sprite. Every tweener is reset and replayed, so repeated
    /// shows restart the animation.
    /// </summary>
    private void OnShowFloatingCharGoldTips(GameObject go, string spriteName, string goldAmount)
    {
        int key = go.GetInstanceID();
        if (floatingCharGoldTipsMap.ContainsKey(key))
        {
            var info = floatingCharGoldTipsMap[key];
            info.followTarget.UpdateOnce(true);
            info.goldAmount.text = goldAmount;
            if (!string.IsNullOrEmpty(spriteName))
            {
                info.goldSprite.spriteName = spriteName;
            }
            info.instance.SetActive(true);
            for (int i = 0; i < info.goldTweeners.Length; i++)
            {
                UITweener tweener = info.goldTweeners[i];
                tweener.ResetToBeginning();
                tweener.PlayForward();
            }
        }
    }

    /// <summary>
    /// Only hides the instance; it stays in the map for later shows.
    /// </summary>
    private void OnHideFloatingCharGoldTips(GameObject go)
    {
        int key = go.GetInstanceID();
        if (floatingCharGoldTipsMap.ContainsKey(key))
        {
            var info = floatingCharGoldTipsMap[key];
            info.instance.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles the whole battle UI object; the Messenger listeners stay registered while hidden, so
    /// a later OnShowBattleUI(true) still arrives.
    /// </summary>
    private void OnShowBattleUI(bool show)
    {
        this.gameObject.SetActive(show);
    }
}
