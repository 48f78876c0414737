/*
 * Keeps one skill sound playing at a time through a static instance. Each PlayeSound call stops
 * the previous event before starting the new one on this object.
 */
using UnityEngine;

public class StateSkillSound : MonoBehaviour
{
    public static StateSkillSound Instance { get; private set; }

    public FmodAudioSource curAudioSource;

    public string curName = string.Empty;

    void Awake()
    {
        // The last StateSkillSound to awaken becomes Instance.
        Instance = this;
    }

    public void PlayeSound(Character character, string eventName)
    {
        if (curName != string.Empty && curAudioSource)
        {
            SoundManager.Instance.StopSound(curAudioSource, curName, false);
        }

        curName = eventName;

        var audioClip = new FmodAudioClip();
        audioClip.eventName = eventName;
        curAudioSource = SoundManager.Instance.PlaySound(this.gameObject, audioClip, 1, 0, 0);
    }

}
