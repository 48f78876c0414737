using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music and sounds through FMOD (FmodAudioSource). 2D sounds and music play on the active
/// FmodAudioListener's source, or on this object's own when there is no listener; 3D sounds play
/// on the emitting object. Volumes are the caller's volume times the global music or sound volume.
/// Fades step the volume every fadeDelay seconds.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const float fadeDelay = 0.1f;

    public float globalMusicVolume = 1f;
    public float globalSoundVolume = 1f;
    public float globalUISoundVolume = 1f;
    /// <summary>
    /// Volume step FadeOutMusic uses when the music has no fade-out step of its own.
    /// </summary>
    public float fadeVolumeStep = 0.1f;
    public bool debug = false;

    private static SoundManager instance;

    /// <summary>
    /// The scene's SoundManager; one is made on a kept object when there is none.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundManager>();
                if (instance == null)
                {
                    GameObject go = new GameObject("SoundManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<SoundManager>();
                }
            }
            return instance;
        }
    }

    private FmodAudioSource ownSource;
    private FmodAudioInstance curMusic;
    private float curMusicVolume = 1f;
    private HashSet<FmodAudioInstance> fadingOut = new HashSet<FmodAudioInstance>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        Messenger.AddListener("OnApplyMusic", OnApplyMusic);
        Messenger.AddListener("OnApplySound", OnApplySound);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("OnApplyMusic", OnApplyMusic);
        Messenger.RemoveListener("OnApplySound", OnApplySound);
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Where 2D sounds and music play.
    /// </summary>
    private FmodAudioSource mainSource
    {
        get
        {
            FmodAudioListener listener = FmodAudioListener.instance;
            if (listener != null && listener.audio != null)
            {
                return listener.audio;
            }
            if (ownSource == null)
            {
                ownSource = gameObject.AddComponentSafe<FmodAudioSource>();
            }
            return ownSource;
        }
    }

    #region Sound

    public FmodAudioSource PlaySound(FmodAudioClip clip, float volume, float fadeInStep, float fadeOutStep)
    {
        return PlayOn(mainSource, clip, volume, fadeInStep, fadeOutStep);
    }

    /// <summary>
    /// Plays on go's own source (added when missing), or as a 2D sound when go is null. Returns
    /// the source, which StopSound and StopAllSound take; null for an empty clip.
    /// </summary>
    public FmodAudioSource PlaySound(GameObject go, FmodAudioClip clip, float volume, float fadeInStep = 0f, float fadeOutStep = 0f)
    {
        FmodAudioSource source = go != null ? go.AddComponentSafe<FmodAudioSource>() : mainSource;
        return PlayOn(source, clip, volume, fadeInStep, fadeOutStep);
    }

    private FmodAudioSource PlayOn(FmodAudioSource source, FmodAudioClip clip, float volume, float fadeInStep, float fadeOutStep)
    {
        if (clip == null || !clip.isValid || source == null)
        {
            return null;
        }

        if (debug)
        {
            DebugEx.LogFormatted("AUDIO: play sound {0} on {1}", clip.eventName, source.name);
        }
        source.Play(clip, volume * globalSoundVolume, false, fadeInStep, fadeOutStep);
        return source;
    }

    public void StopSound(FmodAudioSource audioSource, string eventName, bool remove)
    {
        if (audioSource != null)
        {
            audioSource.StopInstance(eventName, remove);
        }
    }

    public void StopAllSound(FmodAudioSource audioSource, bool remove = false)
    {
        if (audioSource != null)
        {
            audioSource.StopAllInstance(remove);
        }
    }

    public void SetSoundVolume(float volume)
    {
        globalSoundVolume = volume;
        ApplySoundVolume();
    }

    /// <summary>
    /// Saves the sound switch and lets every listener of "OnApplySound" (this one too) apply it.
    /// </summary>
    public void ApplySound(bool enabled)
    {
        PlayerPrefs.SetInt(GameSettings.SOUND_KEY, enabled ? 1 : 0);
        GameSettings.ApplySound();
    }

    public void OnApplySound()
    {
        ApplySourceSettings();
        ApplySoundVolume();
    }

    private void ApplySoundVolume()
    {
        float volume = GameSettings.playSound ? globalSoundVolume : 0f;
        foreach (FmodAudioSource source in FindObjectsOfType<FmodAudioSource>())
        {
            source.SetSoundVolume(volume);
        }
    }

    #endregion

    #region Music

    public void PlayMusic(string eventName, float volume, float fadeInStep, float fadeOutStep)
    {
        FmodAudioClip clip = new FmodAudioClip();
        clip.eventName = eventName;
        PlayMusic(clip, volume, fadeInStep, fadeOutStep);
    }

    /// <summary>
    /// Replaces the current music. Asking for the music already playing only sets its volume.
    /// </summary>
    public void PlayMusic(FmodAudioClip clip, float volume, float fadeInStep, float fadeOutStep)
    {
        PlayMusicOn(mainSource, clip, volume, fadeInStep, fadeOutStep);
    }

    /// <summary>
    /// Plays music from go's own source, e.g. a scene's music emitter.
    /// </summary>
    public void PlayMusic(GameObject go, FmodAudioClip clip, float volume)
    {
        FmodAudioSource source = go != null ? go.AddComponentSafe<FmodAudioSource>() : mainSource;
        PlayMusicOn(source, clip, volume, 0f, 0f);
    }

    private void PlayMusicOn(FmodAudioSource source, FmodAudioClip clip, float volume, float fadeInStep, float fadeOutStep)
    {
        if (clip == null || !clip.isValid || source == null)
        {
            return;
        }

        curMusicVolume = volume;
        if (curMusic != null && curMusic.clipName == clip.eventName && !fadingOut.Contains(curMusic))
        {
            curMusic.volume = MusicVolume();
            return;
        }

        StopMusic();
        if (debug)
        {
            DebugEx.LogFormatted("AUDIO: play music {0} on {1}", clip.eventName, source.name);
        }
        curMusic = source.Play(clip, MusicVolume(), true, fadeInStep, fadeOutStep);
    }

    /// <summary>
    /// Stops the current music, with its own fade-out when it has one.
    /// </summary>
    public void StopMusic()
    {
        if (curMusic != null)
        {
            FmodAudioInstance music = curMusic;
            curMusic = null;
            music.Stop(true);
        }
    }

    public void StopMusic(string eventName)
    {
        if (curMusic != null && curMusic.clipName == eventName)
        {
            StopMusic();
        }
        else
        {
            mainSource.StopInstance(eventName, true);
        }
    }

    /// <summary>
    /// Stops the current music with a fade-out, using fadeVolumeStep when it has no step of its
    /// own.
    /// </summary>
    public void FadeOutMusic()
    {
        if (curMusic != null && curMusic.fadeOutStep <= 0f)
        {
            curMusic.fadeOutStep = fadeVolumeStep;
        }
        StopMusic();
    }

    public FmodAudioSource GetCurMusicFmodAudioSource()
    {
        if (curMusic != null && curMusic.audioSource != null)
        {
            return curMusic.audioSource;
        }
        return mainSource;
    }

    public void SetMusicVolume(float volume)
    {
        globalMusicVolume = volume;
        if (curMusic != null && !fadingOut.Contains(curMusic))
        {
            curMusic.volume = MusicVolume();
        }
    }

    /// <summary>
    /// Saves the music switch and lets every listener of "OnApplyMusic" (this one too) apply it.
    /// </summary>
    public void ApplyMusic(bool enabled)
    {
        PlayerPrefs.SetInt(GameSettings.MUSIC_KEY, enabled ? 1 : 0);
        GameSettings.ApplyMusic();
    }

    /// <summary>
    /// Disabled music keeps playing at zero volume, so enabling it again is heard at once.
    /// </summary>
    public void OnApplyMusic()
    {
        ApplySourceSettings();
        if (curMusic != null && !fadingOut.Contains(curMusic))
        {
            curMusic.volume = MusicVolume();
        }
    }

    private float MusicVolume()
    {
        return GameSettings.playMusic ? curMusicVolume * globalMusicVolume : 0f;
    }

    #endregion

    #region Fading

    /// <summary>
    /// Raises the instance from silence to the volume it was started with.
    /// </summary>
    public void StartFadeIn(FmodAudioInstance audio, float step)
    {
        if (audio != null && step > 0f)
        {
            StartCoroutine(FadeIn(audio, step));
        }
    }

    /// <summary>
    /// Lowers the instance to silence, then stops and releases it. A second call for an instance
    /// already fading out does nothing.
    /// </summary>
    public void StartFadeOut(FmodAudioInstance audio, float step)
    {
        if (audio != null && step > 0f && fadingOut.Add(audio))
        {
            StartCoroutine(FadeOut(audio, step));
        }
    }

    private IEnumerator FadeIn(FmodAudioInstance audio, float step)
    {
        float target = audio.volume;
        float volume = 0f;
        audio.volume = volume;
        while (volume < target)
        {
            yield return new WaitForSeconds(fadeDelay);
            // A fade-out or a stop takes over.
            if (!audio.isValid || fadingOut.Contains(audio))
            {
                yield break;
            }
            volume = Mathf.Min(target, volume + step);
            audio.volume = volume;
        }
    }

    private IEnumerator FadeOut(FmodAudioInstance audio, float step)
    {
        float volume = audio.volume;
        while (volume > 0f && audio.isValid)
        {
            yield return new WaitForSeconds(fadeDelay);
            volume = Mathf.Max(0f, volume - step);
            audio.volume = volume;
        }

        fadingOut.Remove(audio);
        // With no step left, Stop releases the instance instead of fading again.
        audio.fadeOutStep = 0f;
        audio.Stop(true);
    }

    #endregion

    private void ApplySourceSettings()
    {
        foreach (FmodAudioSource source in FindObjectsOfType<FmodAudioSource>())
        {
            source.ApplySetting();
        }
    }
}
