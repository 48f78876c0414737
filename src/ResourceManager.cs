/*
 * Loads game assets from asset bundles by name and keeps them in static caches shared for the
 * whole process. Every request goes through LoadResource, which reuses the Resource already in
 * ResourceDatabase or creates one and starts LoadMainAssetbundle; LoadDependency downloads each
 * dependency bundle into an AssetBundleCell kept in AssetBundleDatabase and shared between
 * Resources. The typed Load* methods wrap that call and hand back the Resource, a prefab cached
 * per ResourceType, or an instance from CreateGameObject, whose reference count Unload later
 * releases. Awake must run first, and initialize then starts managers, configs, protos, sound
 * banks, localization and Lua in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using LuaInterface;
using SimpleFramework;
using ZENVOVIO;
using String = System.String;

using YamlDotNet.RepresentationModel;

public partial class ResourceManager: View
{
	/// <summary>
	/// When set, loads and unloads log the resource or cell name with its current reference count.
	/// </summary>
	public static bool debug = false;
	public static bool versionOutside = true;
	public static bool enableLoadBalance = true;

	LoadBalance loadBalanceAB = new LoadBalance(5);
    LoadBalance loadBalanceDepAB = new LoadBalance(10);
	/// <summary>
	/// Keyed by dependency bundle name alone, so any Resources that depend on the same bundle share
	/// one cell; the cell is removed and disposed once UnloadAssetBundleCell brings its refCount to
	/// zero.
	/// </summary>
	private static Dictionary<string, AssetBundleCell> AssetBundleDatabase = new Dictionary<string, AssetBundleCell>();
	/// <summary>
	/// Names of dependency bundles whose download coroutine is still running. A name whose cell was
	/// removed mid-download stays listed until a newer cell's download or ClearScene clears it.
	/// </summary>
	private static List<string> LoadingAssetBundles = new List<string>();
	
	/// <summary>
	/// Keyed by resource name only: a second request with the same name but another ResourceType or
	/// ReleaseType gets the existing Resource, and its own type is ignored.
	/// </summary>
	private static Dictionary<string, Resource> ResourceDatabase = new Dictionary<string, Resource>();
	/// <summary>
	/// Maps each instance made by CreateGameObject back to its Resource, so Unload(Object) can find
	/// which reference count to lower.
	/// </summary>
	private static Dictionary<UnityEngine.Object, Resource> ObjectDatabase = new Dictionary<UnityEngine.Object, Resource>();

	/// <summary>
	/// Both caches are indexed by (int)ResourceType and filled for every enum value in Init, so
	/// indexing them never misses a type. ClearScene empties only name2ObjectDatabase; entries in
	/// the global cache survive scene changes.
	/// </summary>
	private static Dictionary<int, Dictionary<string, GameObject>> name2ObjectDatabase = new Dictionary<int, Dictionary<string, GameObject>>();
	private static Dictionary<int, Dictionary<string, GameObject>> globalName2ObjectDatabase = new Dictionary<int, Dictionary<string, GameObject>>();
	// main asset to its dependencies
	private static Dictionary<string, List<string>> mainAssetDependencies = new Dictionary<string, List<string>>();

	/// <summary>
	/// Root asset folder for each ResourceType that has one; the package types have no entry here.
	/// </summary>
	private static Dictionary<ResourceType, string> prefabRootpathMap = new Dictionary<ResourceType, string>();

	private static string characterPath = ResourcePathUtil.CombinePath(new string[]{"Assets", "Builds", "Character", "Prefabs"});
	private static string characterRootPath = ResourcePathUtil.CombinePath(new string[]{characterPath, "Characters"});
	private static string equipmentRootPath = ResourcePathUtil.CombinePath(new string[]{characterPath, "Equipments"});
	private static string weaponAIRootPath = ResourcePathUtil.CombinePath(new string[]{characterPath, "WeaponAIs"});
    private static string rewardRootPath = ResourcePathUtil.CombinePath(new string[] { characterPath, "Rewards" });
	private static string treasureBoxRootPath = ResourcePathUtil.CombinePath(new string[]{characterPath, "TreasureBoxes"});
	private static string animationRootPath = ResourcePathUtil.CombinePath(new string[]{characterPath, "Animations"});

	private static string uiRootPath = ResourcePathUtil.CombinePath(new string[]{"Assets", "Builds", "UI"});
	private static string atlasRootPath = ResourcePathUtil.CombinePath(new string[]{uiRootPath, "Atlas"});
    private static string uiTextureRootPath = ResourcePathUtil.CombinePath(new string[] { uiRootPath, "UITextures" });
    private static string uiEquipmentRootPath = ResourcePathUtil.CombinePath(new string[] { uiRootPath, "UIEquipments" });
    private static string storeyMapRootPath = ResourcePathUtil.CombinePath(new string[] { uiRootPath, "Storeys" });
    private static string sceneRootPath = ResourcePathUtil.CombinePath(new string[]{"Assets", "Builds", "Scenes"});
	/// <summary>
	/// Set in Awake from Application.dataPath rather than in a field initializer, and it must be
	/// set before InitPrefabRootpathMap runs, or the Effect entry would be null.
	/// </summary>
	private static string effectRootPath;
	private static string commonRootPath = ResourcePathUtil.CombinePath(new string[]{"Assets", "Builds", "Common", "Builds"});

	public static Dictionary<ResourceType, string> folderNameMap = new Dictionary<ResourceType, string>();

	/// <summary>
	/// Gray copies made by CreateRuntimeAtlas, keyed by the new atlas name so each is built once
	/// until ClearRuntimeAtlases.
	/// </summary>
	private static Dictionary<String, GameObject> runtimeAtlases = new Dictionary<String, GameObject>();

	/// <summary>
	/// The self player's prefab from the last load that did not ignore the cache; CreateCharacter
	/// instantiates it directly and OnLogout drops it.
	/// </summary>
	GameObject selfPlayerResObj = null;
	private static ResourceManager _instance = null;
	/// <summary>
	/// Throws until Awake has stored the instance; isValid lets callers check that without catching
	/// the exception.
	/// </summary>
	public static ResourceManager Instance {
		get {
			if (_instance == null) {
				throw new Exception("resource manager is not started or deleted");
			}
			return _instance;
		}
	}

	public static bool isValid {
		get { return _instance != null; }
	}

	/// <summary>
	/// Order matters here: the instance and effectRootPath are set before Init so that the path
	/// maps pick up the effect path. The object survives scene loads, so its static caches outlive
	/// each scene.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		_instance = this;
		effectRootPath = ResourcePathUtil.CombinePath(new string[]{Application.dataPath, "Builds", "FX", "Prefabs"});

		Init();
	}

	/// <summary>
	/// Each step starts only in the callback of the one before it, so Lua is initialized last,
	/// after configs, protos, sound banks and localization have all loaded.
	/// </summary>
	public void initialize() {
		Debug.Log("===>>> loading managers!");
		// load managers
		ResManager.LoadCommon("Managers", delegate(GameObject obj)
		{
			GameObject managers = Instantiate(obj) as GameObject;
			managers.name = "Managers";

			Debug.Log("===>>> loading managers OK!");

				ConfigLoader.Init(() =>
				{
					LoadProtos(() =>
					{
                        FMOD_Listener.sListener.LoadBanks();
						LoadLocalization(() =>
						{
							LuaLoader.Init();
						});
					});
				});
		});
	}

    /// <summary>
    /// Forces the next CreateCharacter for the self player to load its prefab again rather than
    /// reuse the last one.
    /// </summary>
    public void OnLogout() {
        selfPlayerResObj = null;
    }

	/// <summary>
	/// Uses Dictionary.Add on static dictionaries, so it can run once per process; a second
	/// ResourceManager's Awake would throw on the duplicate keys.
	/// </summary>
	private void Init()
	{
		foreach (ResourceType type in Enum.GetValues(typeof(ResourceType))) {
			name2ObjectDatabase.Add((int)type, new Dictionary<string, GameObject>());
			globalName2ObjectDatabase.Add((int)type, new Dictionary<string, GameObject>());
		}
		InitPathMaps();
	}

	private void InitPathMaps() {
        InitPrefabRootpathMap();
        InitFolderNameMap();
    }

    private void InitPrefabRootpathMap() { 
        prefabRootpathMap.Add(ResourceType.Character, characterRootPath);
		prefabRootpathMap.Add(ResourceType.Equipment, equipmentRootPath);
		prefabRootpathMap.Add(ResourceType.WeaponAI, weaponAIRootPath);
        prefabRootpathMap.Add(ResourceType.Reward, rewardRootPath);
		prefabRootpathMap.Add(ResourceType.TreasureBox, treasureBoxRootPath);
        prefabRootpathMap.Add(ResourceType.Animation, animationRootPath);
        prefabRootpathMap.Add(ResourceType.UI, uiRootPath);
        prefabRootpathMap.Add(ResourceType.Atlas, atlasRootPath);
		prefabRootpathMap.Add(ResourceType.Scene, sceneRootPath);
		prefabRootpathMap.Add(ResourceType.Effect, effectRootPath);
        prefabRootpathMap.Add(ResourceType.UITexture, uiTextureRootPath);
        prefabRootpathMap.Add(ResourceType.UIEquipment, uiEquipmentRootPath);
		prefabRootpathMap.Add(ResourceType.StoreyMap, storeyMapRootPath);
        prefabRootpathMap.Add(ResourceType.Common, commonRootPath);
    }

    /// <summary>
    /// Several ResourceTypes share one folder name, e.g. Atlas, UITexture and StoreyMap all use
    /// "ui"; the two package types get an empty name.
    /// </summary>
    private void InitFolderNameMap() { 
		folderNameMap.Add(ResourceType.UI, "ui");
		folderNameMap.Add(ResourceType.Atlas, "ui");
        folderNameMap.Add(ResourceType.UITexture, "ui");
		folderNameMap.Add(ResourceType.UIEquipment, "ui");
		folderNameMap.Add(ResourceType.StoreyMap, "ui");
        folderNameMap.Add(ResourceType.Character, "character");
		folderNameMap.Add(ResourceType.Equipment, "character");
		folderNameMap.Add(ResourceType.WeaponAI, "character");
        folderNameMap.Add(ResourceType.Reward, "character");
		folderNameMap.Add(ResourceType.TreasureBox, "character");
        folderNameMap.Add(ResourceType.Animation, "character");
        folderNameMap.Add(ResourceType.Scene, "scenes");
		folderNameMap.Add(ResourceType.Effect, "effect");
        folderNameMap.Add(ResourceType.Common, "common");
		folderNameMap.Add(ResourceType.LuaPackage, string.Empty);
		folderNameMap.Add(ResourceType.ConfigPackage, string.Empty);
    }

	/// <summary>
	/// The three JSON files load one after another, and the protos are initialized only when all
	/// three are in hand.
	/// </summary>
	private void LoadProtos(System.Action loaded)
	{
        ConfigLoader.Instance.LoadJsonFile("proto.clientProtos", delegate(SimpleJson.JsonObject clientProto) {
            ConfigLoader.Instance.LoadJsonFile("proto.serverProtos", delegate(SimpleJson.JsonObject serverProto) {
                ConfigLoader.Instance.LoadJsonFile("proto.dictionary", delegate(SimpleJson.JsonArray dict) {
                    ProtoManager.InitOrignalProtos(clientProto, serverProto, dict);
                    CommonExtern.SafeCall(loaded);
                });
            });
        });
	}

	private void LoadLocalization(System.Action loaded)
	{
		// With language "en" the file requested is "locales.en.ngui".
		string path = string.Format("locales.{0}.ngui", GameConfig.language);
        ConfigLoader.Instance.LoadTxtFile(path, delegate(string data) {
			ConfigLoader.LoadLocalization(data);
            CommonExtern.SafeCall(loaded);
		});
	}

	/// <summary>
	/// Reads and opens the bundle synchronously from the data path with the name lowercased, e.g.
	/// "UI/Main" becomes DataPath + "ui/main.assetbundle". File.ReadAllBytes throws if the file
	/// does not exist.
	/// </summary>
	public AssetBundle LoadBundle (string name)
	{
		byte[] stream = null;
		AssetBundle bundle = null;

		string path = Util.DataPath + name.ToLower() + ".assetbundle";
		stream = File.ReadAllBytes(path);	
		bundle = AssetBundle.CreateFromMemoryImmediate(stream);

		return bundle;
	}

	/// <summary>
	/// Load asset, return asset object
	/// </summary>
	private Resource LoadResource(string resName, ResourceType type, ReleaseType rType, System.Action<Resource> loaded)
	{
		// An empty or null name returns null and the callback is never called.
		if(string.IsNullOrEmpty(resName))
		{
			return null;
		}
		System.Action<Resource> assetLoaded = delegate(Resource res) {
            loaded(res);
        };
		Resource resource = null;
		// A request for a name already known adds its callback to the existing Resource instead of
		// starting a second download. If that Resource has already finished, LoadCompleted is
		// called again at once, since no coroutine is left running for it.
		if(ResourceDatabase.ContainsKey(resName))
		{
			resource = ResourceDatabase[resName];
			if(assetLoaded != null)
				resource.notifyList.Add(assetLoaded);
			if(resource.loadCompleted)
			{
					resource.LoadCompleted();
			}
		}
		else
		{
            // New Resources are registered before the coroutine starts, so requests made while the
            // download runs join this one.
            resource = new Resource(resName, type, rType, assetLoaded);
			ResourceDatabase.Add(resName, resource);
			StartCoroutine(LoadMainAssetbundle(resource));
		}
		if(debug) {
			DebugEx.LogFormatted("load resource:{0}, reference:{1}", resource.resName, resource.refCount);
		}
		return resource;
	}

	/// <summary>
	/// The first request for a dependency creates its cell, registers it and starts its download;
	/// every call, the first one included, then ties the cell to the requesting Resource.
	/// </summary>
	private void LoadDependency(Resource resource, string dependencyRes) {
		AssetBundleCell bundleCell;
		if(!AssetBundleDatabase.ContainsKey(dependencyRes)) {
			// load asset bundle
			bundleCell = new AssetBundleCell(dependencyRes, resource);
			AssetBundleDatabase.Add(dependencyRes, bundleCell);
			
			// The cell is new at this point, yet the name may still be listed from an earlier cell
			// that has since been removed. The new cell still starts its own download.
			if(!LoadingAssetBundles.Contains(dependencyRes)) {
				LoadingAssetBundles.Add(dependencyRes);
			}
			StartCoroutine(LoadDependency(bundleCell));
		}
		bundleCell = AssetBundleDatabase[dependencyRes];
		resource.AddDependencyCell(bundleCell);

		if(debug) {
			DebugEx.LogFormatted("load cell:{0}, reference:{1}", bundleCell.cellName, bundleCell.refCount);
		}
	}
	
	/// <summary>
	/// Downloads one dependency bundle. The cell's name is removed from LoadingAssetBundles only
	/// when this cell is still the one registered under that name.
	/// </summary>
	IEnumerator LoadDependency(AssetBundleCell cell)
	{
		cell.www = new WWW(cell.fpath);
		cell.www.threadPriority = ThreadPriority.High;
		yield return cell.www;
		
		// A cell removed while its download ran is left as it is; a newer cell may hold the name.
		AssetBundleCell currentCell;
		if(!AssetBundleDatabase.TryGetValue(cell.cellName, out currentCell) || currentCell != cell) {
			yield break;
		}
		
		if(LoadingAssetBundles.Contains(cell.cellName)) {
			LoadingAssetBundles.Remove(cell.cellName);
		}
		// On error only the message is logged: the cell keeps no bundle and LoadCompleted is not
		// called for it.
		if(string.IsNullOrEmpty(cell.www.error)) {
			cell.ab = cell.www.assetBundle;
			cell.LoadCompleted();
		}
		else {
			DebugEx.LogError(cell.www.error);
		}
	}

	/// <summary>
	/// Downloads the Resource's main bundle. Lua and config packages are complete as soon as it
	/// arrives; every other type goes on to load its dependencies. On error the path and reason are
	/// logged and no callback runs.
	/// </summary>
	IEnumerator LoadMainAssetbundle(Resource resource) {
		string fullPath = ResourcePathUtil.GetMainResFullPath(resource);
		resource.www = new WWW(fullPath);
		resource.www.threadPriority = ThreadPriority.High;
		yield return resource.www;

		if(string.IsNullOrEmpty(resource.www.error)) {
			if(resource.type != ResourceType.ConfigPackage && resource.type != ResourceType.LuaPackage) {
				// load dependencies
				StartCoroutine(LoadDependencies(resource));
			}
			else {
				resource.CheckLoadCompleted();
			}
		} else {
			DebugEx.LogError("res path:" + fullPath);
			DebugEx.LogError("reason:" + resource.www.error);
		}
	}

	/// <summary>
	/// Load asset, return game object
	/// </summary>
	public Resource LoadResourceGameObject(string resName, ResourceType resourceType, ReleaseType releaseType, System.Action<GameObject> loaded) {
		// A hit in either cache calls back synchronously and returns null; only a real load
		// returns the Resource. The global cache is checked first, so a global entry wins over a
		// scene entry of the same name.
		Resource resource = null;

        GameObject go = null;
        bool r = globalName2ObjectDatabase[(int)resourceType].TryGetValue(resName, out go);
        if (r)
        {
            loaded.Invoke(go);
            return resource;
        }
        else
        {
            // A scene cache entry holding null counts as a miss and leads to a fresh load.
            name2ObjectDatabase[(int)resourceType].TryGetValue(resName, out go);
            if (go != null)
            {
                loaded.Invoke(go);
                return resource;
            }
            else
            {
                // The callback receives the prefab itself, not an instance. Requests that joined
                // the same load each run this, so the ContainsKey check keeps only the first
                // entry.
                resource = LoadResource(resName, resourceType, releaseType, delegate(Resource res)
                {
                    GameObject prefab = res.GetPrefab() as GameObject;
                    if (!name2ObjectDatabase[(int)resourceType].ContainsKey(resName))
                    {
                        name2ObjectDatabase[(int)resourceType].Add(resName, prefab);
                    }
                    loaded.Invoke(prefab);
                });
                return resource;
            }
        }
	}

	/// <summary>
	/// Only loads the UI resource with ReleaseType.Preload; no object is instantiated.
	/// </summary>
	public Resource PreloadUI(string resName, System.Action<Resource> loaded)
	{
		return LoadResource(resName, ResourceType.UI, ReleaseType.Preload, loaded);
	}

	/// <summary>
	/// A completed load instantiates a copy of the Resource's prefab and adds one to its refCount;
	/// the copy is handed to the caller only if it was created and a callback was given. With
	/// ReleaseType.KeepDepends (LoadUI) the Resource drops its prefab once its first callbacks have
	/// run, so a later load of that completed Resource logs "Instantiate Object failure!" and calls
	/// nothing back.
	/// </summary>
	private Resource LoadUIInternal(string resName, ReleaseType releaseType, System.Action<GameObject> loadedObject) {
		return LoadResource(resName, ResourceType.UI, releaseType, delegate(Resource res) {
            GameObject go = CreateGameObject(res) as GameObject;
            if (go != null && loadedObject != null) {
                loadedObject(go);
            }
        });
    }

    public Resource LoadUI(string resName, System.Action<GameObject> loadedObject)
    {
        return LoadUIInternal(resName, ReleaseType.KeepDepends, loadedObject);
    }

    /// <summary>
    /// Differs from LoadUI only in passing ReleaseType.All.
    /// </summary>
    public Resource LoadLauncher(string resName, System.Action<GameObject> loadedObject)
    {
        return LoadUIInternal(resName, ReleaseType.All, loadedObject);
    }

	public Resource LoadAtlas(string resName, System.Action<GameObject> loaded) {
		return LoadResourceGameObject(resName, ResourceType.Atlas, ReleaseType.All, loaded);
	}

	/// <summary>
	/// The LuaFunction overloads below wrap the Lua callback in a delegate and otherwise behave
	/// like the typed overloads they call.
	/// </summary>
	public Resource LoadAtlas(string resName, LuaFunction func) {
		return LoadAtlas(resName, delegate(GameObject go) { func.Call(go); });
	}

	/// <summary>
	/// Optional configurable stuff
	/// </summary>
	/// <returns>The common.</returns>
	/// <param name="resName">Res name.</param>
	/// <param name="loaded">Loaded.</param>
	public Resource LoadCommon(string resName, System.Action<GameObject> loaded) {
		return LoadResourceGameObject(resName, ResourceType.Common, ReleaseType.All, loaded);
	}

	public Resource LoadCommon(string resName, LuaFunction func) {
		return LoadCommon(resName, delegate(GameObject go) { func.Call(go); });
	}

    public Resource LoadUITexture(string resName, System.Action<GameObject> loaded)
    { 
		return LoadResourceGameObject(resName, ResourceType.UITexture, ReleaseType.All, loaded);
    }

    public Resource LoadUITexture(string resName, LuaFunction func) {
		return LoadUITexture(resName, delegate(GameObject go) { func.Call(go); });
    }

	public Resource LoadCharacter(string resName, System.Action<GameObject> loaded)
	{
		return LoadResourceGameObject(resName, ResourceType.Character, ReleaseType.All, loaded);
	}

	public Resource LoadReward(string resName, System.Action<GameObject> loaded) {
		return LoadResourceGameObject(resName, ResourceType.Reward, ReleaseType.All, loaded);
	}

	public Resource LoadReward(string resName, System.Action<Resource> loaded) {
		return LoadResource(resName, ResourceType.Reward, ReleaseType.All, loaded);
	}

	/// <summary>
	/// The cache is checked again inside the callback because another request for the same atlas
	/// name may have built it while the raw atlas was loading.
	/// </summary>
	public void CreateRuntimeAtlas(String atlasName, String rawAtlasName, System.Action<GameObject> loaded) {
		if (runtimeAtlases.ContainsKey(atlasName))
		{
			CommonExtern.SafeCall(loaded, runtimeAtlases[atlasName]);
			return;
		}

		LoadAtlas(rawAtlasName, delegate(GameObject rawObj)
		{
			if (runtimeAtlases.ContainsKey(atlasName))
			{
				CommonExtern.SafeCall(loaded, runtimeAtlases[atlasName]);
				return;
			}

			GameObject runtimeObj = null;
			var tempAtlas = rawObj ? rawObj.GetComponent<UIAtlas>() : null;
			// If the raw object has no UIAtlas, the callback gets null and nothing is cached, so a
			// later call tries again.
			if (tempAtlas)
			{
				runtimeObj = new GameObject(atlasName);
				runtimeAtlases[atlasName] = runtimeObj;

				SceneManager.AttachToScene(runtimeObj, "RuntimeAtlases");

				// The material is copied before its shader changes, so the raw atlas keeps its own
				// shader; sprite list, pixel size and replacement are shared with the raw atlas.
				var sharedMat = new Material(tempAtlas.spriteMaterial);
				sharedMat.shader = Shader.Find("Unlit/Transparent Colored Gray");
				var atlas = runtimeObj.AddComponent<UIAtlas>();
				atlas.spriteMaterial = sharedMat;
				atlas.spriteList = tempAtlas.spriteList;
				atlas.pixelSize = tempAtlas.pixelSize;
				atlas.replacement = tempAtlas.replacement;
			}
			CommonExtern.SafeCall(loaded, runtimeObj);
		});
	}

	/// <summary>
	/// Destroys each runtime atlas object and empties the cache; ClearScene calls this on every
	/// scene clear.
	/// </summary>
	public void ClearRuntimeAtlases()
	{
		foreach (var item in runtimeAtlases) {
			Destroy(item.Value);
		}
		runtimeAtlases.Clear();
	}
	
	public Resource LoadUIEquipment(string resName, LuaFunction func)
	{
		return LoadUIEquipment(resName, delegate(GameObject res) {
			func.Call(res);
		});
	}

	public Resource LoadUIEquipment(string resName, System.Action<GameObject> loaded)
	{
		// An instance is made only when there is a callback to receive it, so the Resource's
		// refCount rises only when someone holds the copy. The callback can receive null if the
		// Resource has no prefab.
		return LoadResource(resName, ResourceType.UIEquipment, ReleaseType.All, delegate(Resource res) {
			if (loaded != null)
            {
                GameObject go = CreateGameObject(res) as GameObject; 
				loaded(go);
			}
		});
	}
	
	public Resource LoadStoreyMap(string resName, LuaFunction func)
	{
		return LoadStoreyMap(resName, delegate(GameObject res) {
			func.Call(res);
		});
	}
	
	public Resource LoadStoreyMap(string resName, System.Action<GameObject> loaded)
	{
		return LoadResource(resName, ResourceType.StoreyMap, ReleaseType.All, delegate(Resource res) {
			if (loaded != null)
            {
                GameObject go = CreateGameObject(res) as GameObject; 
				loaded(go);
			}
		});
	}

    
	public Resource LoadEffect(string resName, System.Action<GameObject> loaded)
	{
		return LoadResourceGameObject(resName, ResourceType.Effect, ReleaseType.All, loaded);
	}

	/// <summary>
	/// The prefab is stored in the global cache the first time it is delivered, so later LoadEffect
	/// or LoadGlobalEffect calls for the name are served from it even after ClearScene.
	/// </summary>
	public Resource LoadGlobalEffect(string resName, System.Action<GameObject> loaded)
	{
		return LoadResourceGameObject(resName, ResourceType.Effect, ReleaseType.All, delegate(GameObject go) {
			if(!globalName2ObjectDatabase[(int)ResourceType.Effect].ContainsKey(resName)) {
				globalName2ObjectDatabase[(int)ResourceType.Effect][resName] = go;
			}
			loaded(go);
		});
	}
	/// <summary>
	/// The callback runs only when the loaded object is a TextAsset; otherwise nothing is called
	/// back. rType is passed through, so it decides the package type.
	/// </summary>
	public Resource LoadConfigPackage(string resName, ResourceType rType, System.Action<byte[]> loaded)
	{
		return LoadResource(resName, rType, ReleaseType.All, delegate(Resource res) {
			TextAsset go = res.GetPrefab() as TextAsset;
			if (go != null)
			{
				loaded(go.bytes);
			}
		});
	}

	public Resource LoadConfigBundle(string resName, ResourceType rType, System.Action<ConfigHolder> loaded)
	{
		return LoadResource(resName, rType, ReleaseType.All, delegate(Resource res) {
			ConfigHolder go = res.GetPrefab() as ConfigHolder;
			if (go != null)
			{
				loaded(go);
			}
		});
	}

    /// <summary>
    /// rType is not used here; the Resource is always loaded as a LuaPackage, which skips
    /// dependency loading.
    /// </summary>
    public Resource LoadLuaPackage(string resName, ResourceType rType, System.Action<byte[]> loaded)
    {
        return LoadResource(resName, ResourceType.LuaPackage, ReleaseType.All, delegate(Resource res) {
            TextAsset go = res.GetPrefab() as TextAsset;
            if (go != null)
            {
                loaded(go.bytes);
            }
        });
    }

	public Resource LoadLuaBundle(string resName, ResourceType rType, System.Action<LuaHolder> loaded)
    {
		return LoadResource(resName, ResourceType.LuaPackage, ReleaseType.All, delegate(Resource res) {
			LuaHolder go = res.GetPrefab() as LuaHolder;
			if (go != null)
			{
				loaded(go);
			}
		});
    }

	public Resource LoadCharacter(string resName, System.Action<Resource> loaded)
	{
		return LoadResource(resName, ResourceType.Character, ReleaseType.All, loaded);
	}

	public Resource LoadEquipment(string resName, System.Action<Resource> loaded)
	{
		return LoadResource(resName, ResourceType.Equipment, ReleaseType.All, loaded);
	}

	public Resource LoadWeaponAI(string resName, System.Action<Resource> loaded)
	{
		return LoadResource(resName, ResourceType.WeaponAI, ReleaseType.All, loaded);
	}

	public Resource LoadTreasureBox(string resName, System.Action<Resource> loaded)
	{
		return LoadResource(resName, ResourceType.TreasureBox, ReleaseType.All, loaded);
	}

	public Resource LoadAnimation(string resName, System.Action<Resource> loaded) {
		return LoadResource(resName, ResourceType.Animation, ReleaseType.All, loaded);
	}

	private Resource LoadScene(string name, System.Action<Resource> loaded) {
		return LoadResource(name, ResourceType.Scene, ReleaseType.All, loaded);
	}

	public Resource LoadScene(string sceneName, LuaFunction func) {
		// SceneManager.Init and the Lua callback both run even when the scene object is null; that
		// case is only logged.
		Resource resource = LoadScene(sceneName, delegate(Resource res) {
			GameObject go = res.GetObject() as GameObject;
			SceneManager.Init(go);
			if (go == null)
			{
				DebugEx.LogErrorFormatted("Failed to load scene: {0}", sceneName);
			}
			func.Call(go);
		});
		return resource;
	}

	public void LoadJsonFile(string fileName, LuaFunction func)
	{
        ConfigLoader.Instance.LoadJsonFile(fileName, delegate(SimpleJson.JsonObject obj) {
			func.Call(obj);
		});
	}

	public void LoadCSVFileInJson(String fileName, LuaFunction func)
	{
        ConfigLoader.Instance.LoadCSVFileInJson(fileName, delegate(SimpleJson.JsonArray obj) {
			func.Call(obj);
		});
	}

	public void LoadCSVFileInLua(String fileName, LuaFunction func)
	{
        ConfigLoader.Instance.LoadCSVFileInLua(fileName, delegate(LuaTable obj) {
			func.Call(obj);
		});
	}

	public void LoadTextFile(String fileName, LuaFunction func)
	{
        ConfigLoader.Instance.LoadTxtFile(fileName, delegate(String obj) {
			func.Call(obj);
		});
	}

	/// <summary>
	/// Each instance adds one to refCount and is recorded in ObjectDatabase; Unload(Object)
	/// reverses both for the same instance.
	/// </summary>
	public UnityEngine.Object CreateGameObject(Resource res) {
		if(res.prefab != null) {
			UnityEngine.Object go = UnityEngine.Object.Instantiate(res.prefab);
			res.refCount++;
			ObjectDatabase.Add(go, res);
			return go;
		} else {
			DebugEx.LogWarning("Instantiate Object failure!" + res.resName);
		}
		return null;
	}

    void OnDestroy()
    {
    }

	/// <summary>
	/// Objects not made by CreateGameObject change no reference count but are still destroyed when
	/// force is set. When a count reaches zero the Resource is removed, so the next load of that
	/// name starts a new download.
	/// </summary>
	public void Unload(UnityEngine.Object obj, bool force) {
		if(ObjectDatabase.ContainsKey(obj)) {
			Resource resource = ObjectDatabase[obj];
			resource.refCount--;
			if(debug) {
				DebugEx.LogFormatted("unload resource:{0}, reference:{1}", resource.resName, resource.refCount);
			}
			if(resource.refCount <= 0) {
				Unload(resource, false);
			}
			ObjectDatabase.Remove(obj);
		}
        
		if(force) {
			// release obj only, not release memory!
			UnityEngine.Object.Destroy(obj);
		}
	}

	/// <summary>
	/// Lowers the count of the cell registered under the given cell's name and disposes it at zero;
	/// a name no longer registered is ignored.
	/// </summary>
	public void UnloadAssetBundleCell(AssetBundleCell cell) {
		if(AssetBundleDatabase.ContainsKey(cell.cellName)) {
			AssetBundleCell bundleCell = AssetBundleDatabase[cell.cellName];
			bundleCell.refCount--;
			if(debug) {
				DebugEx.LogFormatted("unload cell:{0}, reference:{1}", cell.cellName, cell.refCount);
			}
			if(bundleCell.refCount <= 0) {
				AssetBundleDatabase.Remove(cell.cellName);
				bundleCell.Dispose();
			}
		}
	}

	/// <summary>
	/// A Resource already removed from the database is still disposed, using the object passed in.
	/// force is not read here.
	/// </summary>
	public void Unload(Resource res, bool force = false) {
		Resource resource = res;
		if(ResourceDatabase.ContainsKey(res.resName)) {
			resource = ResourceDatabase[res.resName];
			ResourceDatabase.Remove(res.resName);
		}
		resource.Dispose();
		resource = null;
	}

	/// <summary>
	/// Builds the object from the Resource when there is one, otherwise from the cached prefab.
	/// Only the Resource path counts a reference, since the prefab path uses Instantiate directly.
	/// </summary>
	public Resource CreateCharacter(int playerID, string prefabName, bool ignoreCache, LuaFunction func) {
        System.Action<Resource, GameObject> createCharacter = (Resource res, GameObject prefab) => {
			GameObject go = null;
			if(res != null) {
				go = Instance.CreateGameObject(res) as GameObject;
			} else if(prefab != null) {
				go = Instantiate(prefab) as GameObject;
			}
			// Neither res nor prefab gave an object, e.g. an unreadable bundle: nothing is created.
			if(go == null) {
				return;
			}
			// Unity's Instantiate adds "(Clone)" to the name, so prefab "Hero" for player 7
			// becomes "Hero(Clone)(7)".
			go.name = string.Format("{0}({1})", go.name, playerID);
			Player p = go.GetComponent<Player>();
			if(p != null) {
				p.playerData.playerID = playerID;
				if(CharacterManager.GetSelfPlayerID() == playerID) {
					if(go.collider != null) {
						go.collider.enabled = false;
					}
					GameMainCamera.Instance.SetFollowTarget(p.transform);
				}
			}
			// Non-negative player IDs are added to the scene through AddToScene; negative ones are
			// only attached.
			if(playerID >= 0) {
				SceneManager.AddToScene(go.gameObject, false);
			}
			else {
				SceneManager.AttachToScene(go.gameObject);
			}
			
			
			Transform floatingTextPivot = go.transform.Find("FloatingTextPivot");
			Messenger.Broadcast<GameObject, Transform>("OnAddFloatingText", go.gameObject, floatingTextPivot);
			func.Call(go);
		};

        // The cached-prefab path creates the character synchronously and returns null, since no
        // Resource is loaded.
        if (!ignoreCache && CharacterManager.IsSelfPlayer(playerID) && selfPlayerResObj != null) {
            createCharacter(null, selfPlayerResObj);
			return null;
        }

		Resource resource = LoadCharacter(prefabName, delegate(Resource res) {
            // The prefab is cached for the self player before the object is built, so the next
            // CreateCharacter can skip the load.
            if (!ignoreCache && CharacterManager.GetSelfPlayerID() == playerID) {
                selfPlayerResObj = res.GetPrefab() as GameObject;
            }
            createCharacter(res, null);
        });
		return resource;
	}

    /// <summary>
    /// Only per-scene caches are cleared; ResourceDatabase, AssetBundleDatabase and the global
    /// caches keep their entries.
    /// </summary>
    public void ClearScene()
    {
        foreach (var pair in name2ObjectDatabase)
        {
            pair.Value.Clear();
        }
		// Downloads still in flight keep their coroutines running; only their names are dropped here.
		LoadingAssetBundles.Clear();
		ClearRuntimeAtlases();
        SceneManager.Clear();

        // Runs last, after the caches above and SceneManager have dropped their references.
        UnloadUnusedAssets();
    }

	public void UnloadUnusedAssets() {
		Util.ClearMemory();
	}

	public float LoadProgress(Resource resource) {
		return resource.LoadProgress();
	}

	public void UnloadLauncherUI() {
		GameManager.Instance.UnloadLauncherUI();
	}

	public void EnableSceneStaticBatching(bool enabled) {
		if(enabled) {
			SceneManager.EnableStaticBatching();
		} else {
			SceneManager.DisableStaticBatching();
		}
	}

	public Resource[] PreloadMonsters(LuaFunction fuc) {
		return SceneManager.PreloadMonsters(fuc);
	}

	public Resource[] PreloadPuppets(LuaFunction fuc) {
		return SceneManager.PreloadPuppets(fuc);
	}

	/// <summary>
	/// The callback always runs once: with the file text on success and an empty string on error.
	/// </summary>
	IEnumerator LoadAppInfosCo(string fpath, System.Action<string> func) {
		WWW www = new WWW(fpath);
		yield return www;
		if(string.IsNullOrEmpty(www.error)) {
			func(www.text);
		} else {
			func(string.Empty);
		}
	}

	/// <summary>
	/// The path is checked by CheckLocalPathAvailable before the download starts, and its result is
	/// the one read.
	/// </summary>
	public void LoadAppInfos(System.Action<string> func) {
		string fpath = Path.Combine(ResourceUpdater.streamingPath, "app.dat");
		fpath = ResourcePathUtil.CheckLocalPathAvailable(fpath);
		StartCoroutine(LoadAppInfosCo(fpath, func));
	}
}
