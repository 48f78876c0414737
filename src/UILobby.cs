/*
 * Creates and tracks NGUI overlays in the lobby: name plates that follow buildings, and floating
 * head info for players. Start builds the building plates from LobbyManager.lobbyBuildingHudTexts
 * and keeps them in a static map keyed by GameObject name, which SetBuildingName uses to relabel
 * them. Player panels come and go through Messenger events, registered in Awake and removed in
 * OnDestroy, and are keyed by instance ID. Each overlay is a child of HUDRoot.go and tracks its
 * target through UIFollowTarget.
 */
using System.Collections.Generic;
using UnityEngine;

// Unity中一些名称含义区别：
// Instance-每一份实例，Prefab原型只有一份
public class UILobby : MonoBehaviour
{
    public GameObject hudTextPrefab;
    public GameObject floatingCharInfoPrefab;
    public GameObject dialogue3DPrefab;

    /// <summary>
    /// Static and keyed by GameObject name, so a second building with the same name gets no plate;
    /// OnDestroy clears the map so that a later lobby finds no stale plates.
    /// </summary>
    static Dictionary<string, GameObject> hudTexts = new Dictionary<string, GameObject>();
    /// <summary>
    /// Keyed by GetInstanceID, which is distinct for each live object.
    /// </summary>
    Dictionary<int, FloatingCharInfo> floatingCharInfoMap = new Dictionary<int, FloatingCharInfo>();
    UIDialogue3DHandler dialogue3DHandler = new UIDialogue3DHandler();

    void Awake()
    {
        dialogue3DHandler.Init(dialogue3DPrefab);

        // The same delegates are removed in OnDestroy, so Messenger stops calling this component
        // once it is gone.
        Messenger.AddListener<GameObject, Transform>("OnAddFloatingCharInfo", OnAddFloatingCharInfo);
        Messenger.AddListener<GameObject>("OnRemoveFloatingCharInfo", OnRemoveCharInfo);
    }

    void OnDestroy()
    {
        dialogue3DHandler.Uninit();
		hudTexts.Clear();

        Messenger.RemoveListener<GameObject, Transform>("OnAddFloatingCharInfo", OnAddFloatingCharInfo);
        Messenger.RemoveListener<GameObject>("OnRemoveFloatingCharInfo", OnRemoveCharInfo);
    }

    // Use this for initialization
    void Start()
    {
        // Without a HUD root there is nothing to attach to, so only this script is removed; its
        // OnDestroy still runs and unregisters the listeners.
        if (HUDRoot.go == null)
        {
            Destroy(this);
            return;
        }

        foreach (var pair in LobbyManager.lobbyBuildingHudTexts)
        {
            AddBuildingHudText(pair.Key, pair.Value);
        }

        if (floatingCharInfoPrefab != null)
        {
            // Turns off the template object; OnAddFloatingCharInfo activates each copy it makes.
            floatingCharInfoPrefab.SetActive(false);
        }
    }

    private void AddBuildingHudText(GameObject go, Transform hudTextTarget)
    {
        // Skips a building whose name already has a plate, and also skips when there is no prefab
        // or no target.
        if (hudTextPrefab != null && hudTextTarget != null && !hudTexts.ContainsKey(go.name))
        {
            GameObject instance = NGUITools.AddChild(HUDRoot.go, hudTextPrefab);
            if (instance != null)
            {
                instance.name = go.name;
                instance.AddComponent<UIFollowTarget>().target = hudTextTarget;
                hudTexts[go.name] = instance;

                // The name falls back in order: the localized key, then
                // LobbyBuilding.buildingName, then the GameObject name when there is no
                // LobbyBuilding.
                var buildingName = go.name;

                var buildingGo = go.GetComponent<LobbyBuilding>();
                if (buildingGo != null)
                {
                    if (!string.IsNullOrEmpty(buildingGo.buildingNameLocalizeKey))
                        buildingName = Localization.Get(buildingGo.buildingNameLocalizeKey);
                    else
                        buildingName = buildingGo.buildingName;
                }

                SetBuildingName(go, buildingName);
            }
        }
    }

    /// <summary>
    /// Public and static so other code can rename a plate by building object; an unknown or null
    /// building only writes a log message.
    /// </summary>
    public static void SetBuildingName(GameObject go, string buildingName)
    {
        GameObject hudText;
        if (go != null && hudTexts.TryGetValue(go.name, out hudText))
        {
            GameObject buildingNameObj = CommonExtern.FindChild(hudText, "BuildingName");
            UILabel buildingNameLabel = buildingNameObj.GetComponent<UILabel>();
            buildingNameLabel.text = buildingName;
        }
        else
        {
            Debug.Log("not found instance:" + buildingName);
        }
    }

    void OnAddFloatingCharInfo(GameObject go, Transform target)
    {
        // Ignores null input, players that already have a panel, and objects without a Player
        // component.
        if (go == null || target == null || floatingCharInfoPrefab == null)
        {
            return;
        }
        int key = go.GetInstanceID();
        if (floatingCharInfoMap.ContainsKey(key))
        {
            return;
        }
        Player playerScript = go.GetComponent<Player>();
        if (playerScript == null)
        {
            return;
        }

        GameObject instance = NGUITools.AddChild(HUDRoot.go, floatingCharInfoPrefab);
        if (instance != null)
        {
            instance.SetActive(true);
            var charInfo = new FloatingCharInfo()
            {
                instance = instance,
                followTarget = instance.AddComponent<UIFollowTarget>(),
                headInfo = UIUtils.GetLoadedCharacterHeadInfo(instance),
                goName = CommonExtern.FindChild(instance, "Name"),
            };
            // Name, level, title and arena icon are copied once when the panel is made.
            charInfo.followTarget.target = target;
            charInfo.headInfo.SetName(playerScript.playerData.name);
            charInfo.headInfo.SetLevel((int)playerScript.playerData.level);
            charInfo.headInfo.SetTitleName(playerScript.playerData.titleName);
            charInfo.headInfo.SetSkyArenaIcon(playerScript.playerData.skyArenaIcon);

            floatingCharInfoMap[key] = charInfo;
        }
    }

    void OnRemoveCharInfo(GameObject go)
    {
        // An object with no panel is ignored; otherwise the overlay is destroyed and its entry
        // dropped.
        int key = go.GetInstanceID();
        if (floatingCharInfoMap.ContainsKey(key))
        {
            Destroy(floatingCharInfoMap[key].instance);
            floatingCharInfoMap.Remove(key);
        }
    }

    /// <summary>
    /// Groups the overlay instance with the follower and head-info components used to fill it.
    /// </summary>
    public class FloatingCharInfo
    {
        public GameObject instance;
        public UIFollowTarget followTarget;
        public CharacterHeadInfo headInfo;
        public GameObject goName;
    }
}
