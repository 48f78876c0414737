/*
 * Keeps one enabled FMOD listener in the scene and hands background music between listeners.
 * Enabling one disables the first other enabled, active listener, remembers it as previous and
 * takes over its BGM instances. Disabling it re-enables previous and returns the BGM, except
 * during application quit.
 */
using UnityEngine;

public class FmodAudioListener : MonoBehaviour {
	public static FmodAudioListener instance {
		get {
			// The cached listener is searched for again when missing or disabled; returns null if
			// no enabled listener exists.
			if(_listener == null || !_listener.enabled) {
				FmodAudioListener[] listeners = FindObjectsOfType(typeof(FmodAudioListener)) as FmodAudioListener[];
				if(listeners != null) {
					for(int i = 0; i < listeners.Length; ++i) {
						if(listeners[i].enabled) {
							_listener = listeners[i];
							break;
						}
					}
				}
			}

			return _listener;
		}
	}

	private static FmodAudioListener _listener;
	internal FmodAudioSource audio;
	private FMOD_Listener listener;
	private bool isPlaying = true;

	private FmodAudioListener previous;

	void OnEnable() {
		if(audio == null) {
			audio = gameObject.AddComponentSafe<FmodAudioSource>();
		}

		if(previous == null) {
			FmodAudioListener[] listeners = FindObjectsOfType<FmodAudioListener>();
			for(int i = 0; i < listeners.Length; ++i) {
				FmodAudioListener listener = listeners[i];
				if(listener.enabled && listener.gameObject.activeSelf && listener != this) {
					previous = listener;
					previous.audio.CopyBgmTo(audio);
					listener.enabled = false;
					break;
				}
			}
		}

		listener = gameObject.AddComponentSafe<FMOD_Listener>();
	}

	void OnApplicationQuit() {
		isPlaying = false;
	}

	void OnDisable() {
		Destroy(listener);

		if(previous != null && isPlaying) {
			previous.enabled = true;
			audio.CopyBgmTo(previous.audio);
			previous = null;
		}

		audio.StopAllInstance(false);
	}
}
