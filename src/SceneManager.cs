/*
 * Keeps static state for the loaded scene root and answers lookups against it. Init stores the
 * root, adds a Battle component to its SceneConfig child and selects the current map; while no
 * root is set, most calls do nothing or return null. Switching maps shifts the current map into
 * the previous slot, uncombining its static batches before the new map is combined. Monster and
 * treasure box spawn tables load asynchronously into static arrays and are then searched by stage
 * ID. Pause and Resume toggle a shared flag, lock or unlock AI and input, and broadcast a message.
 */
using Common;
using Welrovo.GameData;
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;
using LuaInterface;
using System;
using Welrovo.Game;

public class SceneManager : MonoBehaviour
{
    private static JsonArray monsterData = null;
    private static JsonArray treasureBoxData = null;//宝箱配置信息

    public static GameObject curObject = null;
    public bool enableSpawnPools = true;
    public static bool stEnableSpawnPools = true;

    public static GameObject prevMapObj = null;//之前的地图，用于静态合批，关闭上个地图的静态合批
    public static GameObject curMapObj = null;//当前地图
    public static string curMapName;

    public string defaultMapName;

    public static bool isGamePaused = false;

    /// <summary>
    /// Copies inspector values into the statics, so a later Init picks its map by defaultMapName
    /// unless Clear has since set the name to null.
    /// </summary>
    public void Awake()
    {
        curMapName = defaultMapName;
        stEnableSpawnPools = enableSpawnPools;
    }

    /// <summary>
    /// 获取当前场景实例
    /// </summary>
    public static GameObject GetCurLevelInstance()
    {
        return curObject;
    }

    /// <summary>
    /// 获取当前场景名称
    /// </summary>
    public static string GetCurLevelName()
    {
        // Unity's object-to-bool conversion also treats a destroyed root as absent, giving an
        // empty string.
        return curObject ? curObject.name : string.Empty;
    }


    /// <summary>
    /// 将一个gameObject添加到场景中，这种方法会自动将GameObject挂接到场景中
    /// </summary>
    /// <param name="go"></param>
    public static void AddToScene(GameObject go,bool autoRenameCharacter = false)
    {
        // Only objects with a Character component are registered with CharacterManager, but every
        // object is parented under the root when one exists.
        Character character = go.GetComponent<Character>();
        if (character)
        {
            // 这里调用自动rename功能
            CharacterManager.AddCharacter(go,autoRenameCharacter);
        }
        AttachToScene(go);

    }

    public static void AttachToScene(GameObject go)
    {
        // Without a scene root the object keeps whatever parent it already had.
        if (curObject != null)
        {
            go.transform.parent = curObject.transform;
        }
    }

    public static void AttachToScene(GameObject go, string parentName)
    {
        if (string.IsNullOrEmpty(parentName))
        {
            AttachToScene(go);
            return;
        }
        // A missing named parent is created under the root, and later calls with the same name
        // find and reuse it; with no root nothing happens.
        if (curObject)
        {
            GameObject parentObject = FindObject(parentName);
            if (!parentObject)
            {
                parentObject = new GameObject(parentName);
                parentObject.transform.parent = curObject.transform;
            }
            go.transform.parent = parentObject.transform;
        }
    }

    /// <summary>
    /// 将一个gameObject从场景中移除，这种方法会自动把GameObject从场景中脱离
    /// </summary>
    /// <param name="gameObject"></param>
    public static void RemoveFromScene(GameObject gameObject)
    {
        // Only unregisters the Character; the object is neither unparented nor destroyed here.
        Character character = gameObject.GetComponent<Character>();
        if (character)
        {
            CharacterManager.RemoveCharacter(gameObject);
        }
    }

    public static void Init(GameObject obj)
    {
        // Both map slots are reset before the root is checked, so the first SetCurMap has no
        // previous map to uncombine, and passing null leaves everything cleared.
        curObject = obj;
        prevMapObj = null;
        curMapObj = null;

        if (obj == null)
        {
            return;
        }

        curObject.SetActive(true);
        GameObject sceneConfig = CommonExtern.FindChild(curObject, "SceneConfig");
        if (sceneConfig != null)
        {
            sceneConfig.AddComponent<Battle>();
        }
        if (!string.IsNullOrEmpty(curMapName))
        {
            // The map is looked up by curMapName, which comes from Awake or is null after Clear,
            // in which case no map is selected.
            GameObject mapObj = CommonExtern.FindChild(curObject, curMapName);
            if (mapObj != null)
            {
                SetCurMap(mapObj);
            }
        }
    }

