/*
 * Serializable effect and audio entries, plus static helpers that states use to start and stop
 * them. Each entry keeps an isPlaying flag and the instance or source it started. The tracking
 * Play helpers start only entries that are not playing and whose frame or time has come, so they
 * can be called every frame. Stop helpers stop what was started, except keepOnEnd entries, and
 * reset each entry so the next play starts fresh. Effect instances come back through a callback,
 * which stops an instance whose entry was stopped before it arrived.
 */
using UnityEngine;
using System;

[Serializable]
public class BaseFX {
    public string stateFXName;
    public FXBindType bindType;
    public bool bindRotation;
    public Transform bindBone;
    public string bindBoneName;
    public Vector3 translate;
    public Vector3 rotation;
    public Vector3 scale = Vector3.one;

    public GameObject fxInstance { get; set; }
    public bool isPlaying { get; set; }

    public BaseFX() {
        // A new entry starts with no instance and not playing.
        Reset();
    }

    public bool IsValid() {
        return !string.IsNullOrEmpty(stateFXName);
    }

    public void Reset() {
        fxInstance = null;
        isPlaying = false;
    }

    /// <summary>
    /// Fills an FXInfo from FXManager with the name, the attach root, the local transform and the
    /// follow modes, ready to hand to FXManager.Play.
    /// </summary>
    public FXInfo ExportFXInfo(GameObject owner) {
        FXInfo info = FXManager.Instance.ClaimFXInfo();
        info.name = stateFXName;
        info.root = GetRoot(owner);
        info.position = translate;
        info.rotation = rotation;
        info.scale = scale;
        // Actor and Bone follow position always and rotation always when bindRotation is set; the
        // Once kinds take both only at spawn; the RotateOnce kinds follow position always but
        // rotation only at spawn; without bindRotation rotation is not followed.
        switch (bindType) {
        case FXBindType.Actor:
        case FXBindType.Bone:
            info.posMode = FXInfo.FollowMode.Awalys;
            info.rotMode = ((bindRotation) ? FXInfo.FollowMode.Awalys : FXInfo.FollowMode.None);
            break;
        case FXBindType.ActorOnce:
        case FXBindType.BoneOnce:
            info.posMode = FXInfo.FollowMode.Once;
            info.rotMode = ((bindRotation) ? FXInfo.FollowMode.Once : FXInfo.FollowMode.None);
            break;
        case FXBindType.ActorRotateOnce:
        case FXBindType.BoneRotateOnce:
            info.posMode = FXInfo.FollowMode.Awalys;
            info.rotMode = ((bindRotation) ? FXInfo.FollowMode.Once : FXInfo.FollowMode.None);
            break;
        }
        return info;
    }


    /// <summary>
    /// A null owner gives a null root.
    /// </summary>
    private Transform GetRoot(GameObject owner) {
        if (owner == null) {
            return null;
        }
        Transform root = null;
        switch (bindType) {
        case FXBindType.Actor:
        case FXBindType.ActorOnce:
        case FXBindType.ActorRotateOnce:
            root = owner.transform;
            break;
        case FXBindType.Bone:
        case FXBindType.BoneOnce:
        case FXBindType.BoneRotateOnce:
            // A bone name is looked up under the owner's transform and logs an error when it is
            // missing; with no name, the serialized bindBone is used as is.
            if (!string.IsNullOrEmpty(bindBoneName)) {
                root = owner.transform.FindChild(bindBoneName);
                if (root == null) {
                    DebugEx.LogErrorFormatted("Cannot find bone [{0}] in game object [{1}]", bindBoneName, owner.name);
                }
            } else {
                root = bindBone;
            }
            break;
        }
        return root;
    }
}

[Serializable]
public class StateFX : BaseFX {
    /// <summary>
    /// The effect starts once the state's frame reaches startFrame; keepOnEnd spares it at stop
    /// time only if the stop frame is at or past keepAfterFrame.
    /// </summary>
    public int startFrame;
    public bool keepOnEnd = false;
    public int keepAfterFrame = 0;
}

[Serializable]
public class ProjectileFX : BaseFX {
    /// <summary>
    /// The effect starts once the caller's curTime reaches startTime; keepOnEnd always leaves it
    /// running at stop time.
    /// </summary>
    public float startTime = 0f;
    public bool keepOnEnd = false;
}

[Serializable]
public class BaseAudioInfo {
    /// <summary>
    /// A clip with volume and fade steps, played either as 2D sound or attached to a game object.
    /// </summary>
    public FmodAudioClip audioClip;
    public float fadeInStep;
    public float fadeOutStep;
    public bool is2D;
    public float audioVolume = 1f;

    public FmodAudioSource audioSource { get; set; }
    public bool isPlaying { get; set; }

