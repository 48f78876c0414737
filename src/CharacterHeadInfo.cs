/*
 * Drives a character's head panel: icon, name, title, level, class badge, HP, SP, TP and armor
 * bars, experience and arena icon. Load looks up each element once by child name, and each setter
 * does nothing when its element was not found, so one script serves layouts that contain only some
 * elements. StartOpenAnimation fills the HP bar from zero on a repeating timer, and while it runs
 * SetHP, SetArmorHP and SetClassType are ignored. The nested Progress class wraps one bar and its
 * optional value label.
 */
using UnityEngine;
using System;

public class CharacterHeadInfo : MonoBehaviour {

    private UISprite sprHeadIcon = null;
    private UISprite sprClassType = null;
    private UITexture texHeadIcon = null;
    private UILabel labTitle = null;
    private UILabel labName = null;
    private UILabel labLevel = null;

    /// <summary>
    /// When true, SetLevel shows the plain number instead of the Lua formatter's text.
    /// </summary>
    public bool ignoreLvFmt {
      get;
      set;
    }


    private Progress proHP = null;
    private UISprite sprHP = null;
    private Progress proSP = null;
    private Progress proTP = null;
    private Progress proArmorHP = null;

    private UISlider sliderExp;

    private UITexture skyArenaIcon = null;

    /// <summary>
    /// Set while the HP open animation runs; blocks HP, armor HP and class type updates.
    /// </summary>
    private bool isOpenAnimation = false;

    private bool isLoaded;
    // Use this for initialization
    void Awake() {
        Load();
    }
    /// <summary>
    /// Guarded by isLoaded, so it can be called before Awake and still runs only once.
    /// </summary>
    public void Load()
    {
        if (isLoaded)
            return;

        isLoaded = true;

        // Both a sprite and a texture are looked up, and either may be absent.
        GameObject go = CommonExtern.FindChild(this.gameObject, "HeadIcon");
        if (go != null)
        {
            sprHeadIcon = go.GetComponent<UISprite>();
            texHeadIcon = go.GetComponent<UITexture>();
        }

        GameObject nameGo = CommonExtern.FindChild(this.gameObject, "Name");
        if (nameGo != null) {
            labName = nameGo.GetComponent<UILabel>();
        }

        GameObject classTypeGo = CommonExtern.FindChild(this.gameObject, "ClassType");
        if (classTypeGo != null) {
            sprClassType = classTypeGo.GetComponent<UISprite>();
        }

        GameObject titleGo = CommonExtern.FindChild(this.gameObject, "Title");
        if (titleGo != null) {
            labTitle = titleGo.GetComponent<UILabel>();
        }

        GameObject levelGo = CommonExtern.FindChild(this.gameObject, "Level");
        if (levelGo != null) {
            labLevel = levelGo.GetComponent<UILabel>();
        }

        GameObject hpGo = CommonExtern.FindChild(this.gameObject, "HP");
        if (hpGo != null)
        {
            proHP = new Progress(hpGo);
            sprHP = hpGo.GetComponent<UISprite>();
        }

        GameObject spGo = CommonExtern.FindChild(this.gameObject, "SP");
        if (spGo != null)
        {
            proSP = new Progress(spGo);
        }

        GameObject tpGo = CommonExtern.FindChild(this.gameObject, "TP");
        if (tpGo != null)
        {
            proTP = new Progress(tpGo);
        }

        GameObject armorHpGo = CommonExtern.FindChild(this.gameObject, "ArmorHP");
        if (armorHpGo != null)
        {
            proArmorHP = new Progress(armorHpGo);
        }

        GameObject expGo = CommonExtern.FindChild(this.gameObject, "Exp");
        if (expGo) {
            sliderExp = expGo.GetComponent<UISlider>();
        }

        GameObject skyIconGo = CommonExtern.FindChild(this.gameObject, "SkyArenaIcon");
        if (skyIconGo != null)
        {
            skyArenaIcon = skyIconGo.GetComponent<UITexture>();
        }
    }

    /// <summary>
    /// Name color goes to the name label and every label under it; HP color only tints the HP bar
    /// sprite. A null argument leaves that color unchanged.
    /// </summary>
    public void SetColorInfo(Nullable<Color> nameColor,  Nullable<Color> hpColor = null)
    {
        if (nameColor.HasValue && labName != null) {
            labName.color = nameColor.Value;
            foreach (UILabel label in labName.GetComponentsInChildren<UILabel>()) {
                label.color = nameColor.Value;
            }
        }
        if (hpColor.HasValue && sprHP != null) {
            sprHP.color = hpColor.Value;
        }
    }

    public void SetName(string name)
    {
        if (labName != null) {
            labName.text = name;
        }
    }

    public void SetTitleName(string titleName)
    {
        if (labTitle != null) {
            labTitle.text = titleName;
        }
    }

    /// <summary>
    /// Sets the sprite name directly. The texture form is hidden until the asynchronous load
    /// finishes, then shown again even when the loaded object has no UITexture, with no texture in
    /// that case.
    /// </summary>
    public void SetHeadIcon(string headIcon)
    {

        if (headIcon != null && sprHeadIcon != null)
        {
            sprHeadIcon.spriteName = headIcon;
        }
        if (headIcon != null && texHeadIcon != null)
        {
            texHeadIcon.enabled = false;
            ResourceManager.Instance.LoadUITexture(headIcon, (obj) => {
                UITexture temp = obj.GetComponent<UITexture>();
                if (temp != null)
                {
                    texHeadIcon.mainTexture = temp.mainTexture;
                }
                else
                {
                    texHeadIcon.mainTexture = null;
                }
                texHeadIcon.enabled = true;
            });
        }
    }

