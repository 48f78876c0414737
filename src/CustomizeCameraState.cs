/*
 * While active, replaces the main camera with an instance of the customizedCamera prefab, hiding
 * the GUI and locking all character AI. StopCustomizedCamera undoes this when the state ends or
 * the component is destroyed, handing the main camera back via RecoverFrom from the instance's
 * transform; the AI unlock, GUI re-enable and OnCustomizedCameraOver broadcast run in the callback
 * given to it.
 */
using UnityEngine;
using AIBehavior;
using ZENVOVIO;

public class CustomizeCameraState : GameObjectBaseState {
	public GameObject customizedCamera;
	private GameObject camInstance;

	protected virtual void OnDestroy () {
		StopCustomizedCamera();

		customizedCamera = null;
	}

	protected override void Init ( AIBehaviors fsm, AIBehavior.BaseState.InitParam param ) {
		base.Init ( fsm, param );
		if ( customizedCamera ) {
			camInstance = GameObject.Instantiate( customizedCamera ) as GameObject;
			Singleton<GameMainCamera>.Instance.SetEnabled( false );
			GameManager.Instance.EnableGUI( false );
			CharacterManager.LockAllCharactersAI( true );
		}
	}

	protected override void StateEnded ( AIBehaviors fsm ) {
		StopCustomizedCamera();
		base.StateEnded ( fsm );
	}

	private void StopCustomizedCamera () {
		// The null check makes a second call, such as OnDestroy after StateEnded, do nothing.
		if ( camInstance ) {
			Singleton<GameMainCamera>.Instance.RecoverFrom( camInstance.transform, () => {
				CharacterManager.LockAllCharactersAI( false );
				GameManager.Instance.EnableGUI( true );
				Messenger.Broadcast( "OnCustomizedCameraOver" );
			} );
			Singleton<GameMainCamera>.Instance.SetEnabled( true );
			Destroy( camInstance );
			camInstance = null;
		}
	}
}
