/*
 * Tracks two per-view flags, loading completed and scene entered, driven by Messenger events. The
 * listeners are added in Awake and removed in OnDestroy. LoadingCompleted and OnEnterScene set the
 * flags, ClearView resets both, and ViewLoaded returns the main camera to its starting position.
 * The instance that wakes last becomes Instance.
 */
using UnityEngine;

public class GameStatusManager : MonoBehaviour
{
    public static GameStatusManager Instance { get; private set; }

    public bool isLoadingCompleted { get; private set; }

    public bool isEnteredScene { get; private set; }

    void Awake()
    {
        Instance = this;
        Messenger.AddListener<string>("ViewLoaded", OnViewLoaded);
        Messenger.AddListener<object>("ClearView", OnViewUnloaded);
        Messenger.AddListener("LoadingCompleted", OnLoadingComplated);
        Messenger.AddListener("OnEnterScene", OnEnterScene);
    }

    void OnDestroy()
    {
        // Clears Instance only if it still points here, so a newer instance that woke later stays
        // registered.
        if (Instance == this)
        {
            Instance = null;
        }
        Messenger.RemoveListener<string>("ViewLoaded", OnViewLoaded);
        Messenger.RemoveListener<object>("ClearView", OnViewUnloaded);
        Messenger.RemoveListener("LoadingCompleted", OnLoadingComplated);
        Messenger.RemoveListener("OnEnterScene", OnEnterScene);
    }

    void OnViewLoaded(string viewType)
    {
        Singleton<GameMainCamera>.Instance.ResetToInitPosition();
    }

    void OnViewUnloaded(object view)
    {
        ResetStatus();
    }

    void OnLoadingComplated()
    {
        isLoadingCompleted = true;
        // When the battle manager enables player intros, the local player, if one exists, is
        // forced into its Intro state as loading finishes.
        if (Singleton<BattleManager>.Instance.enablePlayerIntro)
        {
            Player player = CharacterManager.selfPlayer;
            if (player)
            {
                player.ChangeStateByName("Intro",true);
            }
        }
    }

    void OnEnterScene()
    {
        isEnteredScene = true;
    }

    void ResetStatus()
    {
        isLoadingCompleted = false;
        isEnteredScene = false;
    }
}