    public static Camera GetCamera()
    {
        if (curObject)
        {
            // The Camera must sit on the SceneCamera object itself; children are not searched
            // here.
            GameObject cameraParent = CommonExtern.FindChild(curObject, "SceneCamera");
            if (cameraParent != null)
            {
                return cameraParent.GetComponent<Camera>();
            }
        }
        return null;
    }

    public static Transform GetCameraTarget()
    {
        GameObject go = FindObject("SceneCameraTarget");
        return go ? go.transform : null;
    }

    /// <summary>
    /// For every camera under SceneCamera that already renders layer, also enables newLayer.
    /// Example: layer 8 and newLayer 9 turn a mask containing 256 into one containing 256 and 512.
    /// </summary>
    public static void AddCameraCullingMask(int layer, int newLayer)
    {
        if (!curObject)
        {
            return;
        }
        GameObject cameraParent = CommonExtern.FindChild(curObject, "SceneCamera");
        Camera[] cams = cameraParent.transform.GetComponentsInChildren<Camera>();
        for (int i = 0; i < cams.Length; ++i)
        {
            var camera = cams[i];
            var cullValue = 1 << layer;
            if (Convert.ToBoolean(camera.cullingMask & cullValue))
            {
                camera.cullingMask |= (1 << newLayer);
            }
        }
    }

    public static void RemoveCameraCullingMask(int layer)
    {
        if (!curObject)
        {
            return;
        }
        GameObject cameraParent = CommonExtern.FindChild(curObject, "SceneCamera");
        Camera[] cams = cameraParent.transform.GetComponentsInChildren<Camera>();
        for (int i = 0; i < cams.Length; ++i)
        {
            var camera = cams[i];
            var cullValue = 1 << layer;
            // Clears the layer bit on every camera under SceneCamera; the test only skips cameras
            // that lack it already.
            if (Convert.ToBoolean(camera.cullingMask & cullValue))
            {
                camera.cullingMask &= ~(1 << layer);
            }
        }
    }

    public static void LoadMonsterConfig(string configName, Action loaded)
    {
        ConfigLoader.Instance.LoadJsonFile(configName, (jsobj) =>
        {
            // A missing key leaves monsterData null, so GetStageMonsterConfig returns null, yet
            // the loaded callback still runs.
            monsterData = jsobj["monsterSpawners"] as JsonArray;
            if (monsterData == null)
            {
                DebugEx.LogError("There is no monster data for the SceneManager");
            }

            loaded.SafeCall();
        });
    }

    //宝箱配置的加载
    public static void LoadTreasureBoxConfig(string configName, Action loaded)
    {
        ConfigLoader.Instance.LoadJsonFile(configName, (jsobj) =>
        {
            treasureBoxData = jsobj["treasureBoxSpawners"] as JsonArray;
            if (treasureBoxData == null)
            {
                DebugEx.LogError("There is no treasure box data for the SceneManager");
            }

            loaded.SafeCall();
        });
    }

    /// <summary>
    /// Returns the first spawner whose semicolon-separated sceneIDs contains stageID, or, when
    /// sceneIDs is absent, whose sceneID equals it. Example: "101;102" matches stage 102. Each
    /// entry must parse as an integer, since Convert.ToInt32 throws otherwise.
    /// </summary>
    public static JsonObject GetStageMonsterConfig(int stageID)
    {
        if (SceneManager.monsterData == null)
            return null;

        return SceneManager.monsterData.Find(item =>
        {
            JsonObject jsObject = item as JsonObject;
            if (jsObject.ContainsKey("sceneIDs"))
            {
                string sceneIDStr = CommonExtern.GetString(jsObject, "sceneIDs");
                string[] sceneIDArr = sceneIDStr.Split(';');
                string findSceneID = Array.Find(sceneIDArr, (sceneIDItem) =>
                    {
                        return Convert.ToInt32(sceneIDItem) == stageID;
                    });
                // Array.Find returns the matching string, or null when none matches, which makes
                // this false.
                return !String.IsNullOrEmpty(findSceneID);
            }
            return CommonExtern.GetInt(jsObject, "sceneID") == stageID;
        }) as JsonObject;
    }

    /// <summary>
    /// Treasure box entries match only on a single sceneID, not on a sceneIDs list.
    /// </summary>
    public static JsonObject GetStageTreasureBoxConfig(int stageID)
    {
        if (SceneManager.treasureBoxData == null)
            return null;

        return SceneManager.treasureBoxData.Find(item =>
        {
            JsonObject jsObject = item as JsonObject;
            return CommonExtern.GetInt(jsObject, "sceneID") == stageID;
        }) as JsonObject;
    }

