/*
 * Holds game-wide player preferences as static properties. Init loads them from PlayerPrefs once,
 * and each Apply method refreshes one of them later. For any key that is missing, Init writes the
 * default back to storage, so later reads find a value. Booleans are stored as ints, where 1 means
 * on and any other number means off. The Apply methods only re-read storage, so a caller must save
 * the new value with PlayerPrefs.SetInt before calling one. Changes to music, sound and joystick
 * mode are then announced through Messenger.
 */
using UnityEngine;


public class GameSettings
{
    /// <summary>
    /// These six constants are the PlayerPrefs keys shared by Init, the Apply methods and any code
    /// that saves a preference.
    /// </summary>
    public const string MUSIC_KEY = "zenvovio_EnableMusic";

    public const string SOUND_KEY = "zenvovio_EnableSound";

    public const string JOYSTICK_KEY = "zenvovio_JoystickMode";

    public const string MAP_INDICATOR_KEY = "zenvovio_MapIndicator";

	public const string SLAVE_DAM_TEXT_KEY = "zenvovio_SlaveDamText";

    public const string BATTLE_CARDS_SHOW_KEY = "zenvovio_BattleCardsShow";

    /// <summary>
    /// playFX and fxUsePool are never read from storage; Init resets them to true and false on
    /// every start.
    /// </summary>
    public static bool playFX { get; set; }

    public static bool fxUsePool { get; set; }

    public static bool playSound { get; set; }

    public static bool playMusic { get; set; }

    public static int joystickMode { get; set; }

    public static bool mapIndicator { get; set; }

	public static bool ignoreSlaveDamText { get; set; }

    public static bool battleCardsShow { get; set; }

    /// <summary>
    /// Must run before any property is read; until then every bool is false and joystickMode is 0.
    /// On a first run all six keys are missing, so all six defaults get written.
    /// </summary>
    public static void Init()
    {
        playFX = true;
        fxUsePool = false;
        if (PlayerPrefs.HasKey(SOUND_KEY))
        {
            // Any stored number other than 1, such as 0 or 2, reads as false.
            playSound = PlayerPrefs.GetInt(SOUND_KEY) == 1;
        }
        else
        {
            PlayerPrefs.SetInt(SOUND_KEY, 1);
            playSound = true;
        }

        if (PlayerPrefs.HasKey(MUSIC_KEY))
        {
            playMusic = PlayerPrefs.GetInt(MUSIC_KEY) == 1;
        }
        else
        {
            PlayerPrefs.SetInt(MUSIC_KEY, 1);
            playMusic = true;
        }

        if (PlayerPrefs.HasKey(JOYSTICK_KEY))
        {
            joystickMode = PlayerPrefs.GetInt(JOYSTICK_KEY);
        }
        else
        {
            joystickMode = (int)UIJoystick.Mode.Pinned; //默认左摇杆
            PlayerPrefs.SetInt(JOYSTICK_KEY, joystickMode);
        }

        if (PlayerPrefs.HasKey(MAP_INDICATOR_KEY))
        {
            mapIndicator = PlayerPrefs.GetInt(MAP_INDICATOR_KEY) == 1;
        }
        else
        {
            PlayerPrefs.SetInt(MAP_INDICATOR_KEY, 1);
            mapIndicator = true;
        }
		
		if(PlayerPrefs.HasKey(SLAVE_DAM_TEXT_KEY))
		{
			ignoreSlaveDamText = PlayerPrefs.GetInt(SLAVE_DAM_TEXT_KEY) == 1;
		}else
		{
			PlayerPrefs.SetInt(SLAVE_DAM_TEXT_KEY,1);
			ignoreSlaveDamText = true;
		}

        if (PlayerPrefs.HasKey(BATTLE_CARDS_SHOW_KEY))
        {
            battleCardsShow = PlayerPrefs.GetInt(BATTLE_CARDS_SHOW_KEY) == 1;
        }
        else
        {
            PlayerPrefs.SetInt(BATTLE_CARDS_SHOW_KEY,1);
            battleCardsShow = true;
        }
    }

    /// <summary>
    /// Reads whatever was saved under MUSIC_KEY; a key that was never written reads as 0, which
    /// means off. OnApplyMusic is broadcast even when the value did not change.
    /// </summary>
    public static void ApplyMusic()
    {
        playMusic = PlayerPrefs.GetInt(MUSIC_KEY) == 1;
        Messenger.Broadcast("OnApplyMusic");
    }

    public static void ApplySound()
    {
        playSound = PlayerPrefs.GetInt(SOUND_KEY) == 1;
        Messenger.Broadcast("OnApplySound");
    }

    /// <summary>
    /// Broadcasts only when the stored mode differs from the cached one. For example, cached 1 and
    /// stored 1 sends nothing, while cached 1 and stored 0 updates the cache and broadcasts once.
    /// </summary>
    public static void ApplyJoystickMode()
    {
        int curJoystickMode = PlayerPrefs.GetInt(JOYSTICK_KEY);
        if(joystickMode != curJoystickMode)
        {
            joystickMode = curJoystickMode;
            Messenger.Broadcast("OnApplyPinJoystick");
        }
    }

    /// <summary>
    /// This and the next two Apply methods broadcast nothing, so code using these flags has to read
    /// the property again to see a change.
    /// </summary>
    public static void ApplyMapIndicator()
    {
        mapIndicator = PlayerPrefs.GetInt(MAP_INDICATOR_KEY) == 1;
    }
	
	public static void ApplySlaveDamText()
	{
		ignoreSlaveDamText = PlayerPrefs.GetInt(SLAVE_DAM_TEXT_KEY) == 1;
	}

    public static void ApplyBattleCardsShow()
    {
        battleCardsShow = PlayerPrefs.GetInt(BATTLE_CARDS_SHOW_KEY) == 1;
    }
}
