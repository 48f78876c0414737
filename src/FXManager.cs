/*
 * Plays visual effects on demand and keeps effects that follow a root updated every frame. Play
 * loads the effect prefab through ResourceManager; in the load callback it spawns the prefab from
 * the "FX" pool or instantiates it, then SetupFX either registers it for per-frame updates (info
 * has a root) or places it once. Update walks the registered contexts and, for any whose instance
 * or root is gone or whose FXInfo.Update returns false, releases the FXInfo to the object pool and
 * drops the context. Stop detaches an instance from its owner and context, then disposes of it.
 */
using System;
using System.Collections.Generic;
using ZENVOVIO;
using PathologicalGames;

public class FXManager
{
    public static FXManager Instance {
        get {
            if(_instance == null) {
                _instance = new FXManager();
            }

            return _instance;
        }
    }

    private FXManager() {
        ObjectPool<FXInfo>.Warmup(DEFAULT_POOL_SIZE);
    }

    private static FXManager _instance;
    private int DEFAULT_POOL_SIZE = 10;

    #region Update

    public void Update() {
        // The index advances only when a context survives. A removal shifts the next item into
        // slot i, so it is checked next: with three contexts where the second ends, i stays at 1
        // and the former third is checked there.
        int i = 0;
        while(i < fxPlayContexts.Count) {
            if(UpdateFX(fxPlayContexts[i])) {
                ++i;
            } else { 
                ObjectPool<FXInfo>.Release(fxPlayContexts[i].info);
                fxPlayContexts.RemoveAt(i);
            }
        }
    }

    private List<FXPlayContext> fxPlayContexts = new List<FXPlayContext>();

    class FXPlayContext
    {
        public UnityEngine.GameObject instance;
        public FXInfo info;
        public bool IsValid() {
            return instance != null && info.root != null;
        }
    }

    private bool UpdateFX(FXPlayContext context) {
        if(context.IsValid()) {
            return context.info.Update(context.instance.transform);
        } else {
            return false;
        }
    }

    #endregion

    #region Play/Stop

    public FXInfo ClaimFXInfo() {
        return ObjectPool<FXInfo>.Claim();
    }

    public void Play(FXInfo fxInfo) {
        Play(fxInfo, null);
    }

    /// <summary>
    /// When FX are off in settings or the info is invalid, nothing is spawned and callback is never
    /// called.
    /// </summary>
    public void Play(FXInfo fxInfo, Action<UnityEngine.GameObject> callback) {
        if(!GameSettings.playFX) {
            return;
        }

        if(!fxInfo.IsValid()) {
            return;
        }

        ResourceOwner owner = fxInfo.GetOwner();

		// The callback may run after Play returns; a null prefab spawns nothing and skips
		// callback.
		Resource resource = ResourceManager.Instance.LoadEffect(fxInfo.name, (prefab) => {
			if(prefab != null) {
                UnityEngine.GameObject fxInstance;

                if(GameSettings.fxUsePool) {
                    fxInstance = PoolManager.Pools["FX"].Spawn(prefab.transform).gameObject;
                } else {
                    fxInstance = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
                }

                SetupFX(fxInstance, fxInfo);

                if(owner != null) {
                    owner.AddFX(fxInstance);
                }

                if(callback != null) {
                    callback(fxInstance);
                }
			}
		});

        if(resource != null && owner != null) {
            owner.AddResource(resource);
        }
    }

    public void Stop(UnityEngine.GameObject fxInstance) {
        if(fxInstance == null) {
            return;
        }

       	FXPlayContext context = fxPlayContexts.Find((FXPlayContext info) => {
			return info.instance == fxInstance;
		});

        if(context != null) {
            ResourceOwner owner = context.info.GetOwner();

			if(owner != null) {
				owner.RemoveFX(fxInstance);
			}
            
            // Clearing instance makes IsValid false, so the next Update releases the FXInfo and
            // removes the context.
            context.instance = null;
        }

        // Despawns only when pooling is on and the pool reports this transform as spawned. An
        // inactive pooled instance is left untouched, and anything else is destroyed.
        if(GameSettings.fxUsePool && PoolManager.Pools["FX"].IsSpawned(fxInstance.transform)) {
            if(fxInstance.activeSelf) {
                PoolManager.Pools["FX"].Despawn(fxInstance.transform);
            }
        } else {
            UnityEngine.Object.Destroy(fxInstance);
        }
    }

    private void SetupFX(UnityEngine.GameObject fxInstance, FXInfo fxInfo) {
        UnityEngine.Transform fxTransform = fxInstance.transform;

        // With a root, placement is left to FXInfo.Update every frame; without one, position and
        // Euler rotation are applied once here.
        if(fxInfo.root != null) {
            fxPlayContexts.Add(new FXPlayContext() {
                instance = fxInstance,
                info = fxInfo
            });
		} else {
            fxTransform.position = fxInfo.position;
            fxTransform.rotation = UnityEngine.Quaternion.Euler(fxInfo.rotation);
		}

		if(UtilEx.IsValidScale(fxInfo.scale)) {
	        fxTransform.localScale = fxInfo.scale;
		}

        SceneManager.AddToScene(fxInstance, false);
    }

    #endregion
}
