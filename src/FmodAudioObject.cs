/*
 * Wraps FMOD Studio events as clips, playing instances, and a per-object source that tracks them.
 * FmodAudioSource.Play builds an instance and either loads and starts it at once or, while banks
 * are not loaded, queues it until a later FixedUpdate finds them ready. Each FixedUpdate pushes
 * the object's position to every tracked instance and stops those no longer playing. BGM instances
 * can move between sources with CopyBgmTo, and their volume is set separately from sound effects.
 */
using UnityEngine;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;

[System.Serializable]
public class FmodAudioClip {
	public string eventName;

	/// <summary>
	/// A clip is valid when its event name is non-empty; no FMOD lookup is made here.
	/// </summary>
	public bool isValid { 
		get {
			return !string.IsNullOrEmpty(eventName);
		} 
	}
}

public class FmodAudioInstance {
	internal string clipName {
		get {
			return clip != null ? clip.eventName : null;
		}
	}

	internal bool isValid {
		get {
			return clip.isValid && audioInstance != null;
		}
	}

	internal bool isPlaying {
		get {
			if(!isValid) {
				return false;
			}

			PLAYBACK_STATE state;
			audioInstance.getPlaybackState(out state);
			return state == PLAYBACK_STATE.PLAYING || state == PLAYBACK_STATE.STARTING;
		}
	}

	/// <summary>
	/// Reads the live FMOD volume once an event exists; before loading, or after Stop releases it,
	/// the cached value is returned. The setter always updates the cache so Play can apply it when
	/// the event starts.
	/// </summary>
	internal float volume {
		get {
			if(audioInstance != null) {
				float volume;
				audioInstance.getVolume(out volume);
				return volume;
			} else {
				return _volume;
			}
		}

		set {
			if(audioInstance != null) {
				audioInstance.setVolume(value);
			}
			_volume = value;
		}
	}

	private FMOD.Studio.EventInstance audioInstance;
	private FmodAudioClip clip;

	internal FmodAudioSource audioSource;

	private float _volume = 1f;
	internal bool asBgm;
	internal float fadeInStep;
	internal float fadeOutStep;

	public FmodAudioInstance(FmodAudioClip c, float volume, bool asBgm, float fadeInStep, float fadeOutStep) {
		this.clip = c;
		this.volume = volume;
		this.asBgm = asBgm;
		this.fadeInStep = fadeInStep;
		this.fadeOutStep = fadeOutStep;
	}

	private void Load() {
		if(!this.clip.isValid)
			return;

		// Event paths prefix the clip name, e.g. a clip named Hit becomes event:/Hit.
		string eventName = "event:/" + this.clip.eventName;
		audioInstance = FMOD_StudioSystem.instance.GetEvent(eventName);
		if(audioInstance == null) {
			DebugEx.LogWarningFormatted("AUDIO: {0} not found", eventName);
			return;
		}
	}

	internal bool LoadAndPlay(FmodAudioSource src) {
		Load();
		Play(src);
		// Reports whether the event actually started; a missing event leaves isValid false, and
		// callers then do not track the instance.
		return isPlaying;
	}

	private void Play(FmodAudioSource audioSource) {
		if(!isValid) {
			return;
		}

		// An already playing event is stopped first; with a fade-out step set, this only starts
		// the fade.
		if(isPlaying) {
			Stop(true);
		}

		audioInstance.setVolume(_volume);

		ERRCHECK(audioInstance.start());
		this.audioSource = audioSource;

		if(fadeInStep > 0f) {
			SoundManager.Instance.StartFadeIn(this, fadeInStep);
		}
	}

	public void Stop(bool remove = true) {
		if(audioInstance != null) {
			// With a fade-out step and non-zero volume, stopping is deferred to SoundManager's
			// fade and nothing is released here. Otherwise the event is stopped with FMOD's
			// fade-out mode and released, and remove decides whether the owning source drops it.
			if(fadeOutStep > 0f && volume > 0f) {
				SoundManager.Instance.StartFadeOut(this, fadeOutStep);
				return;
			}

			ERRCHECK(audioInstance.stop(STOP_MODE.ALLOWFADEOUT));
			ERRCHECK(audioInstance.release());
			audioInstance = null;

			if(remove) {
				audioSource.Remove(this);
			}
		}
	}

