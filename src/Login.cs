/*
 * Drives the login scene's animations. The character plays its idle clip on Start. An
 * "OnLoginAction" message of "run" plays the character's run clip and the camera's run clip
 * together; any other action string does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CharacterAnimation
{
    public Animation animation;
    public string idle;
    public string run;
}

[System.Serializable]
public class CameraAnimation
{
    public Animation animation;
    public string run;
}

public class Login : MonoBehaviour
{
    public CharacterAnimation characterAnimation;
    public CameraAnimation cameraAnimation;

    static Dictionary<string, int> ate;

    void Awake()
    {
        // The listener added here is removed in OnDestroy, so a destroyed instance gets no further
        // messages.
        Messenger.AddListener<string>("OnLoginAction", OnLoginAction);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<string>("OnLoginAction", OnLoginAction);
    }

    void Start()
    {
        PlayAnimation(characterAnimation.animation, characterAnimation.idle);
    }

    void OnLoginAction(string action)
    {
        switch (action)
        {
            case "run":
                OnRun();
                break;
            default:
                break;
        }
    }

    void OnRun()
    {
        PlayAnimation(characterAnimation.animation, characterAnimation.run);
        PlayAnimation(cameraAnimation.animation, cameraAnimation.run);
    }

    void PlayAnimation(Animation animCom, string name)
    {
        // A missing Animation or an empty clip name skips playback, so unset inspector fields
        // cause no call.
        if (animCom && !string.IsNullOrEmpty(name))
        {
            animCom.Play(name);
        }
    }
}
