/*
 * Builds a full-screen clickable mask sprite under this object and closes a target UI when the
 * mask or an optional button is clicked. It also plays open and close sounds as the object is
 * enabled and disabled. Awake resolves the target, creates the mask and wires clicks to OnClose,
 * and OnEnable sets a time before which clicks are ignored. A close goes to onClose if it is set;
 * otherwise UI-type targets are closed by name through the Lua helper and other types are
 * deactivated. Mask look and sounds come from UIGlobalSettings.
 */
using System;
using UnityEngine;

public class UICloseMask : MonoBehaviour
{
    public enum UIType
    {
        None,
        UI,
        SecondaryUI,
    }

    public GameObject closeTarget;
    public GameObject closeOnButton;
    /// <summary>
    /// Chooses the sounds, the mask colour and the close path; None plays no sounds and uses the
    /// default colour.
    /// </summary>
    public UIType uiType = UIType.SecondaryUI;
    public int depth = -1;
    public bool closeOnClick = true;
    /// <summary>
    /// Seconds after each enable during which clicks are ignored; 0 accepts clicks at once.
    /// </summary>
    public float validationDelay = 0f;
    public bool soundEnabled = true;
    public bool colorEnabled = true;
    public Action onClose { get; set; }
    public string uiName { get; private set; }

    /// <summary>
    /// Absolute Time.time set in OnEnable; OnClose returns early while the clock is below it.
    /// </summary>
    private float validationTime;

    UIGlobalSettings.UIOptions.CloseMaskOptions uiOptions { get { return UIGlobalSettings.Instance.uiOptions.closeMask; } }
    UIGlobalSettings.SoundOptions.CloseMaskOptions soundOptions { get { return UIGlobalSettings.Instance.soundOptions.closeMask; } }

    /// <summary>
    /// Atlas handle from CreateMask, released in OnDestroy only while the resource manager is still
    /// valid.
    /// </summary>
    Resource loadedRes;

    void Awake()
    {
        if (closeTarget == null)
        {
            closeTarget = gameObject;
        }
        // Strips the instantiation suffix, so a clone named "Shop(Clone)" reports "Shop", the name
        // passed to the Lua close call.
        uiName = closeTarget.name.Replace("(Clone)", string.Empty);
        GameObject mask = CreateMask(gameObject);

        if (closeOnClick)
        {
            // Assignment replaces rather than adds to any earlier click handler on that object.
            UIEventListener.Get(mask).onClick = OnClose;
        }
        if (closeOnButton)
        {
            UIEventListener.Get(closeOnButton).onClick = OnClose;
        }
    }

    void OnDestroy()
    {
        if (ResourceManager.isValid && loadedRes != null)
        {
            ResourceManager.Instance.Unload(loadedRes, false);
        }
    }

    void OnClose(GameObject go)
    {
        // With a delay of 0.5 and an enable at time 10, a click at 10.3 does nothing and one at
        // 10.6 closes.
        if (Time.time < validationTime)
        {
            return;
        }

        if (onClose != null)
        {
            onClose();
        }
        else
        {
            // A missing Lua handler makes this a silent no-op.
            if (uiType == UIType.UI)
            {
                if (LuaFunctionHelper.CloseUI != null)
                    LuaFunctionHelper.CloseUI(uiName);
            }
            else
            {
                if (closeTarget.activeSelf)
                {
                    closeTarget.SetActive(false);
                }
            }
        }
    }

    void OnEnable()
    {
        if (soundEnabled)
        {
            switch (uiType)
            {
                case UIType.UI:
                    SafePlaySound(soundOptions.openUI);
                    break;
                case UIType.SecondaryUI:
                    SafePlaySound(soundOptions.openSecondaryUI);
                    break;
                default:
                    break;
            }
        }
        validationTime = Time.time + validationDelay;
    }

    void OnDisable()
    {
        if (soundEnabled)
        {
            switch (uiType)
            {
                case UIType.UI:
                    SafePlaySound(soundOptions.closeUI);
                    break;
                case UIType.SecondaryUI:
                    SafePlaySound(soundOptions.closeSecondaryUI);
                    break;
                default:
                    break;
            }
        }
    }

    void SafePlaySound(FmodAudioClip clip)
    {
        if (clip != null)
        {
            NGUITools.PlaySound(clip);
        }
    }

    GameObject CreateMask(GameObject parent)
    {
        var mask = NGUITools.AddWidget<UISprite>(parent);
        mask.gameObject.AddComponent<BoxCollider>();
        mask.name = uiOptions.name;
        mask.autoResizeBoxCollider = true;
        mask.depth = depth;
        mask.color = GetSpriteColor();
        // Double the screen resolution so the mask covers the screen wherever the panel sits;
        // 1920x1080 gives a 3840x2160 sprite.
        mask.width = Screen.currentResolution.width * 2;
        mask.height = Screen.currentResolution.height * 2;
        mask.transform.position = Vector3.zero;
        // The atlas arrives through a callback, so the sprite has only its colour until then, and
        // a null prefab leaves it without an atlas.
        loadedRes = ResourceManager.Instance.LoadAtlas(uiOptions.atlas, (prefab) =>
          {
              if (prefab != null)
              {
                  UIAtlas atlas = prefab.GetComponent<UIAtlas>();
                  mask.atlas = atlas;
                  mask.spriteName = uiOptions.sprite;
              }
          });
        return mask.gameObject;
    }

    Color GetSpriteColor()
    {
        if (colorEnabled)
        {
            switch (uiType)
            {
                case UIType.UI:
                    return uiOptions.colorForUI;
                case UIType.SecondaryUI:
                    return uiOptions.colorForSecondaryUI;
                default:
                    break;
            }
        }

        // Reached when colour is disabled or the type is None.
        return uiOptions.defaultColor;
    }

    public void Close()
    {
        // OnClose ignores its argument, so this follows the same delay and close rules as a click.
        OnClose(null);
    }
}
