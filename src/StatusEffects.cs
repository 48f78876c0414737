using System.Collections.Generic;
using UnityEngine;
using StatusEffectNameSpace;

/// <summary>
/// Holds the provider prefabs whose StatusEffectManager lists the effect templates, and builds
/// each character's StatusEffectRepository from them. Common effects serve every character;
/// player effects are added for characters whose flag has the Player bit. The providers are
/// loaded once, from Resources, on first use; each character gets its own copies of them.
/// </summary>
public class StatusEffects
{
    public const string COMMON_PROVIDER_PATH = "StatusEffects/CommonStatusEffects";
    public const string PLAYER_PROVIDER_PATH = "StatusEffects/PlayerStatusEffects";

    private static StatusEffects instance;

    public static StatusEffects Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new StatusEffects();
            }
            return instance;
        }
    }

    private GameObject commonProvider;
    private GameObject playerProvider;
    private List<string> commonFXs = new List<string>();
    private List<string> playerFXs = new List<string>();

    private StatusEffects()
    {
        commonProvider = LoadProvider(COMMON_PROVIDER_PATH);
        playerProvider = LoadProvider(PLAYER_PROVIDER_PATH);
        CollectFXs(commonProvider, commonFXs);
        CollectFXs(playerProvider, playerFXs);
    }

    /// <summary>
    /// Names of the FX the common effects play, each once.
    /// </summary>
    public IEnumerable<string> commonEffectFXs
    {
        get { return commonFXs; }
    }

    /// <summary>
    /// Names of the FX the player effects play, each once.
    /// </summary>
    public IEnumerable<string> playerEffectFXs
    {
        get { return playerFXs; }
    }

    /// <summary>
    /// The owner's own StatusEffectManager (if any) comes first, so its templates win over common
    /// and player ones of the same name.
    /// </summary>
    public StatusEffectRepository BuildRepository(GameObject owner, StatusEffectRepositoryFlag flag)
    {
        List<GameObject> providers = new List<GameObject>();
        providers.Add(owner);
        providers.Add(InstantiateUnder(commonProvider, owner));
        if ((flag & StatusEffectRepositoryFlag.Player) != 0)
        {
            providers.Add(InstantiateUnder(playerProvider, owner));
        }

        StatusEffectRepository repository = new StatusEffectRepository();
        repository.Build(providers);
        return repository;
    }

    private static GameObject LoadProvider(string path)
    {
        GameObject go = Resources.Load(path, typeof(GameObject)) as GameObject;
        if (go == null)
        {
            DebugEx.LogWarningFormatted("No status effect provider at Resources/{0}", path);
        }
        return go;
    }

    /// <summary>
    /// Effects keep per-run state (owner, timers, the logic's target), so a character cannot
    /// share them with another: it takes a copy of the provider, under itself.
    /// </summary>
    private static GameObject InstantiateUnder(GameObject provider, GameObject owner)
    {
        if (provider == null)
        {
            return null;
        }

        GameObject copy = (GameObject)Object.Instantiate(provider);
        copy.transform.AttachToParent(owner.transform);
        return copy;
    }

    private static void CollectFXs(GameObject provider, List<string> fxs)
    {
        if (provider == null)
        {
            return;
        }

        StatusEffectManager mgr = provider.GetComponent<StatusEffectManager>();
        if (mgr == null || mgr.statusEffects == null)
        {
            return;
        }

        foreach (StatusEffect effect in mgr.statusEffects)
        {
            StatusEffectEx ex = effect as StatusEffectEx;
            if (ex == null)
            {
                continue;
            }

            AddFX(fxs, ex.statusFX);
            AddFX(fxs, ex.accumulatedTagFX);
            if (ex.classifiedFXs != null)
            {
                foreach (StatusEffectEx.ClassifiedFX item in ex.classifiedFXs)
                {
                    if (item != null)
                    {
                        AddFX(fxs, item.fx);
                    }
                }
            }
        }
    }

    private static void AddFX(List<string> fxs, BaseFX fx)
    {
        if (fx != null && fx.IsValid() && !fxs.Contains(fx.stateFXName))
        {
            fxs.Add(fx.stateFXName);
        }
    }
}