    /// <summary>
    /// Resets the map name, pause flag and pool flag, but leaves the root and both map slots as
    /// they are.
    /// </summary>
    public static void Clear()
    {
        curMapName = null;
        isGamePaused = false;
        stEnableSpawnPools = true;
    }

    #region 静态合批

    public static void SetCurMap(GameObject mapObj)
    {
        // The old map must be uncombined before the new one is combined; passing the same map
        // again uncombines and then recombines it.
        prevMapObj = curMapObj;
        curMapObj = mapObj;
        DisableStaticBatching();
        EnableStaticBatching();
    }

    public static GameObject GetCurMap()
    {
        return curMapObj;
    }

    /// <summary>
    /// 开启静态合批
    /// </summary>
    public static void EnableStaticBatching()
    {
        if (curMapObj != null)
        {
            StaticBatching[] staticBatchings = curMapObj.GetComponentsInChildren<StaticBatching>();
            if (staticBatchings != null)
            {
                for (int i = 0; i < staticBatchings.Length; i++)
                {
                    staticBatchings[i].Combine();
                }
            }
        }
    }

    /// <summary>
    /// 关闭静态合批
    /// </summary>
    public static void DisableStaticBatching()
    {
        if (prevMapObj != null)
        {
            StaticBatching[] staticBatchings = prevMapObj.GetComponentsInChildren<StaticBatching>();
            if (staticBatchings != null)
            {
                for (int i = 0; i < staticBatchings.Length; i++)
                {
                    staticBatchings[i].UnCombine();
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// 功能：预加载怪物 资源由lua自己加载缓存
    /// luaFunction:加载完成到委托 
    /// 返回：需要加载到路径（包括缓存了的），
    /// </summary>
    public static Resource[] PreloadMonsters(LuaFunction func)
    {
        if (curObject)
        {
            Battle battle = curObject.GetComponentInChildren<Battle>();
            if (battle)
            {
                return battle.PreloadMonsters(func);
            }
        }
        // With no Battle under the root the callback runs at once and null is returned, so callers
        // must accept a null array.
        func.Call();
        return null;
    }

    /// <summary>
    /// 功能：预加载物件 资源由lua自己加载缓存
    /// luaFunction:加载完成到委托 
    /// 返回：需要加载到路径（包括缓存了的）
    /// </summary>
    public static Resource[] PreloadPuppets(LuaFunction func)
    {
        if (curObject)
        {
            Battle battle = curObject.GetComponentInChildren<Battle>();
            if (battle)
            {
                return battle.PreloadPuppets(func);
            }
        }
        func.Call();
        return null;
    }

    public static void Pause()
    {
        // The flag makes repeated Pause calls do nothing until Resume.
        if (isGamePaused)
        {
            return;
        }
        isGamePaused = true;
        GameMainCamera.Instance.EnableZoom(false);
        InputManager.Instance.ClearBattleKeys();
        CharacterManager.LockAllCharactersAI(true);
        // After every AI is locked, the local player is unlocked again when its aiEnabled is
        // false.
        if (CharacterManager.selfPlayer && !CharacterManager.selfPlayer.aiEnabled)
        {
            CharacterManager.selfPlayer.LockCharacterAI(false);
        }
        if (PlayerController.Instance)
        {
            PlayerController.Instance.Lock(true);
        }
        Messenger.Broadcast("SceneManager.PauseGame");
    }

    public static void Resume()
    {
        if (!isGamePaused)
        {
            return;
        }
        GameMainCamera.Instance.EnableZoom(true);
        // AI stays locked when the battle has already ended, so resuming does not restart it.
        if (!BattleManager.Instance.isBattleEnded)
        {
            CharacterManager.LockAllCharactersAI(false);
        }
        if (PlayerController.Instance)
        {
            PlayerController.Instance.Lock(false);
        }
        // The flag is cleared only after input and zoom are restored, just before listeners are
        // told.
        isGamePaused = false;
        Messenger.Broadcast("SceneManager.ResumeGame");
    }

    public static GameObject FindObject(string objectName)
    {
        // Returns null both when no root is set and when the name is null or empty.
        if (!curObject || string.IsNullOrEmpty(objectName))
        {
            return null;
        }

        return CommonExtern.FindChild(curObject, objectName);
    }

    public static void FindObjects(IEnumerable<string> objectNames, List<GameObject> objects)
    {
        if (!curObject)
        {
            return;
        }

        // Appends to the caller's list without clearing it; names that are not found are skipped.
        foreach (var kvp in objectNames)
        {
            GameObject refObj = FindObject(kvp);
            if (refObj)
            {
                objects.Add(refObj);
            }
        }
    }
}