    public bool IsValid() {
        return (audioClip != null && audioClip.isValid);
    }

    public void Reset() {
        audioSource = null;
        isPlaying = false;
    }

    /// <summary>
    /// Returns null for an invalid clip; callers store the result as audioSource.
    /// </summary>
    public FmodAudioSource Play(GameObject go) {
        if (!IsValid()) {
            return null;
        }
        if (is2D) {
            return SoundManager.Instance.PlaySound(audioClip, audioVolume, fadeInStep, fadeOutStep);
        } else {
            return SoundManager.Instance.PlaySound(go, audioClip, audioVolume, fadeInStep, fadeOutStep);
        }
    }

    public void Stop() {
        // Does nothing when no source was stored or the clip is invalid.
        if (audioSource != null && IsValid()) {
            SoundManager.Instance.StopSound(audioSource, audioClip.eventName, false);
        }
    }
}

[Serializable]
public class AudioInfo : BaseAudioInfo {
    public int startFrame;
    /// <summary>
    /// A non-zero startTime overrides startFrame when deciding the start.
    /// </summary>
    public float startTime = 0f;
    public bool keepOnEnd = false;
    public int keepAfterFrame = 0;
}

[Serializable]
public class ProjectileAudioInfo : BaseAudioInfo {
    public float startTime = 0f;
    public bool keepOnEnd = false;
}

public static class StateComponent {
    public static void PlayFX(GameObject owner, BaseFX[] fxs) {
        // An empty array returns at once; a null array would throw a NullReferenceException on
        // Length.
        if (fxs.Length == 0) {
            return;
        }
        // These effects are not tracked, so no StopFX call can stop them.
        foreach (BaseFX fx in fxs) {
            FXManager.Instance.Play(fx.ExportFXInfo(owner));
        }
    }

    public static void PlayFX(GameObject owner, ref BaseFX[] fxs) {
        if (fxs.Length == 0) {
            return;
        }
        foreach (BaseFX fx in fxs) {
            // isPlaying is set before the play call, so a repeated call cannot spawn the entry
            // twice while its instance is still on the way.
            if (!fx.isPlaying) {
                fx.isPlaying = true;
                BaseFX fxRef = fx;  // avoid closure
                FXManager.Instance.Play(fx.ExportFXInfo(owner), delegate(GameObject fxInstance) {
                    // If the entry was stopped and reset before the instance arrived, the late
                    // instance is stopped at once.
                    if (fxRef.isPlaying) {
                        fxRef.fxInstance = fxInstance;
                    } else {
                        // weird!!! anyway, it should be OK to just stop it
                        FXManager.Instance.Stop(fxInstance);
                    }
                });
            }
        }
    }

    public static void PlayFX(this GameObject owner, int curFrame, ref StateFX[] fxs) {
        if (fxs.Length == 0) {
            return;
        }
        foreach (StateFX fx in fxs) {
            // Example with startFrame 5: frames 0 to 4 skip, frame 5 starts the effect, and later
            // frames skip because it is already playing.
            if (!fx.isPlaying && curFrame >= fx.startFrame) {
                fx.isPlaying = true;
                StateFX fxRef = fx;  // avoid closure
                FXManager.Instance.Play(fx.ExportFXInfo(owner), delegate(GameObject fxInstance) {
                    if (fxRef.isPlaying) {
                        fxRef.fxInstance = fxInstance;
                    } else if (!fxRef.keepOnEnd) {
                        FXManager.Instance.Stop(fxInstance);
                    }
                });
            }
        }
    }

    public static void PlayFX(GameObject owner, float curTime, ref ProjectileFX[] fxs) {
        if (fxs.Length == 0) {
            return;
        }
        foreach (ProjectileFX fx in fxs) {
            // Same gating as the frame version, but on time.
            if (!fx.isPlaying && curTime >= fx.startTime) {
                fx.isPlaying = true;
                ProjectileFX fxRef = fx;  // avoid closure
                FXManager.Instance.Play(fx.ExportFXInfo(owner), delegate(GameObject fxInstance) {
                    if (fxRef.isPlaying) {
                        fxRef.fxInstance = fxInstance;
                    } else if (!fxRef.keepOnEnd) {
                        FXManager.Instance.Stop(fxInstance);
                    }
                });
            }
        }
    }

    public static void StopFX(ref BaseFX[] fxs) {
        if (fxs.Length == 0) {
            return;
        }
        foreach (BaseFX fx in fxs) {
            // Reset clears isPlaying, so an instance still on its way is stopped by the Play
            // callback.
            if (fx.fxInstance != null) {
                FXManager.Instance.Stop(fx.fxInstance);
            }
            fx.Reset();
        }
    }

