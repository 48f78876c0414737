/*
 * Lets Lua scripts drive NGUI widgets, tweens, sound, effects, screenshots and a few device
 * queries through static calls. Most methods take a LuaFunction and wrap it in a C# delegate or
 * lambda that forwards the event's arguments to Lua through Call. The closure holds a reference to
 * that LuaFunction for as long as the delegate stays registered on the UI object. Many methods
 * return quietly when given a null or destroyed object, using Unity's implicit bool test. The
 * gray-out helpers swap shaders and atlases by name suffix, and the function-lock helper clones a
 * template under a target and sorts it above the target's panel.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using LuaInterface;
using ResourceManagement;

public static class UILuaHelper
{
    /// <summary>
    /// Maximum distance, in world units, of the raycast in PickPlayer.
    /// </summary>
    const float PickingRayLength = 1000.0f;

    /// <summary>
    /// Suffix with a leading space that maps a texture shader name to its gray variant, e.g. "X"
    /// becomes "X Gray".
    /// </summary>
    const string TSPostfix_Gray = " Gray";
    /// <summary>
    /// Atlas suffix without a space, e.g. atlas "Icons" pairs with "IconsGray".
    /// </summary>
    const string AtlasPostfix_Gray = "Gray";

    /// <summary>
    /// Name given to the cloned lock child; AddFunctionLock searches for this name first, so repeat
    /// calls on the same target reuse the existing lock.
    /// </summary>
    public const string FunctionLockName = "FunctionLock";
    /// <summary>
    /// Depth units the lock's own UIPanel is placed above the nearest parent panel.
    /// </summary>
    const int PlusDepth = 2;

    const string androidBatteryPath = "/sys/class/power_supply/battery/capacity";

    /// <summary>
    /// Adapts a Lua function to NGUI's UIEventListener; the returned delegate passes the event's
    /// GameObject as the only argument.
    /// </summary>
    public static UIEventListener.VoidDelegate VoidDelegate(LuaFunction func)
    {
        var wrapper = new UIEventListener.VoidDelegate(delegate (UnityEngine.GameObject go)
        {
            func.Call(go);
        });
        return wrapper;
    }
    
    /// <summary>
    /// Same adapter as VoidDelegate, also passing the bool state (for example pressed or selected)
    /// as a second argument.
    /// </summary>
    public static UIEventListener.BoolDelegate BoolDelegate(LuaFunction func)
    {
        var wrapper = new UIEventListener.BoolDelegate(delegate (UnityEngine.GameObject go, bool state)
        {
            func.Call(go,state);
        });
        return wrapper;
    }
    
    /// <summary>
    /// Same adapter, passing the float delta as the second argument.
    /// </summary>
    public static UIEventListener.FloatDelegate FloatDelegate(LuaFunction func)
    {
        var wrapper = new UIEventListener.FloatDelegate(delegate (UnityEngine.GameObject go, float delta)
        {
            func.Call(go,delta);
        });
        return wrapper;
    }
    
    /// <summary>
    /// Same adapter, passing the Vector2 delta as the second argument.
    /// </summary>
    public static UIEventListener.VectorDelegate VectorDelegate(LuaFunction func)
    {
        var wrapper = new UIEventListener.VectorDelegate(delegate (UnityEngine.GameObject go, Vector2 delta)
        {
            func.Call(go, delta);
        });
        return wrapper;
    }

    /// <summary>
    /// Same adapter, passing the other GameObject as the second argument.
    /// </summary>
    public static UIEventListener.ObjectDelegate ObjectDelegate(LuaFunction func)
    {
        var wrapper = new UIEventListener.ObjectDelegate(delegate (UnityEngine.GameObject go, UnityEngine.GameObject obj)
        {
            func.Call(go, obj);
        });
        return wrapper;
    }

    /// <summary>
    /// Same adapter, passing the KeyCode as the second argument.
    /// </summary>
    public static UIEventListener.KeyCodeDelegate KeyCodeDelegate(LuaFunction func)
    {
        var wrapper = new UIEventListener.KeyCodeDelegate(delegate (UnityEngine.GameObject go, UnityEngine.KeyCode key)
        {
            func.Call(go, key);
        });
        return wrapper;
    }

    //用于Lua那边存额外的信息
    public static void AttachExtraInfo(Transform trans, object info)
    {
        if (trans != null)
        {
            // Reuses an existing ExtraInfo so repeated calls overwrite the stored value instead of
            // stacking components; a null transform is ignored.
            var extraInfo = trans.GetComponent<ExtraInfo>();
            if (extraInfo == null)
            {
                extraInfo = trans.gameObject.AddComponent<ExtraInfo>();
            }
            extraInfo.info = info;
        }
    }

    /// <summary>
    /// Returns null for a null transform, a missing ExtraInfo, or stored null, so Lua cannot tell
    /// these cases apart.
    /// </summary>
    public static object GetExtraInfo(Transform trans)
    {
        if (trans != null)
        {
            var extraInfo = trans.gameObject.GetComponent<ExtraInfo>();
            if (extraInfo != null)
            {
                return extraInfo.info;
            }
        }

        return null;
    }

    public static void OnTweenFinished(UITweener tweener, LuaFunction f)
    {
        var cb = new EventDelegate.Callback(delegate ()
        {
            f.Call(tweener);
        });
        var eventDelegate = new EventDelegate(cb);
        // The one-shot flag lets NGUI drop this delegate after its first call, so the Lua function
        // runs once per registration.
        eventDelegate.oneShot = true;
        tweener.SetOnFinished(eventDelegate);
    }

    public static void SetTweenMethod(UITweener tweener, string value)
    {
        // Parsing ignores case, so "linear" matches a member named Linear; a name that is not a
        // member makes Enum.Parse throw.
        tweener.method = (UITweener.Method)Enum.Parse(typeof(UITweener.Method), value, true);
    }

    /// <summary>
    /// Chooses one of two events: if a UICenterOnChild is found on this object or its children, Lua
    /// is called when centering finishes with the scrollbar values; otherwise it is called when a
    /// drag ends with the momentum's x and y.
    /// </summary>
    public static void OnScrollViewDragFinished(Transform trans, LuaFunction func)
    {
        if (trans != null)
        {
            UIScrollView scrollView = trans.GetComponent<UIScrollView>();
            if (scrollView != null)
            {
                var child = trans.GetComponentInChildren<UICenterOnChild>();
                if (child != null)
                {
                    // The closure captures these locals. A scrollbar that is absent is never read,
                    // so its value goes to Lua as 0 on every call.
                    float horizontalScrollBarValue = 0;
                    float verticalScrollBarValue = 0;
                    child.onFinished = () =>
                    {
                        if (scrollView.horizontalScrollBar != null)
                        {
                            var hsb = scrollView.horizontalScrollBar.GetComponent<UIScrollBar>();
                            horizontalScrollBarValue = hsb.value;
                        }

                        if (scrollView.verticalScrollBar != null)
                        {
                            var vsb = scrollView.verticalScrollBar.GetComponent<UIScrollBar>();
                            verticalScrollBarValue = vsb.value;
                        }
                        func.Call(horizontalScrollBarValue, verticalScrollBarValue);
                    };
                }
                else
                {
                    scrollView.onDragFinished = () =>
                    {
                        if (func != null)
                        {
                            // Momentum is split into two floats so Lua receives plain numbers
                            // rather than a Vector3.
                            func.Call(scrollView.currentMomentum.x, scrollView.currentMomentum.y);
                        }
                    };
                }
            }
        }
    }

    public static void OnInputSubmit(Transform trans, LuaFunction func)
    {
        if (trans != null)
        {
            // Reuses or adds a UIInputHelper; assigning onSubmit replaces any handler set by an
            // earlier call.
            var helper = trans.GetComponent<UIInputHelper>();
            if (helper == null)
            {
                helper = trans.gameObject.AddComponent<UIInputHelper>();
            }

            helper.onSubmit = () =>
            {
                if (func != null)
                    func.Call();
            };
        }
    }

    public static string GetLabelUrl(UILabel label)
    {
        string res = String.Empty;
        if (label != null)
        {
            // Looks up the link under the last world position UICamera recorded, so it is only
            // meaningful during or just after a click on the label.
            res = label.GetUrlAtPosition(UICamera.lastWorldPosition);
        }
        return res;
    }

    /// <summary>
    /// Depth-first search that skips inactive subtrees and does not descend into a match. With root
    /// children "Item1" (which contains "Item1a") and "Other", prefix "Item" calls back for Item1
    /// only.
    /// </summary>
    public static void GetChildrenByNamePrefix(Transform root, string prefix, LuaFunction callback)
    {
        if (root == null || String.IsNullOrEmpty(prefix) || callback == null || !root.gameObject.activeInHierarchy)
            return;

        if (root.name.StartsWith(prefix))
        {
            callback.Call(root);
        }
        else
        {
            for (int i = 0; i < root.childCount; ++i)
            {
                GetChildrenByNamePrefix(root.GetChild(i), prefix, callback);
            }
        }
    }

    [DllImport ("__Internal",EntryPoint="_GetBatteryLevel")]
    private static extern float _GetBatteryLevel();

    public static FmodAudioSource PlaySound(string eventName)
    {
        // Full volume with no fade in or fade out.
        return PlaySound(eventName, 1.0f, 0.0f, 0.0f);
    }
    public static FmodAudioSource PlaySound(string eventName, float volume, float fadeInSetp, float fadeOutStep)
    {
        // The clip carries only the event name; the returned source can later be passed to
        // StopSound or StopAllSound.
        var clip = new FmodAudioClip();
        clip.eventName = eventName;
        return SoundManager.Instance.PlaySound(clip, volume, fadeInSetp, fadeOutStep);
    }

    public static void StopSound(FmodAudioSource audioSource, string eventName, bool remove)
    {
        SoundManager.Instance.StopSound(audioSource, eventName, remove);
    }

    public static void StopAllSound(FmodAudioSource audioSource, bool remove)
    {
        SoundManager.Instance.StopAllSound(audioSource, remove);
    }

    public static void StopMusic(string eventName)
    {
        SoundManager.Instance.StopMusic(eventName);
    }
    public static void StopMusic()
    {
        SoundManager.Instance.StopMusic();
    }
    public static void PlayMusic(string eventName, float volume = 1, float fadeInSetp = 0, float fadeOutStep = 0)
    {
        // Unlike PlaySound, no source is returned; music is stopped by event name or all at once
        // through StopMusic.
        var clip = new FmodAudioClip();
        clip.eventName = eventName;
        SoundManager.Instance.PlayMusic(clip, volume, fadeInSetp, fadeOutStep);
    }

    public static void PlayUIFX(string fxName, Transform pos)
    {
        // Depth 1, no following, no callback.
        PlayUIFX(fxName, 1, pos, false, null);
    }

    public static void PlayUIFX(string fxName, int depth, Transform pos, bool follow, LuaFunction cb)
    {
        Action<GameObject> action = (go) =>
        {
            if (cb != null)
            {
                cb.Call(go);
            }
        };
        // Unity's bool test turns a destroyed Transform into a null parent rather than an access
        // to a dead object.
        UIUtils.PlayUIFX(fxName, depth, pos ? pos.gameObject : null, follow, action);
    }

    public static void StopUIFX(GameObject instance)
    {
        UIUtils.StopUIFX(instance);
    }

    public static void PlayAnimation(Transform trans, string state)
    {
        // Only the Animator on this object is used, not those on children.
        Animator anim = trans.GetComponent<Animator>();
        if (anim != null)
        {
            anim.Play(state);
        }
    }

    public static Transform AddHUDChild(Transform prefab)
    {
        Transform newTrans = null;
        if (prefab != null)
        {
            // NGUITools.AddChild clones the prefab under the HUD root object; the method returns
            // null when the prefab is null.
            var go = NGUITools.AddChild(HUDRoot.go, prefab.gameObject);
            if (go != null)
                newTrans = go.transform;
        }
        return newTrans;
    }

    public static Vector3 GetUIObjectLocalPosition(GameObject uiObj)
    {
        // A null or destroyed object yields Vector3.zero.
        return uiObj ? CommonExtern.GetLocalPositionByWorld(uiObj.transform) : Vector3.zero;
    }
    public static Vector3 MatrixMultiplyVector(Matrix4x4 mat, Vector3 vec)
    {
        // The Vector3 converts to a Vector4 with w = 0, so the matrix's translation is dropped and
        // w is discarded on return. A pure translation by (5, 0, 0) applied to (1, 2, 3) returns
        // (1, 2, 3).
        Vector4 v4 = mat * vec;
        return v4;
    }

    public static void Reposition(GameObject uiObj, LuaFunction onReposition)
    {
        UIUtils.Reposition(uiObj, () =>
        {
            if(onReposition != null){
                onReposition.Call();
            }
        }, false);
    }

    public static RenderTexture CreateRenderTexture(int width, int height, int antiAliasing)
    {
        // Pooled texture with a 16-bit depth buffer; it must be given back through
        // ReleaseRenderTexture.
        RenderTexture rt = RenderTexture.GetTemporary(width, height, 16 ,RenderTextureFormat.ARGB32 ,RenderTextureReadWrite.Default ,antiAliasing);
        return rt;
    }

    public static void ReleaseRenderTexture(RenderTexture tex)
    {
        if (tex){
            RenderTexture.ReleaseTemporary(tex);
        }
    }

    //camera:相机
    //imgWidth:图像宽度
    //saveToFile:是否存为文件(OSX)
    public static byte[] BuildScreenShotImageBytes(Camera camera, int imgWidth, bool saveToFile)
    {
        if (!camera)
        {
            return null;
        }

        // Integer math keeps the camera's aspect ratio: width 640 on a 1920x1080 camera gives 640
        // * 1080 / 1920 = 360, with any remainder truncated.
        int imgHeight = (int)(imgWidth * camera.pixelHeight / camera.pixelWidth);
        return BuildScreenShotImageBytes(camera, imgWidth, imgHeight, saveToFile);
    }

    public static byte[] BuildScreenShotImageBytes(Camera camera, int imgWidth, int imgHeight, bool saveToFile)
    {
        if (!camera)
        {
            return null;
        }
        var rt = RenderTexture.GetTemporary(imgWidth, imgHeight, 16);

        // The camera renders into the temporary texture, which is then made active so ReadPixels
        // reads from it rather than from the screen.
        camera.targetTexture = rt;
        camera.Render();

        RenderTexture.active = rt;
        var tex = new Texture2D(imgWidth, imgHeight, TextureFormat.RGB24, false);
        tex.ReadPixels(camera.pixelRect, 0, 0);
        tex.Apply();
        // Both the camera target and the active texture are cleared before release, so the camera
        // renders to the screen again and the pooled texture is no longer active.
        camera.targetTexture = null;
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);

        byte[] data = tex.EncodeToJPG();
        // Only the JPG bytes are needed after encoding; the Texture2D is destroyed because Unity
        // objects are not freed by garbage collection.
        UnityEngine.Object.Destroy(tex);

        Action<string, byte[]> saveFile = (path, bytes) =>
        {
            System.IO.File.WriteAllBytes(path, bytes);
        };

        //store image file
        if (saveToFile)
        {
            // The name uses local time to the second, so two shots taken within the same second
            // write to the same file.
            string fileName = string.Format("{0}/ScreenShot{1}.jpg", Application.persistentDataPath, (System.DateTime.Now.ToString("yyyyMMddHHmmss")));
            saveFile(fileName, data);
            Debug.Log((string.Format("New screenshot: {0}, size : {1} bytes", fileName, data.Length)));
        }
        return data;
    }

    /// <summary>
    /// Casts a ray from the main game camera through the current UICamera touch and returns the Lua
    /// data of the Player hit, or null when nothing is hit, the hit has no Player, or the camera is
    /// missing.
    /// </summary>
    public static LuaTable PickPlayer()
    {
        Camera cam = Singleton<GameMainCamera>.Instance.camera;
        if (cam)
        {
            Ray ray = cam.ScreenPointToRay(UICamera.currentTouch.pos);
            // Mask with only the player layer bit set; a layer ID of 8 would give 256.
            int layerMask = 1 << GameLayer.ID.Player;
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit, PickingRayLength, layerMask))
            {
                Player player = hit.transform.GetComponent<Player>();
                if (player)
                {
                    return player.playerData.luaData;
                }
            }
        }
        return null;
    }

    public static void SyncTransform(Transform src, Transform dest)
    {
        if (src && dest)
        {
            // Copies src's transform onto dest; both must be valid.
            CommonExtern.CopyFrom(dest, src, false);
        }
    }

    public static void SyncLayer(Transform src, Transform dest)
    {
        if (src &&  dest)
        {
            // Applies src's layer to dest and every descendant of dest.
            CommonExtern.SetLayerIncludeChildren(dest.gameObject, src.gameObject.layer);
        }
    }

    public static void AttachToParent(Transform self, Transform parent, bool ignoreScale)
    {
        if (self)
        {
            CommonExtern.AttachToParent(self, parent, ignoreScale);
        }
    }

    public static void AddFollower(Transform self, Transform target, Vector3 uiOffset)
    {
        if (self)
        {
            // Re-enables a Follower that DisableFollower may have turned off, so the offset set
            // below takes effect.
            Follower follower = self.gameObject.AddComponentSafe<Follower>();
            if (!follower.enabled)
            {
                follower.enabled = true;
            }
            // The offset is multiplied with w = 0, so it is rotated and scaled into world space
            // but not translated.
            Vector3 worldOffset = self.localToWorldMatrix * uiOffset;
            follower.ResetTarget(target, worldOffset);
        }
    }

    public static void DisableFollower(Transform self)
    {
        if (self)
        {
            self.gameObject.DisableCompoenent<Follower>();
        }
    }

    public static void SetAnchor(Transform self, Transform target, int left, int bottom, int right, int top)
    {
        if (self && target)
        {
            UIWidget widget = self.GetComponent<UIWidget>();
            if (widget)
            {
                // Anchors all four sides to target with the given pixel offsets; nothing happens
                // without a UIWidget on self.
                widget.SetAnchor(target.gameObject, left, bottom, right, top);
            }
        }
    }

    public static void EnableAnimators(Transform root,bool enabled)
    {
        if (root)
        {
            // Called without an include-inactive flag, so Animators under inactive objects are
            // left unchanged.
            var animators = root.GetComponentsInChildren<Animator>();
            foreach(var item in animators)
            {
                item.enabled = enabled;
            }
        }
    }

    /// <summary>
    /// 设置组件颜色为灰度
    /// </summary>
    /// <param name="root">物体</param>
    /// <param name="gray">应用灰度</param>
    public static void SetGraySingle(Transform root, bool gray)
    {
        if (!root)
        {
            return;
        }


        // Only widgets on root itself are changed; SetGray also covers every descendant.
        var widgetsArray = root.GetComponents<UIWidget>();
        foreach (var item in widgetsArray)
        {
            if (item is UITexture)
            {
                SetTextureShader(item as UITexture, gray);
            }
            else if (item is UISprite)
            {
                SetSpriteGray(item as UISprite, gray);
            }
        }
    }
    /// <summary>
    /// 设置组件颜色为灰度
    /// </summary>
    /// <param name="root">物体</param>
    /// <param name="gray">应用灰度</param>
    public static void SetGray(Transform root, bool gray)
    {
        if (!root)
        {
            return;
        }


        // Includes inactive children, so hidden widgets are already gray when shown. Only
        // UITexture and UISprite are handled; other widgets keep their colors.
        var widgetsArray = root.GetComponentsInChildren<UIWidget>(true);
        foreach (var item in widgetsArray)
        {
            if (item is UITexture)
            {
                SetTextureShader(item as UITexture, gray);
            }
            else if (item is UISprite)
            {
                SetSpriteGray(item as UISprite, gray);
            }
        }
    }

    private static void SetTextureShader(UITexture tex, bool gray)
    {
        // Shader swap by name is idempotent: asking for gray on a gray shader, or normal on a
        // normal one, changes nothing. If the target shader is not found, the texture keeps its
        // current shader.
        if (!tex || !tex.shader)
        {
            return;
        }
        string shaderName = tex.shader.name;
        if (gray)
        {
            //不是灰度shader,改用灰度shader
            if (!shaderName.EndsWith(TSPostfix_Gray))
            {
                shaderName = shaderName + TSPostfix_Gray;
                Shader shader = Shader.Find(shaderName);
                if (shader)
                {
                    tex.shader = shader;
                }
            }
        }
        else
        {
            //是灰度shader,改回原来的shader
            if (shaderName.EndsWith(TSPostfix_Gray))
            {
                // Cuts off the trailing suffix, e.g. "X Gray" becomes "X".
                shaderName = shaderName.Substring(0, shaderName.LastIndexOf(TSPostfix_Gray));
                Shader shader = Shader.Find(shaderName);
                if (shader)
                {
                    tex.shader = shader;
                }
            }
        }
    }

    private static void SetSpriteGray(UISprite spr, bool gray)
    {
        if (!spr || !spr.atlas)
        {
            return;
        }
        // Works out both names from whichever atlas is current: "Icons" gives real "Icons" and
        // gray "IconsGray", and "IconsGray" gives the same pair.
        string atlasName = spr.atlas.name;
        string realName;
        string grayName;
        if (atlasName.EndsWith(AtlasPostfix_Gray))
        {
            realName = atlasName.Substring(0, atlasName.LastIndexOf(AtlasPostfix_Gray));
            grayName = atlasName;
        }
        else
        {
            realName = atlasName;
            grayName = atlasName + AtlasPostfix_Gray;
        }
        // The atlas is assigned in a callback from ResourceManager, so the sprite changes when
        // that callback runs, not necessarily before this method returns.
        Action<GameObject> callback = (obj) => { SetAtlas(spr, obj); };
        if (gray)
        {
            ResourceManager.Instance.CreateRuntimeAtlas(grayName, realName, callback);
        }
        else
        {
            ResourceManager.Instance.LoadAtlas(realName, callback);
        }
    }

    private static void SetAtlas(UISprite spr, GameObject atlasObj)
    {
        if (atlasObj)
        {
            // A null object or one without a UIAtlas leaves the sprite unchanged.
            UIAtlas atlas = atlasObj.GetComponent<UIAtlas>();
            if (atlas)
            {
                spr.atlas = atlas;
            }
        }
    }

    public static void ToggleMaterialSwitcher(GameObject obj, bool turnOn)
    {
        if (obj)
        {
            MaterialSwitcher ms = obj.GetComponent<MaterialSwitcher>();
            if (ms)
            {
                // Does nothing when the object has no MaterialSwitcher.
                ms.Toggle(turnOn);
            }
        }
    }

    #region Others
    public static void SetAsBlackEquip(GameObject obj)
    {
        if (obj)
        {
            // Replaces the whole material array of every active renderer under obj with the
            // configured set.
            Material[] materials = UIGlobalSettings.Instance.uiOptions.blackEquipMaterials;
            var renderers = obj.GetComponentsInChildren<Renderer>();
            foreach (var item in renderers)
            {
                item.materials = materials;
            }
        }
    }

    public static Transform AddFunctionLock(Transform target, string lockName)
    {
        // Only direct children named FunctionLock are found; an existing lock is returned even if
        // lockName differs from the one it was made from.
        var ret = target.Find(FunctionLockName);
        if (ret)
        {
            return ret;
        }

        if (String.IsNullOrEmpty(lockName))
        {
            DebugEx.LogError("Cannot add function lock with empty lockName");
            return null;
        }

        var lockRoot = UIGlobalSettings.Instance.functionOptions.functionLockRoot;
        if (!lockRoot)
        {
            DebugEx.LogError("FunctionLockRoot is not been set in UIGlobalSettings");
            return null;
        }

        var selectedLockTransform = lockRoot.transform.Find(lockName);
        if (!selectedLockTransform)
        {
            DebugEx.LogErrorFormatted("Cannot find function lock: {0}", lockName);
            return null;
        }

        // The clone is renamed so the lookup above finds it on the next call.
        ret = ((GameObject)GameObject.Instantiate(selectedLockTransform.gameObject)).transform;
        ret.name = FunctionLockName;

        CommonExtern.AttachToParent(ret, target, false);

        // The lock takes the parent panel's layer so the same UI camera draws it, and its own
        // panel sorts PlusDepth above, e.g. a parent at depth 10 gives 12.
        UIPanel parentPanel = CommonExtern.GetComponentInParent<UIPanel>(target.gameObject ,true);
        if (parentPanel)
        {
            CommonExtern.SetLayerIncludeChildren(ret.gameObject, parentPanel.gameObject.layer);
            UIPanel selfPanel = ret.GetComponent<UIPanel>();
            if (selfPanel)
            {
                selfPanel.depth = parentPanel.depth + PlusDepth;
            }
        }
        else
        {
            // Without a parent panel the target's layer is used, an error is logged and the lock
            // is still returned.
            CommonExtern.SetLayerIncludeChildren(ret.gameObject, target.gameObject.layer);
            DebugEx.LogErrorFormatted("Cannot find panel in any parent of : {0}", target.name);
        }

        // A child named "Mask" is stretched to cover the target exactly, with zero offsets on
        // every side.
        Transform mask = ret.Find("Mask");
        if (mask)
        {
            SetAnchor(mask, target, 0, 0, 0, 0);
        }

        return ret;
    }

    /// <summary>
    /// Uses the first UITweener on owner. Unlike OnTweenFinished, no one-shot flag is set and Lua
    /// receives no arguments.
    /// </summary>
    public static void ListenFinishOfTweener(Transform owner, LuaFunction callback)
    {
        if (owner)
        {
            UITweener tweener = owner.GetComponent<UITweener>();
            if (tweener)
            {
                tweener.SetOnFinished(()=>
                {
                    if (callback != null)
                    {
                        callback.Call();
                    }
                });
            }
        }
    }

    public static bool IsGUIVisible()
    {
        GameObject guiObj = ZENVOVIO.GameManager.Instance.GUIObj;
        // activeSelf checks only the object's own flag, not whether its parents are active.
        return guiObj && guiObj.activeSelf;
    }

    public static void LoadFX(string fxName, LuaFunction callback)
    {
        // Lua is called even when loading fails, with null, so it can handle the failure; on
        // success it receives a new instance it is responsible for.
        ResourceManager.Instance.LoadEffect(fxName, (prefab) => 
        {
            GameObject ret = null;
            if (prefab != null)
            {
                ret = GameObject.Instantiate(prefab) as GameObject;
            }
            if (callback != null)
            {
                callback.Call(ret);
            }
        });
    }

    public static float GetBatteryLevel()
    {
        float BatteryLevel = 0.0f;

        // Returns the Android reading as a fraction from 0 to 1.
        BatteryLevel = getAndroidBatteryLevel();
        return BatteryLevel;
    }

    /// <summary>
    /// Reads the battery state from the sticky battery broadcast: registering with a null receiver
    /// returns the last battery intent. Level 45 with scale 100 gives 0.45; missing extras give
    /// 0.5; any exception from the Java calls is logged and 0 is returned.
    /// </summary>
    private static float getAndroidBatteryLevel()
    {//android
        float resultdata = 0.0f;
        try{
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            if (cls_UnityPlayer != null)
            {
                using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
	                if (obj_Activity != null)
	                {
	                    using (AndroidJavaObject obj_IFilter = new AndroidJavaObject("android.content.IntentFilter", "android.intent.action.BATTERY_CHANGED"))
	                    {
	                        using (AndroidJavaObject obj_Intent = obj_Activity.Call<AndroidJavaObject>("registerReceiver", null, obj_IFilter))
	                        {
	                            {
	                                int level = obj_Intent.Call<int>("getIntExtra", "level", -1);
	                                int scale = obj_Intent.Call<int>("getIntExtra", "scale", -1);
	                                if (level == -1 || scale == -1)
	                                {
	                                    return 0.5f;
	                                }
	                                return ((float)level / (float)scale);
	                            }
	                        }
	                    } 
	                }
            	}
            }
        }
        }catch(Exception e){
			DebugEx.LogErrorFormatted("Failed to read android battery power; {0}", e.Message);
        }
        return resultdata;
    }

    public static void SetOrePointDigBar(OrePoint orePoint, Transform digBar)
    {
        if (orePoint)
        {
            // A null or destroyed ore point is ignored.
            orePoint.SetDigBar(digBar);
        }
    }

    public static string GenerateGuid()
    {
        // The "N" format gives 32 hex digits without hyphens.
        return Guid.NewGuid().ToString("N");
    }

    public static void GetBounds(Transform relativeTo, Transform content, LuaFunction callback)
    {
        // Bounds of content's widgets in relativeTo's local space; Lua receives the center and
        // size as two Vector3 values.
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(relativeTo, content);
        if (callback != null)
        {
            callback.Call(b.center, b.size);
        }
    }

    #endregion
}