    /// <summary>
    /// Uses the Lua formatter's text when one is registered and ignoreLvFmt is false, otherwise the
    /// bare number such as 25.
    /// </summary>
    public void SetLevel(int level)
    {
        if (labLevel != null) {
            if (!ignoreLvFmt && LuaFunctionHelper.GetFormattedLevel != null) {
                labLevel.text = LuaFunctionHelper.GetFormattedLevel(level);
            } else {
                labLevel.text = level.ToString();
            }
        }
    }

    public void SetClassType(int classType)
    {
        if (!isOpenAnimation && sprClassType != null) {
            // Class 3 selects the sprite named class_3.
            sprClassType.spriteName = string.Format("class_{0}", classType);
        }
    }

    public void SetHP(float curHP, float maxHP)
    {
        if (!isOpenAnimation && proHP != null)
        {
            proHP.Update(curHP, maxHP);
        }
    }

    public void SetSP(float curSP, float maxSP)
    {
        if (proSP != null)
        {
            proSP.Update(curSP, maxSP);
        }
    }

    public void SetTP(float curTP, float maxTP)
    {
        if (proTP != null)
        {
            proTP.Update(curTP, maxTP);
        }
    }

    public void SetArmorHP(float curHP, float maxHP)
    {
        if (!isOpenAnimation && proArmorHP != null)
        {
            proArmorHP.Update(curHP, maxHP);
        }
    }

    public void SetExp(float value)
    {
        if (sliderExp) {
            sliderExp.value = value;
        }
    }


    /// <summary>
    /// With an animated HP bar, resets the bar and its shadow to 0 and then steps it every 0.02
    /// seconds; with only a plain slider, sets it full at once. targetValue defaults to a full bar.
    /// </summary>
    public void StartOpenAnimation(float targetValue = 1)
    {
        this.gameObject.SetActive(true);

        if (proHP != null)
        {
            if (proHP.anmSlider)
            {
                proHP.anmSlider.value = 0;
                if (proHP.anmSlider.shandow) {
                    proHP.anmSlider.shandow.value = 0;
                }
                proHP.targetValue = targetValue;
                isOpenAnimation = true;

                // At 0.01 per step, filling to 1 takes 100 steps, about 2 seconds.
                InvokeRepeating("UpdateOpenAnimation", 0f, 0.02f);
            }
            else if (proHP.slider)
            {
                proHP.slider.value = 1;
            }
        }
    }

    /// <summary>
    /// The icon stays hidden if the load callback receives no object.
    /// </summary>
    public void SetSkyArenaIcon(string skyIcon)
    {
        if (skyArenaIcon != null)
        {
            skyArenaIcon.enabled = false;
            ResourceManager.Instance.LoadUITexture(string.Format(skyIcon), (obj) => {
                if (obj)
                {
                    UITexture temp = obj.GetComponent<UITexture>();
                    if (temp != null)
                    {
                        skyArenaIcon.mainTexture = temp.mainTexture;
                    }
                    else
                    {
                        skyArenaIcon.mainTexture = null;
                    }
                    skyArenaIcon.enabled = true;
                }
            });
        }
    }

    /// <summary>
    /// Stops the repeating call and lifts the update block once the bar reaches targetValue.
    /// </summary>
    void UpdateOpenAnimation()
    {
        proHP.anmSlider.value += 0.01f;
        // The shadow, when present, is held at 0 while the bar fills.
        if (proHP.anmSlider.shandow) {
            proHP.anmSlider.shandow.value = 0f;
        }
        if (proHP.anmSlider.value >= proHP.targetValue)
        {
            isOpenAnimation = false;
            CancelInvoke("UpdateOpenAnimation");
        }
    }

    /// <summary>
    /// Drops the references to UI components and clears each bar's references.
    /// </summary>
    void OnDestroy()
    {

        skyArenaIcon = null;
        sliderExp = null;

        sprHeadIcon = null;
        texHeadIcon = null;
        sprHP = null;

        if (proHP != null)
            proHP.Clear();

        if (proSP != null)
            proSP.Clear();

        if (proTP != null)
            proTP.Clear();

        if (proArmorHP != null)
            proArmorHP.Clear();
    }

    /// <summary>
    /// Wraps one bar: an animated slider takes precedence over a plain slider, and a child named
    /// Label shows the raw values.
    /// </summary>
    public class Progress {

        public UISlider slider = null;
        public UIAnimatedSlider anmSlider = null;
        public UILabel label = null;
        public float targetValue = 1;

        public Progress(GameObject go)
        {
            slider = go.GetComponent<UISlider>();
            anmSlider = go.GetComponent<UIAnimatedSlider>();
            Transform labTrans = go.transform.Find("Label");
            if (labTrans != null)
            {
                label = labTrans.GetComponent<UILabel>();
            }
        }

        /// <summary>
        /// Current 12.2 of max 100 gives a fill of 0.122 and the label 13 / 100, since both numbers
        /// are rounded up.
        /// </summary>
        public void Update(float cur, float max)
        {
            float value = cur / max;
            if (anmSlider)
            {
                anmSlider.value = value;
            }
            else if (slider)
            {
                slider.value = value;
            }
            if (label)
            {
                label.text = string.Format("{0} / {1}", Mathf.CeilToInt(cur), Mathf.CeilToInt(max));
            }
        }

        public void Clear()
        {
            slider = null;
            anmSlider = null;
            label = null;
        }
    }
}
