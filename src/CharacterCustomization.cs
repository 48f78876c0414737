/* 角色数据 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;


/// <summary>
/// Builds a character from a CustomizationConfig by loading its head, body, face, ornament and
/// weapon resources, and also swaps single parts and pets later. Each change method returns at
/// once, firing its callback, when the part already holds that resource name; otherwise it records
/// the name and requests the prefab, which LoadResource serves from PlayerResourceCache or asks
/// ResourceManager for. Setup puts pending part names in resLoading and raises the setup flag.
/// Update waits for that list to empty, then LoadCharacterAIs loads each weapon's AI into the
/// AIBehaviorManager. Once every AI load has reported back, FinishSetup clears the flag, shows slot
/// 0's weapon and fires onSetupCompleted once. Head and body reuse the existing skinned mesh
/// renderers, face, ornament and weapons become children of their roots, and pets are placed beside
/// the character.
/// </summary>
public class CharacterCustomization : MonoBehaviour
{
    /// <summary>
    /// Its first SkinnedMeshRenderer receives the head mesh, materials and remapped bones; when it
    /// has no such renderer, a head change loads nothing and only fires the callback.
    /// </summary>
    public GameObject headNode;
    /// <summary>
    /// Same role as headNode, for the body mesh.
    /// </summary>
    public GameObject bodyNode;
    public Transform faceRoot;
    public Transform ornamentRoot;
    /// <summary>
    /// Parent of each slot's main weapon object; secondaryWeaponRoot takes the optional secondary
    /// object and also gives it its layer.
    /// </summary>
    public Transform mainWeaponRoot;
    public Transform secondaryWeaponRoot;
    /// <summary>
    /// True from Setup until FinishSetup, covering both the part loads and the AI loads.
    /// </summary>
    public bool isBuilding { get { return setup; } }

    /// <summary>
    /// Invoked through OnCompleted, after the Player's own build step when a Player component
    /// exists.
    /// </summary>
    public Action onSetupCompleted;

    /// <summary>
    /// Resource names, prefabs and spawned objects for every part; the names drive the IsSame
    /// checks, and the whole object is handed to PlayerResourceCache on destroy.
    /// </summary>
    private CustomizationData data = new CustomizationData();

    /// <summary>
    /// Names of resources still loading for the current build; Update starts AI loading only once
    /// it is empty. A name is added once per pending request, so duplicates are removed one at a
    /// time.
    /// </summary>
    private List<string> resLoading = new List<string>();
    /// <summary>
    /// Collects the Resource handles of loads that went to ResourceManager during Setup.
    /// </summary>
    private ArrayList resArr = new ArrayList();

    /// <summary>
    /// AI load entries gathered from the equipped weapons through their GetAILoadInfos.
    /// </summary>
    Dictionary<string, AILoadInfo> aiLoadInfos = new Dictionary<string, AILoadInfo>();
    /// <summary>
    /// Keys of AI loads not yet reported back; while it is non-empty, Update does not start AI
    /// loading again.
    /// </summary>
    List<string> remainAIResToLoad = new List<string>();

    AIBehaviorManager aiMgr;
    Player player;

    Pet petCom;
    GuardianPet guardPetCom;
    AIBehavior.AIBehaviors guardianPetRideAI;

    /// <summary>
    /// The Weapon component of the slot last shown by EnableSkillWeapon.
    /// </summary>
    Weapon attackingWeapon;

    /// <summary>
    /// Raised by Setup and cleared by FinishSetup; while it is set, NewPet also registers its loads
    /// in resLoading.
    /// </summary>
    private bool setup;

    /// <summary>
    /// Signature shared by the part change methods, so Setup can drive them all through one helper.
    /// </summary>
    private delegate Resource ChangeFuncDelegate(string resName, Action onLoaded);
    /// <summary>
    /// Signature of the ResourceManager loaders; LoadResource treats a null Resource in the
    /// callback as not found.
    /// </summary>
    private delegate Resource LoadResourceDelegate(string resName, Action<Resource> onLoaded);
    

    /// <summary>
    /// Local bounds given to every rebuilt head and body renderer: centred on the origin with size
    /// 1 by 1 by 2, so culling uses this box rather than the source mesh's bounds.
    /// </summary>
    private static Bounds FIXED_CHARACTER_BOUNDS = new Bounds(Vector3.zero, new Vector3(1.0f, 1.0f, 2.0f));

    //新建角色（换装）
    public Resource[] Setup(CustomizationConfig config)
    {
        // State from any previous build is dropped, so calling Setup again restarts tracking from
        // this config.
        resLoading.Clear();
        resArr.Clear();

        // The name goes into resLoading before the change function runs, because a function that
        // finishes synchronously (same name, cached prefab or empty name) removes it in its
        // callback straight away. The reverse order would leave the name stuck, and Update would
        // never start AI loading. Only non-null handles, meaning loads handed to ResourceManager,
        // are collected.
        Action<string, ChangeFuncDelegate> changeDelegate = delegate (string resName, ChangeFuncDelegate func)
        {
            resLoading.Add(resName);
            Resource res = func(resName, delegate () { resLoading.Remove(resName); });
            if (null != res)
            {
                resArr.Add(res);
            }
        };


        changeDelegate(config.head, ChangeHead);
        changeDelegate(config.body, ChangeBody);

        changeDelegate(config.face, ChangeFace);
        changeDelegate(config.ornament, ChangeOrnament);

        // Binds the slot index into ChangeWeapon's three-argument form so weapons fit the shared
        // helper.
        Action<int> initWeapons = delegate (int slot)
        {
            changeDelegate(config.weapons[slot], delegate (string resName, Action onLoaded)
            {
                return ChangeWeapon(resName, slot, onLoaded);
            }
            );
        };

        // In a battle stage every configured slot is built; elsewhere only slot 0 is. For example,
        // a three-slot config outside battle loads just config.weapons[0].
        if (BattleManager.Instance.IsInBattleStage())
        {
            for (int i = 0; i < config.weapons.Length; ++i)
            {
                initWeapons( i );
            }
        }
        else
        {
            initWeapons(0);
        }

        // From here Update polls for the end of part loading; if every part finished
        // synchronously, AI loading starts on the next Update.
        setup = true;
        // Holds only the pending loads; an empty array means every part was unchanged, cached or
        // had no name.
        Resource[] resources = resArr.ToArray(typeof(Resource)) as Resource[];
        return resources;
    }

    private void Awake()
    {
        // Either component may be missing: without an AIBehaviorManager the AI step is skipped,
        // and without a Player completion fires directly.
        aiMgr = GetComponent<AIBehaviorManager>();
        player = GetComponent<Player>();
    }

    void OnDestroy()
    {
        // Stops every equipment effect instance tracked for this character before the map is
        // emptied.
        foreach( var pair in fxInsMap )
        {
            FXManager.Instance.Stop( pair.Value );
        }
        fxInsMap.Clear();

        // Hands the loaded part data to PlayerResourceCache under the player's ID; LoadResource
        // looks prefabs up there by name before asking ResourceManager.
        if (player && player.resourceCacheable)
        {
            PlayerResourceCache.RegisterCache(player.playerID, data);
        }
    }

    void OnEnable()
    {
        // Effect instances are toggled with the character; entries whose objects were already
        // destroyed are skipped.
        foreach( var pair in fxInsMap )
        {
            if ( pair.Value )
            {
                pair.Value.SetActive( true );
            }
        }
    }

    void OnDisable()
    {
        foreach( var pair in fxInsMap )
        {
            if ( pair.Value )
            {
                pair.Value.SetActive( false );
            }
        }
    }

    void Update()
    {

        // Runs each frame during a build. LoadCharacterAIs either fills remainAIResToLoad or
        // finishes the build, so it does not start a second time while loads are outstanding.
        if (setup && resLoading.Count == 0 && remainAIResToLoad.Count == 0)
        {
            LoadCharacterAIs();
        }
    }

    void FinishSetup()
    {
        // Clearing the flag first stops Update from starting another AI pass.
        setup = false;
        
        aiLoadInfos.Clear();
        remainAIResToLoad.Clear();

        // Shows only slot 0's weapon objects and takes the attacking weapon from that slot.
        EnableSkillWeapon(0);

        // With a Player, completion waits for the player's build step, which then calls
        // OnCompleted.
        if (player)
        {
            player.OnBuildCompleted(OnCompleted);
        }
        else
        {
            OnCompleted();
        }
    }

    /// <summary>
    /// The callback is cleared before it fires so each Setup reports completion once; a caller must
    /// assign it again for the next build, also from inside the callback.
    /// </summary>
    void OnCompleted()
    {
        if (null != onSetupCompleted)
        {
            Action callback = onSetupCompleted;
            onSetupCompleted = null;
            callback();
        }
    }

    void LoadCharacterAIs()
    {
        // With no AIBehaviorManager there is nothing to load AIs into, so the build ends here.
        if (null == aiMgr)
        {
            FinishSetup();
            return;
        }

        aiLoadInfos.Clear();

        // Gathers entries from each slot's main Weapon, passing whether the slot is slot 0; a slot
        // with no object or no Weapon component contributes nothing.
        for (int i = 0; i < data.weapons.Length; i++)
        {
            GameObject weapon = data.weapons[i].main;
            if (weapon)
            {
                Weapon weaponClass = weapon.GetComponent<Weapon>();
                if (weaponClass)
                {
                    weaponClass.GetAILoadInfos( aiLoadInfos, (0 == i) );
                }
            }
        }

        if (aiLoadInfos.Count == 0)
        {
            FinishSetup();
            return;
        }
        
        // The outstanding list is filled before any load starts, so callbacks that arrive
        // synchronously find their names, and Update meanwhile sees a non-empty list.
        CommonExtern.Refill(remainAIResToLoad, aiLoadInfos.Keys);

        // Counts the load callbacks down so that GoRefresh runs once, after the last AI prefab has
        // been handed to the manager. With three entries, for example, it runs on the third
        // callback, whichever load finishes last.
        int cntToRefresh = aiLoadInfos.Count;
        // Iterates over a copy because a synchronous callback can reach FinishSetup, which clears
        // aiLoadInfos, and changing a Dictionary during enumeration throws.
        foreach (KeyValuePair<string, AILoadInfo> pair in new List<KeyValuePair<string, AILoadInfo>>(aiLoadInfos))
        {
            AILoadInfo info = pair.Value;

            LoadWeaponAI(info.aiName, delegate(Object prefab)
            {
                // Runs after the manager has taken the AI, or at once when the prefab is missing,
                // so a failed load still counts toward finishing.
                Action OnCallback = delegate
                {
                    LoadAICallback(info.aiName);
                };

                GameObject ai = prefab as GameObject;
                if (ai)
                {
                    // The main AI replaces the manager's exclusive AI together with its animation
                    // overrides; the others are added as cooperating AIs at their priority.
                    if (info.isMainAI)
                    {
                        aiMgr.SetExclusiveAi(ai, info.animOverrideInfos, OnCallback);
                    }
                    else
                    {
                        aiMgr.AddCooperatedAi( ai, false, info.priority, OnCallback );
                    }
                }
                else
                {
                    OnCallback();
                }
                

                --cntToRefresh;
                if (0 == cntToRefresh)
                {
                    aiMgr.GoRefresh();
                }
            });
        }
    }

    void LoadAICallback(string aiName)
    {
        // Each name counts once, and the last removal finishes the build; a name that is not in
        // the list is only logged and does not advance the build.
        if (remainAIResToLoad.Remove(aiName))
        {
            if (remainAIResToLoad.Count == 0)
            {
                FinishSetup();
            }
        }
        else
        {
            DebugEx.LogErrorFormatted("Mismatched load callback of AI [{0}].", aiName);
        }
    }

    public Resource ChangeHead(string resName, Action onLoaded = null)
    {
        // An unchanged name only fires the callback and returns null, so Setup does not collect
        // it.
        if (data.head.IsSame(resName))
        {
            CommonExtern.SafeCall( onLoaded );
            return null;
        }

        // The name is stored before the load finishes, so a repeated request for it during the
        // load counts as unchanged and its callback fires immediately.
        data.head.resName = resName;
        return UpdateSkinnedMesh(resName, headNode, EquipFXPos.Head, delegate (Object prefab)
        {
            data.head.prefab = prefab;

            CommonExtern.SafeCall( onLoaded );
        });
    }

    public Resource ChangeBody(string resName, Action onLoaded = null)
    {
        if (data.body.IsSame(resName))
        {
            CommonExtern.SafeCall( onLoaded );
            return null;
        }

        data.body.resName = resName;
        return UpdateSkinnedMesh(resName, bodyNode, EquipFXPos.Body, delegate (Object prefab)
        {
            data.body.prefab = prefab;

            CommonExtern.SafeCall( onLoaded );
        });
    }

    public Resource ChangeWeapon(string resName, int slot, Action onLoaded = null)
    {
        // A slot beyond the data's weapon array is ignored apart from firing the callback.
        if (slot >= data.weapons.Length)
        {
            CommonExtern.SafeCall( onLoaded );
            return null;
        }

        WeaponInfo weapon = data.weapons[slot];
        if (weapon.IsSame(resName))
        {
            // An unchanged weapon still has its flow lighting reapplied from the current star
            // level.
            SetupWeaponFlowLighting( weapon, slot );
            CommonExtern.SafeCall( onLoaded );
            return null;
        }

        weapon.resName = resName;
        return NewCharacterPart(resName, mainWeaponRoot, delegate (Object prefab, GameObject obj)
        {
            // The old objects are destroyed only when the new one arrives, so the previous weapon
            // stays visible during the load.
            Destroy(weapon.main);
            Destroy(weapon.secondary);

            weapon.prefab = prefab;
            weapon.main = obj;

            if (obj)
            {
                Weapon weaponClass = obj.GetComponent<Weapon>();
                // A Weapon with a secondaryPrefab gets a second object under secondaryWeaponRoot,
                // which is stored with the main one and replaced together with it.
                if( weaponClass && weaponClass.secondaryPrefab )
                {
                    weapon.secondary = Instantiate(weaponClass.secondaryPrefab) as GameObject;
                    weapon.secondary.transform.AttachToParent(secondaryWeaponRoot, false);
                    weapon.secondary.SetLayerIncludeChildren(secondaryWeaponRoot.gameObject.layer);
                }
                SetupWeaponFlowLighting( weapon, slot );
            }

            CommonExtern.SafeCall( onLoaded );
        }
        );
    }

    public void EnableMainWeapon(bool enabled)
    {
        // Touches slot 0 only; the other slots keep their current active state.
        WeaponInfo weapon = data.weapons[0];
        if (weapon.main)
        {
            weapon.main.SetActive(enabled);
        }
        if (weapon.secondary)
        {
            weapon.secondary.SetActive(enabled);
        }
    }

    public void EnableSkillWeapon(int slot)
    {
        // Only the chosen slot's objects stay active; slot 1 of three, for example, hides slots 0
        // and 2. An out-of-range slot, or one with no main object, leaves attackingWeapon
        // unchanged.
        for (int i = 0; i < data.weapons.Length; i++)
        {
            WeaponInfo weapon = data.weapons[i];
            bool enabled = (i == slot);
            
            if (weapon.main)
            {
                weapon.main.SetActive(enabled);
            }
            if (weapon.secondary)
            {
                weapon.secondary.SetActive(enabled);
            }

            if (enabled && weapon.main)
            {
                attackingWeapon = weapon.main.GetComponent<Weapon>();
            }
            
        }
    }

    public WeaponType GetMainWeaponType()
    {
        // Reads slot 0, the slot shown after a build; gives None when it has no object or no
        // Weapon component.
        GameObject mainWeapon = data.weapons[0].main;
        Weapon weapon = mainWeapon ? mainWeapon.GetComponent<Weapon>() : null;
        return weapon ? weapon.weaponType : WeaponType.None;
    }

    public WeaponType GetAttackingWeaponType()
    {
        return attackingWeapon ? attackingWeapon.weaponType : WeaponType.None;
    }

    void SetupWeaponFlowLighting(WeaponInfo weapon, int weaponSlot )
    {
        // Applies the same slot's star level to both objects; the overload skips a missing one.
        SetupWeaponFlowLighting( weapon.main, weaponSlot );
        SetupWeaponFlowLighting( weapon.secondary, weaponSlot );
    }

    void SetupWeaponFlowLighting(GameObject weapon, int weaponSlot )
    {
        if( !weapon )
        {
            return;
        }

        if( !player )
        {
            return;
        }

        // Any missing piece (object, Player, Lua hook, or settings for the star level) leaves the
        // materials untouched.
        if( null == LuaFunctionHelper.GetWeaponStarLevel )
        {
            return;
        }

        // The Lua hook's result for this slot and player data is converted to an int star level,
        // which selects the lighting settings.
        int starLv = Convert.ToInt32( LuaFunctionHelper.GetWeaponStarLevel( weaponSlot, player.playerData.luaData ) );
        GameGlobalSettings.FlowLightingArgs args = GameGlobalSettings.Instance.GetEquipFlowLighting( starLv );
        if( null == args )
        {
            return;
        }

        MeshRenderer[] renderers = weapon.GetComponentsInChildren<MeshRenderer>(true);
        foreach( var renderer in renderers )
        {
            // Renderer.materials returns instances for each renderer, so these values change this
            // weapon only; inactive children are included.
            foreach( var material in renderer.materials )
            {
                if( !material )
                {
                    continue;
                }

                material.SetFloat( "_Power", args.alpha );
                material.SetFloat( "_Power2", args.power );
                material.SetFloat( "_Speed", args.speed );
                material.SetColor( "_Color", args.color );
                material.SetColor( "_Color3", args.color3 );
                material.SetColor( "_Color4", args.color4 );
            }
        }
    }

    public Resource ChangeFace(string resName, Action onLoaded = null)
    {
        if (data.face.IsSame(resName))
        {
            CommonExtern.SafeCall( onLoaded );
            return null;
        }

        data.face.resName = resName;
        return NewCharacterPart(resName, faceRoot, delegate (Object prefab, GameObject obj)
        {
            // The old face is destroyed only once the new one is ready, so it stays visible until
            // then.
            Destroy(data.face.resObj);

            data.face.prefab = prefab;
            data.face.resObj = obj;

            CommonExtern.SafeCall( onLoaded );
        });
    }

    public Resource ChangeOrnament(string resName, Action onLoaded = null)
    {
        if (data.ornament.IsSame(resName))
        {
            CommonExtern.SafeCall( onLoaded );
            return null;
        }

        data.ornament.resName = resName;
        return NewCharacterPart(resName, ornamentRoot, delegate (Object prefab, GameObject obj)
        {
            // As with the face, the previous ornament stays until its replacement arrives.
            Destroy(data.ornament.resObj);

            data.ornament.prefab = prefab;
            data.ornament.resObj = obj;

            CommonExtern.SafeCall( onLoaded );
        });
    }

    public Resource ChangePet(string resName, Action onLoaded = null)
    {
        if (data.pet.IsSame(resName))
        {
            CommonExtern.SafeCall( onLoaded );
            return null;
        }

        data.pet.resName = resName;
        
        // Unlike face and ornament, the old pet is destroyed before its replacement loads, and
        // GetPet returns null meanwhile.
        Destroy(data.pet.resObj);
        petCom = null;

        return NewPet(resName, null,
            delegate (GameObject obj)
            {
                // The build predicate accepts only an object with a Pet component, and NewPet
                // destroys a rejected one. An accepted pet loads its animations first and is then
                // set up with this character as owner.
                petCom = obj.GetComponent<Pet>();
                if (petCom)
                {
                    PetAnimationLoader animLoader = obj.GetComponent<PetAnimationLoader>();
                    if (animLoader)
                    {
                        animLoader.Load();
                    }
                    petCom.Setup(gameObject);
                    return true;
                }
                else
                {
                    return false;
                }
            },
            delegate (Object prefab, GameObject obj)
            {
                data.pet.prefab = prefab;
                data.pet.resObj = obj;

                CommonExtern.SafeCall( onLoaded );
            }
        );
    }

    public Resource ChangeGuardianPet(string resName, Action onLoaded = null)
    {
        if (data.guardianPet.IsSame(resName))
        {
            CommonExtern.SafeCall( onLoaded );
            return null;
        }

        data.guardianPet.resName = resName;

        Destroy(data.guardianPet.resObj);
        guardPetCom = null;

        return NewPet(resName, null,
            delegate (GameObject obj)
            {
                // Same rule as ChangePet, using a GuardianPet component and no animation loader.
                guardPetCom = obj.GetComponent<GuardianPet>();
                if (guardPetCom)
                {
                    guardPetCom.Setup(gameObject);
                    return true;
                }
                else
                {
                    return false;
                }
            },
            delegate (Object prefab, GameObject obj)
            {
                data.guardianPet.prefab = prefab;
                data.guardianPet.resObj = obj;

                CommonExtern.SafeCall( onLoaded );
            }
        );
    }

    public Resource ChangeGuardianPetRide(string resName, Action<PlayerAnimationLoader> onLoaded = null)
    {
        if (data.guardianPetRide.IsSame(resName))
        {
            // The unchanged case reports no loader, so the callback receives null here.
            CommonExtern.SafeCall( onLoaded, (PlayerAnimationLoader)null );
            return null;
        }

        data.guardianPetRide.resName = resName;

        Destroy(data.guardianPetRide.resObj);
        guardianPetRideAI = null;

        return NewPet(resName, null,
            delegate (GameObject obj)
            {
                // Every loaded object is kept: it is parented under this character and takes its
                // layer. The AI component may be null.
                guardianPetRideAI = obj.GetComponent<AIBehavior.AIBehaviors>();
                obj.transform.AttachToParent(transform, true);
                obj.SetLayerIncludeChildren(gameObject.layer);

                return true;
            },
            delegate (Object prefab, GameObject obj)
            {
                data.guardianPetRide.prefab = prefab;
                data.guardianPetRide.resObj = obj;

                // The callback gets the ride's PlayerAnimationLoader, or null when the load
                // produced no object.
                PlayerAnimationLoader loader = obj ? obj.GetComponent<PlayerAnimationLoader>() : null;
                CommonExtern.SafeCall( onLoaded, loader );
            }
        );
    }

    public Pet GetPet()
    {
        return petCom;
    }

    public GuardianPet GetGuardianPet()
    {
        return guardPetCom;
    }

    public AIBehavior.AIBehaviors GetGuardianPetRideAI()
    {
        return guardianPetRideAI;
    }

    public void EnableGuardianPet(bool enabled)
    {
        GameObject petObj = data.guardianPet.resObj;
        // Acts only on a real change of state, so repeated calls do not reset the guardian's
        // position; re-enabling calls ResetPosition.
        if (petObj && petObj.activeSelf != enabled)
        {
            petObj.SetActive(enabled);
            if (enabled && guardPetCom)
            {
                guardPetCom.ResetPosition();
            }
        }
    }

    public void EnableGuardianPetRide(bool enabled)
    {
        GameObject petObj = data.guardianPetRide.resObj;
        if (petObj && petObj.activeSelf != enabled)
        {
            petObj.SetActive(enabled);
        }
    }

    public void DestroyPet()
    {
        // Destroys the three spawned objects but keeps their stored names and component
        // references.
        Destroy(data.pet.resObj);
        Destroy(data.guardianPet.resObj);
        Destroy(data.guardianPetRide.resObj);
    }
    
    private Resource UpdateSkinnedMesh(string resName, GameObject dest, EquipFXPos fxPos, Action<Object> onLoaded)
    {
        // Only the first SkinnedMeshRenderer under the target, inactive ones included, is updated.
        // With none, the callback fires with null and nothing is loaded.
        SkinnedMeshRenderer[] renderers = dest.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        if (renderers.Length == 0)
        {
            onLoaded(null);
            return null;
        }

        SkinnedMeshRenderer destSmr = renderers[0];


        return LoadEquipment(resName, delegate (Object prefab)
        {
            if (prefab)
            {
                // The prefab is instantiated only so its renderer and effect loader can be read;
                // the copy is destroyed below.
                GameObject obj = Instantiate(prefab) as GameObject;
                SkinnedMeshRenderer[] smrs = obj.GetComponentsInChildren<SkinnedMeshRenderer>(true);

                if (smrs.Length > 0)
                {
                    SkinnedMeshRenderer smr = smrs[0];

                    Transform[] bones = new Transform[smr.bones.Length];
                    // Bones are matched by name against every transform under this character, so
                    // the cost grows with bones times transforms. The last match wins, and
                    // unmatched bones stay null.
                    Transform[] curBones = gameObject.GetComponentsInChildren<Transform>(true);
                    for (int boneId = 0; boneId < smr.bones.Length; ++boneId)
                    {
                        for (int curBoneId = 0; curBoneId < curBones.Length; curBoneId++)
                        {
                            if (smr.bones[boneId].name == curBones[curBoneId].name)
                            {
                                bones[boneId] = curBones[curBoneId];
                            }
                        }
                    }

                    // The target renderer takes the mesh, materials and remapped bones, so each
                    // node keeps its single renderer.
                    destSmr.sharedMesh = smr.sharedMesh;
                    destSmr.materials = smr.materials;
                    destSmr.bones = bones;
                    destSmr.localBounds = FIXED_CHARACTER_BOUNDS;

                    // Equipment effects are read from the temporary copy before it is destroyed.
                    SetEquipFX( fxPos, obj );
                }
                else
                {
                    DebugEx.LogErrorFormatted("Connot find any SkinnedMeshRenderer in resource [{0}]", resName);
                }

                Destroy(obj);
            }

            // Fires even when the prefab is null, so the caller's pending name is always released.
            onLoaded( prefab );
        });
    }

    /// <summary>
    /// One effect instance per equipment position; a new head or body replaces the effect at its
    /// position.
    /// </summary>
    Dictionary<EquipFXPos, GameObject> fxInsMap = new Dictionary<EquipFXPos, GameObject>();

    void SetEquipFX(EquipFXPos fxPos, GameObject src)
    {
        // The position's previous effect is stopped before the new source is examined, so a part
        // without an EquipmentFXLoader leaves no effect.
        if( fxInsMap.ContainsKey( fxPos ) )
        {
            if ( fxInsMap[fxPos] )
            {
                FXManager.Instance.Stop( fxInsMap[fxPos] );
            }
            fxInsMap.Remove( fxPos );
        }

        EquipmentFXLoader loader = src.GetComponent<EquipmentFXLoader>();
        if (loader)
        {
            // The effect may arrive after this character is gone; in that case it is stopped
            // instead of tracked.
            loader.Load( gameObject, delegate(GameObject fxIns) {
                if( gameObject )
                {
                    fxIns.SetLayerIncludeChildren( gameObject.layer );
                    fxInsMap[fxPos] = fxIns;
                }
                else
                {
                    FXManager.Instance.Stop( fxIns );
                }
            } );
        }
    }

    private Resource NewCharacterPart(string resName, Transform root, Action<Object, GameObject> onLoaded)
    {
        return LoadEquipment(resName, delegate (Object prefab)
        {
            GameObject obj = null;
            if (prefab)
            {
                obj = Instantiate(prefab) as GameObject;

                // Without a root, the instance stays where Instantiate placed it; with one, it is
                // attached and takes the root's layer.
                if (root)
                {
                    obj.transform.AttachToParent(root, false);
                    obj.SetLayerIncludeChildren(root.gameObject.layer);
                }
            }

            onLoaded(prefab, obj);
        });
    }



    private Resource NewPet(string resName, GameObject resObj, Predicate<GameObject> buildPet, Action<Object, GameObject> onLoaded)
    {
        // During a build, pet loads also hold up AI loading. The name is removed in the callback
        // in every case, and removing an absent name does nothing.
        if (setup)
        {
            resLoading.Add(resName);
        }

        return LoadCharacter(resName, delegate(Object prefab)
        {
            GameObject obj = null;
            if (prefab)
            {
                obj = Instantiate(prefab) as GameObject;
                // Pets are placed beside the character under its parent, not beneath it.
                obj.transform.parent = gameObject.transform.parent;

                if (!buildPet(obj))
                {
                    Destroy(obj);
                }
            }

            resLoading.Remove(resName);
            onLoaded(prefab, obj);
        });
    }

    private Resource LoadEquipment(string resName, Action<Object> onLoaded)
    {
        return LoadResource(resName, ResourceManager.Instance.LoadEquipment, onLoaded);
    }

    private Resource LoadWeaponAI(string resName, Action<Object> onLoaded)
    {
        return LoadResource(resName, ResourceManager.Instance.LoadWeaponAI, onLoaded);
    }

    private Resource LoadCharacter(string resName, Action<Object> onLoaded)
    {
        return LoadResource(resName, ResourceManager.Instance.LoadCharacter, onLoaded);
    }


    private Resource LoadResource(string resName, LoadResourceDelegate loadFunc, Action<Object> onLoaded)
    {
        // An empty name counts as no part: the callback fires synchronously with null and no
        // handle is returned.
        if (string.IsNullOrEmpty(resName))
        {
            onLoaded(null);
            return null;
        }

        // A prefab held by PlayerResourceCache is used directly and synchronously, so no handle is
        // returned for it.
        UnityEngine.Object o = PlayerResourceCache.GetResourcePrefab(resName);
        if ( o )
        {
            onLoaded(o);
            return null;
        }
        else
        {
            // Otherwise the loader's handle is returned; a missing resource is logged and reported
            // as a null prefab.
            Resource res = loadFunc(resName, delegate (Resource r)
            {
                Object prefab = null;
                if (r != null)
                {
                    prefab = r.prefab;
                }
                else
                {
                    DebugEx.LogErrorFormatted("Cannot find resource: [{0}]", resName);
                }

                onLoaded(prefab);
            });

            return res;
        }
    }
}

/// <summary>
/// Equipment prefabs carry this component for their effect; SetEquipFX calls Load with the
/// character as owner.
/// </summary>
public class EquipmentFXLoader : MonoBehaviour
{
    public BaseFX baseFX;

    public void Load( GameObject owner, Action<GameObject> callback)
    {
        // The effect info is exported for the given owner and passed to FXManager.Play together
        // with the callback.
        FXManager.Instance.Play( baseFX.ExportFXInfo( owner ), callback );
    }
}