	public void UpdatePosition(FMOD.Studio.ATTRIBUTES_3D p) {
		if(audioInstance != null) {
			audioInstance.set3DAttributes(p);
		}
	}
	
    private void ERRCHECK(FMOD.RESULT result)
    {
		UnityUtil.ERRCHECK(result);
    }
}

public class FmodAudioSource : MonoBehaviour {
	private List<FmodAudioInstance> audioInstances = new List<FmodAudioInstance>();
	private List<FmodAudioInstance> pendingAudioInstances = new List<FmodAudioInstance>();

	internal int priority;
	internal float pitch;
	private Transform cachedTransform;

	internal bool enableBgm = true;
	internal bool enableSound = true;

	void Awake() {
		cachedTransform = transform;
		ApplySetting();
	}

	internal void ApplySetting() {
		enableSound = GameSettings.playSound;
		enableBgm = GameSettings.playMusic;
	}

	internal FmodAudioInstance PlayOneShot(FmodAudioClip clip, float volume) {
		return Play(clip, volume);
	}

	internal FmodAudioInstance Play(FmodAudioClip clip, float volume, bool asBgm = false, float fadeInSetp = 0.0f, float fadeOutSetp = 0.0f) {
		// Sound effects are refused when sound is off, but BGM is still created at zero volume.
		if(!asBgm && !enableSound) {
			return null;
		}

		if(asBgm && !enableBgm) {
			volume = 0f;
		}

		var audioInstance = new FmodAudioInstance(clip, volume, asBgm, fadeInSetp, fadeOutSetp);

		if(FMOD_Listener.banksLoaded) {
			if(audioInstance.LoadAndPlay(this)) {
				Add(audioInstance);
			}
		} else {
			pendingAudioInstances.Add(audioInstance);
		}

		return audioInstance;
	}

	private void Add(FmodAudioInstance s) {
		// Detaches the instance from its current source before adopting it; after LoadAndPlay that
		// source is already this one.
		s.audioSource.Remove(s);
		s.audioSource = this;
		audioInstances.Add(s);
	}
	internal void Remove(FmodAudioInstance s) {
		audioInstances.Remove(s);
	}

	internal void StopInstance(string eventName, bool remove = false) {
		for(int i = 0; i < audioInstances.Count; ) {
			var inst = audioInstances[i];
			if(inst.clipName == eventName) {
				inst.Stop(false);
				audioInstances.RemoveAt(i);
			} else {
				++i;
			}
		}
	}

	internal void StopAllInstance(bool remove = false) {
		foreach(var audio in audioInstances) {
			audio.Stop(false);
		}

		if(remove) {
			audioInstances.Clear();
		}
	}

	void OnDestroy() {
		StopAllInstance(false);
	}

	void FixedUpdate() {
		if(cachedTransform != null) {
			var attr = FMOD.Studio.UnityUtil.to3DAttributes(cachedTransform.position);
			for(int i = 0; i < audioInstances.Count; ++i) {
				var audio = audioInstances[i];
				audio.UpdatePosition(attr);

				if(audio.isValid && !audio.isPlaying) {
					audio.Stop();
				}
			}
		}

		if(FMOD_Listener.banksLoaded && pendingAudioInstances.Count > 0) {
			foreach(var audio in pendingAudioInstances) {
				if(audio.LoadAndPlay(this)) { 
					audioInstances.Add(audio);
				}
			}
			pendingAudioInstances.Clear();
		}
	}

	internal void CopyBgmTo(FmodAudioSource audio) {
		List<FmodAudioInstance> copies = new List<FmodAudioInstance>();
		foreach(var bgmInstance in audioInstances) {
			if(bgmInstance.asBgm) {
				copies.Add(bgmInstance);
			}
		}
		foreach(var bgmInstance in copies) {
			audio.Add(bgmInstance);
		}
	}

	public void SetBgmVolume(float v) {
		foreach(var instance in audioInstances) {
			if(instance.asBgm) {
				instance.volume = v;
			}
		}
	}

	public void SetSoundVolume(float v) {
		foreach(var instance in audioInstances) {
			if(!instance.asBgm) {
				instance.volume = v;
			}
		}
	}
}
