/*
 * Singleton MonoBehaviour that holds UI, sound and function options set in the inspector. On Awake
 * it hooks NGUI's UICamera.onClick to play default click sounds for buttons and toggles that have
 * no sound component of their own.
 */
using System;
using UnityEngine;

public class UIGlobalSettings : MonoBehaviour
{
    public static UIGlobalSettings Instance { get; private set; }

    public UIOptions uiOptions;
    public SoundOptions soundOptions;
    public FunctionOptions functionOptions;

    #region Unity
    void Awake()
    {
        // The last instance to run Awake becomes Instance.
        Instance = this;

        AttachAudioToAll();
    }
    #endregion // Unity

    #region Attach Audio For All

    void AttachAudioToAll()
    {
        UICamera.onClick += (go) =>
        {
            // Objects with their own play-sound component are skipped, so the sound does not play
            // twice.
            if (go.GetComponent<UIPlaySoundEx>() || go.GetComponent<UIPlaySound>())
            {
                return;
            }

            // The button check comes first, so an object with both a button and a toggle plays the
            // button sound.
            if (go.GetComponent<UIButton>() != null)
            {
                SafePlaySound(soundOptions.clickButton);
            }
            else if (go.GetComponent<UIToggle>() != null)
            {
                SafePlaySound(soundOptions.clickToggle);
            }

        };
    }

    void SafePlaySound(FmodAudioClip clip)
    {
        // A missing clip plays nothing.
        if(clip != null)
            NGUITools.PlaySound(clip);
    }

    #endregion // Attach Audio For All

    #region Options

    /// <summary>
    /// Serializable lets Unity edit these nested options inside the component's inspector.
    /// </summary>
    [Serializable]
    public class UIOptions
    {
        [Serializable]
        public class CloseMaskOptions
        {
            public string name;
            public string atlas;
            public string sprite;
            public Color defaultColor;
            public Color colorForUI = Color.white;
            public Color colorForSecondaryUI = Color.white;
        }
        public CloseMaskOptions closeMask;
        public Material[] blackEquipMaterials;
    }

    [Serializable]
    public class SoundOptions
    {
        public FmodAudioClip clickButton;
        public FmodAudioClip clickToggle;
        /// <summary>
        /// This CloseMaskOptions is a separate type from UIOptions.CloseMaskOptions and holds only
        /// sounds.
        /// </summary>
        [Serializable]
        public class CloseMaskOptions
        {
            public FmodAudioClip openUI;
            public FmodAudioClip closeUI;
            public FmodAudioClip openSecondaryUI;
            public FmodAudioClip closeSecondaryUI;
        }
        public CloseMaskOptions closeMask;
    }
    [Serializable]
    public class FunctionOptions
    {
        public GameObject functionLockRoot;
    }
    #endregion
}