    public static void StopFX(ref StateFX[] fxs, int curFrame = int.MaxValue) {
        if (fxs.Length == 0) {
            return;
        }
        foreach (StateFX fx in fxs) {
            if (fx.fxInstance != null) {
                // Example with keepOnEnd and keepAfterFrame 10: stopping at frame 8 kills the
                // effect and at frame 12 leaves it; the default curFrame always keeps it.
                if (!fx.keepOnEnd || curFrame < fx.keepAfterFrame) {
                    FXManager.Instance.Stop(fx.fxInstance);
                }
            }
            // Reset also drops a kept instance, so it is no longer tracked.
            fx.Reset();
        }
    }

    public static void StopFX(ref ProjectileFX[] fxs) {
        if (fxs.Length == 0) {
            return;
        }
        foreach (ProjectileFX fx in fxs) {
            // A keepOnEnd projectile effect is always left to play out.
            if (fx.fxInstance != null && !fx.keepOnEnd) {
                FXManager.Instance.Stop(fx.fxInstance);
            }
            fx.Reset();
        }
    }

    public static void PlayAudio(GameObject owner, BaseAudioInfo[] audioInfos) {
        if (audioInfos.Length == 0) {
            return;
        }
        foreach (BaseAudioInfo audioInfo in audioInfos) {
            // Untracked: every call plays again and overwrites audioSource.
            audioInfo.audioSource = audioInfo.Play(owner);
        }
    }

    public static void PlayAudio(GameObject owner, ref BaseAudioInfo[] audioInfos) {
        if (audioInfos.Length == 0) {
            return;
        }
        foreach (BaseAudioInfo audioInfo in audioInfos) {
            // Skipping playing entries lets this run every frame without stacking sounds.
            if (!audioInfo.isPlaying) {
                audioInfo.audioSource = audioInfo.Play(owner);
                audioInfo.isPlaying = true;
            }
        }
    }

    public static void PlayAudio(this GameObject owner, int curFrame, float curTime, ref AudioInfo[] audioInfos) {
        if (audioInfos.Length == 0) {
            return;
        }
        foreach (AudioInfo audioInfo in audioInfos) {
            if (!audioInfo.isPlaying) {
                bool match = false;
                // Example: startTime 0 with startFrame 3 starts on frame 3, while startTime 0.5
                // starts once curTime reaches 0.5 whatever the frame.
                if (audioInfo.startTime == 0f) {
                    if (curFrame >= audioInfo.startFrame) {
                        match = true;
                    }
                } else if (curTime >= audioInfo.startTime) {
                    match = true;
                }
                if (match) {
                    audioInfo.audioSource = audioInfo.Play(owner);
                    // isPlaying is set even when Play returned null for an invalid clip, so the
                    // entry is not tried again each frame.
                    audioInfo.isPlaying = true;
                }
            }
        }
    }

    public static void PlayAudio(GameObject owner, float curTime, ref ProjectileAudioInfo[] audioInfos) {
        if (audioInfos.Length == 0) {
            return;
        }
        foreach (ProjectileAudioInfo audioInfo in audioInfos) {
            // Starts each entry once, when curTime reaches its startTime.
            if (!audioInfo.isPlaying && curTime >= audioInfo.startTime) {
                audioInfo.audioSource = audioInfo.Play(owner);
                audioInfo.isPlaying = true;
            }
        }
    }

    public static void StopAudio(ref BaseAudioInfo[] audioInfos) {
        if (audioInfos.Length == 0) {
            return;
        }
        foreach (BaseAudioInfo audioInfo in audioInfos) {
            // Stops, then clears the source and flag, so a later PlayAudio starts fresh.
            audioInfo.Stop();
            audioInfo.Reset();
        }
    }

    public static void StopAudio(ref AudioInfo[] audioInfos, int curFrame = int.MaxValue) {
        if (audioInfos.Length == 0) {
            return;
        }
        foreach (AudioInfo audioInfo in audioInfos) {
            if (audioInfo.audioSource != null) {
                // Same keep rule as StateFX: with keepOnEnd the sound is spared only when the stop
                // frame is at or past keepAfterFrame.
                if (!audioInfo.keepOnEnd || curFrame < audioInfo.keepAfterFrame) {
                    audioInfo.Stop();
                }
            }
            audioInfo.Reset();
        }
    }

    public static void StopAudio(ref ProjectileAudioInfo[] audioInfos) {
        if (audioInfos.Length == 0) {
            return;
        }
        foreach (ProjectileAudioInfo audioInfo in audioInfos) {
            // keepOnEnd projectile audio is left to finish, but Reset still drops its source.
            if (audioInfo.audioSource != null && !audioInfo.keepOnEnd) {
                audioInfo.Stop();
            }
            audioInfo.Reset();
        }
    }
}
