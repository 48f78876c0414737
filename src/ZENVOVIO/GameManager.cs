/*
 * Boots the game as a persistent object. Awake first checks the Android expansion file and the
 * bundled player settings version, then starts the third-party SDKs. Only when their begin
 * callback succeeds does Init load preferences, the GUI, video, ads and web view, and then either
 * run the launcher update or go straight to resource initialisation. When resources are ready,
 * OnResourceInited loads the config, starts the Lua VM and runs gameMain.lua; from then on the
 * Update, LateUpdate and FixedUpdate methods forward each tick to Lua. The class also copies
 * packaged files into the data directory, passes debug keys and Escape on, and exposes GUI and
 * audio toggles.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;
using SimpleFramework;
using Hotfire;
using DG.Tweening;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using System.Runtime.InteropServices;
using TapjoyUnity;
using com.adjust.sdk;
using BestHTTP;

namespace ZENVOVIO
{
    /// <summary>
    /// 资源管理器;
    /// </summary>
    public class GameManager : LuaBehaviour
    {
        /// <summary>
        /// When true, Init skips the GUI, SDK and launcher setup, LateUpdate keeps the camera on
        /// the local player, and the Lua OnInitOK and OnDestroy calls are skipped.
        /// </summary>
        public bool inTestScene = false;

        string message;

        /// <summary>
        /// Names of files the download thread has reported as done; OnUpdateResource clears it and
        /// IsDownOK reads it.
        /// </summary>
        private List<String> downloadFiles = new List<string>();

        /// <summary>
        /// Set by CheckOBBFile when the main expansion file is missing; this turns on the fetch UI
        /// in OnGUI.
        /// </summary>
        public bool needFetchOBB = false;

        private bool obbAlreadyLogged = false;

        /// <summary>
        /// Ensures the main expansion file is loaded only once, even if the polling coroutine is
        /// started several times.
        /// </summary>
        private bool obbDownloadStarted = false;

        /// <summary>
        /// Expansion file directory found by CheckOBBFile during Awake; the polling coroutine uses
        /// it to look for the main file.
        /// </summary>
        private string androidExpPath;

        /// <summary>
        /// Set once the main expansion file has loaded; OnGUI then shows the Restart button.
        /// </summary>
        private bool obbDownloadCompleted = false;

        /// <summary>
        /// Assigned in Awake only after both startup checks pass, so it stays null when startup is
        /// aborted.
        /// </summary>
        public static GameManager Instance { get; private set; }

        private AudioListener guiAudioListener;

        [NonSerialized]
        [HideInInspector]
        public GameObject reporter;

        public GameObject GUIObj { get; private set; }

        public GameObject videoObject { get; private set; }

        public GameObject adjustObject { get; private set; }

        public delegate void VoidDelegate();

        /// <summary>
        /// Raised by UpdateDebug: showGMOrder on F8, showDamageWindow on the backquote key and
        /// resetDamage on Q. Each one fires only when something has subscribed.
        /// </summary>
        public event VoidDelegate showGMOrder;

        public event VoidDelegate showDamageWindow;

        public event VoidDelegate resetDamage;

        //Update the playersettings.yml in any occasion you changes the PlayerSettingsInfo in unity.
        //Otherwise the game will not start
        private bool CheckPlayerSettingsInfo()
        {
            // Reads the YAML text resource playerSettingsInfo with camel-case member names and
            // compares its bundle version and version code against the compiled
            // PlayerSettingsInfo. A mismatch in either one returns false, and Awake then quits the
            // app.
            TextAsset settings = Resources.Load("playerSettingsInfo", typeof(TextAsset)) as TextAsset;
            string textSettings = settings.ToString();
            StringReader reader = new StringReader(textSettings);
            var deserializer = new Deserializer(null, new CamelCaseNamingConvention(), false);
            Const.PlayerSettingsInfo playerSettings = deserializer.Deserialize<Const.PlayerSettingsInfo>(reader);
            if (playerSettings.bundleVersionCode != PlayerSettingsInfo.bundleVersionCode
                || playerSettings.bundleVersion != PlayerSettingsInfo.bundleVersion)
            {
                return false;
            }
            return true;
        }

        private bool CheckDexPlayerSettingsInfo()
        {
            return true;
        }


        protected IEnumerator CheckOBBDownloadCompleted()
        {
            string mainPath;
            do
            {
                yield return new WaitForSeconds(0.5f);
                mainPath = GooglePlayDownloader.GetMainOBBPath(androidExpPath);
                Debug.Log("waiting mainPath " + mainPath);
            } while (mainPath == null);

            if (!obbDownloadStarted)
            {
                obbDownloadStarted = true;
                string mainUrl = "file://" + mainPath;
                Debug.Log("downloading " + mainUrl);
                WWW mainWWW = WWW.LoadFromCacheOrDownload(mainUrl, 0);
                yield return mainWWW;

                if (mainWWW.error != null)
                {
                    Debug.Log("www error " + mainWWW.error);
                }
                else
                {
                    obbDownloadCompleted = true;
                    Debug.Log("----- CheckOBBDownloadCompleted completed");
                }
            }

            yield return null;
        }

        /// <summary>
        /// Draws a simple UI which asks the user to download the expansion files (only once) and
        /// then starts the game if the files are available.
        /// </summary>
        void OnGUI()
        {
            // Draws nothing unless CheckOBBFile has set needFetchOBB. Because OnGUI can run
            // several times a frame, the paths are looked up again on every call.
            if (needFetchOBB)
            {
                string expPath = GooglePlayDownloader.GetExpansionFilePath();
                if (expPath == null)
                {
                    GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
                }
                else
                {
                    string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                    string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
                    // The Fetch button shows only while the main file is missing; pressing it
                    // starts the fetch and the polling coroutine. Once the file arrives, the same
                    // spot shows Restart instead, which quits so that the next launch passes
                    // CheckOBBFile.
                    if (mainPath == null && GUI.Button(new Rect(10, 100, 100, 100), "Fetch OBBs"))
                    {
                        GooglePlayDownloader.FetchOBB();
                        StartCoroutine(CheckOBBDownloadCompleted());
                    }
                    if (obbDownloadCompleted && GUI.Button(new Rect(10, 100, 100, 100), "Restart"))
                    {
                        Application.Quit();
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the main expansion file is available when the build uses expansion files.
        /// </summary>
        bool CheckOBBFile()
        {
            // Only big-package builds that use APK expansion files need the check; every other
            // build passes. When not running on Android, such a build returns false, so Awake
            // stops without starting the game.
            if (PlayerSettingsInfo.useAPKExpansionFiles && PlayerSettingsInfo.packageSizeMode == BuildPackageSizeMode.BigPackage)
            {
                if (!GooglePlayDownloader.RunningOnAndroid())
                {
                    return false;
                }
                androidExpPath = GooglePlayDownloader.GetExpansionFilePath();
                // A null expansion directory skips the check, so the method returns true.
                if (androidExpPath != null)
                {
                    string mainPath = GooglePlayDownloader.GetMainOBBPath(androidExpPath);
                    string patchPath = GooglePlayDownloader.GetPatchOBBPath(androidExpPath);

                    Debug.Log("===>>> CheckOBBFile Main = ...:" + (mainPath == null ? " NOT AVAILABLE" : mainPath.Substring(androidExpPath.Length)));
                    Debug.Log("===>>> CheckOBBFile Main = ...:" + (patchPath == null ? " NOT AVAILABLE" : patchPath.Substring(androidExpPath.Length)));
                    // A missing main file switches on the fetch UI and returns false, so Awake
                    // stops before any SDK or Lua setup.
                    if (mainPath == null)
                    {
                        needFetchOBB = true;
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Awake this object and children objects.
        /// </summary>
        protected void Awake()
        {
            // The checks run in this order: expansion file first, then settings version. Returning
            // early skips base.Awake, leaves Instance unset and starts nothing else. A version
            // mismatch also quits the app.
            if (!CheckOBBFile())
            {
                return;
            }

            if (!CheckPlayerSettingsInfo())
            {
                Application.Quit();
                return;
            }
            base.Awake();
            launcherManager = AppFacade.Instance.GetManager<LauncherManager>("LauncherManager");
            Messenger.AddListener("Logout", OnLogout);

            DontDestroyOnLoad(gameObject);  //防止销毁自己；
            Instance = this;
            if (Const.LuaReloaderEnabled)
            {
                luaReloader = new LuaReloader(ResourcePathUtil.CombinePath(Application.dataPath, "Lua"));
            }
            // Activates the FMOD studio system object before any audio-related setup.
            FMOD_StudioSystem.instance.gameObject.SetActive(true);

            InitAdjust();

            // Init runs only inside this callback and only when it reports success. On failure an
            // error is logged and no resources or Lua are ever loaded.
            ThirdPartyManager.OnGameBegin((success, channelId) =>
            {
                if (success)
                {
                    string imAppId = ThirdPartyManager.GetThirdParty().GetYvImSdkAppId();
                    string troopsAppId = ThirdPartyManager.GetThirdParty().GetTroopsAppId();
                    Const.YvImSdkAppId = imAppId;
                    Const.TroopsAppId = troopsAppId;

                    string sharePlatformName = ThirdPartyManager.GetThirdParty().GetSharePlatformName();
                    Const.SharePlatformName = sharePlatformName;

                    // The advertising identifier is fetched through the native _GetDeviceIdfa
                    // export, and only on iPhone.
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        Const.DeviceIdfa = _GetDeviceIdfa();
                    }

                    //接下来连游戏登录都要在这个函数的回调里维护了
                    Debug.Log(String.Format("===>>> ThirdPartyManager.OnGameBegin imSdkAppId:{0}, troopsAppId:{1}",
                        imAppId, troopsAppId));

                    Init();//开始加载游戏资源文件

                    // The channel ID replaces the configured one only when it is not empty, and
                    // this happens after Init has already started.
                    if(!string.IsNullOrEmpty(channelId))
                    {
                        GameConfig.hgodChannelID = channelId;
                    }
                }
                else
                {

                    Debug.LogError("Failed to init game!");
                }

            });
            
        }

        /// <summary>
        /// FX update on every frame. The Lua ticks start only after OnResourceInited sets
        /// LuaBehaviour.initialize.
        /// </summary>
        void Update()
        {
            FXManager.Instance.Update();
            if (LuaManager != null && LuaBehaviour.initialize)
            {
                LuaManager.Update();
            }

            // On the Windows editor and Android, a press of Escape, which Android's back button
            // produces, goes to the Lua callback registered through OnEscapeKeyPress. With no
            // callback set, the key is ignored.
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyDown(KeyCode.Escape) && onEscapeKeyPressCB != null)
                {
                    Debug.Log("----- >>>>> GameManager Update Escape pressed");
                    onEscapeKeyPressCB.Call();
                }
            }

            // The debug keys exist only on a desktop; on a phone none is ever down.
            UpdateDebug();
        }

        /// <summary>
        /// Debug hotkeys: F9 starts the Lua remote debugger through mobdebug, F10 reloads the
        /// current view, and End calls the Lua logout hook if one is set. When Lua reloading is
        /// enabled, the reloader is also checked on every frame here.
        /// </summary>
        private void UpdateDebug()
        {
            if (Input.GetKeyDown(KeyCode.F8) && showGMOrder != null)
            {
                showGMOrder();
            }

            if (Input.GetKeyDown(KeyCode.Q) && resetDamage != null)
            {
                resetDamage();
            }
            if (Input.GetKeyDown(KeyCode.BackQuote) && showDamageWindow != null)
            {
                showDamageWindow();
            }
            if (Input.GetKeyDown(KeyCode.F9))
            {
                LuaScriptMgr.Instance.DoString("require('mobdebug').start()");
            }
            if (Const.LuaReloaderEnabled && luaReloader != null)
            {
                luaReloader.TryReloading();
            }

            if (Input.GetKeyDown(KeyCode.F10))
            {
                LuaScriptMgr.Instance.DoString("require('manager.ViewControllerManager').ReloadCurrentView()");
            }

            if (Input.GetKeyDown(KeyCode.End))
            {
                if (LuaFunctionHelper.Logout != null)
                {
                    LuaFunctionHelper.Logout();
                }
            }
        }

        /// <summary>
        /// The camera is updated in LateUpdate so that it follows positions already moved during
        /// this frame's Update calls. In the test scene, the follow target is set again on every
        /// frame, and Camera.main is adopted if no camera has been assigned.
        /// </summary>
        void LateUpdate()
        {
            if (inTestScene)
            {
                if (CharacterManager.selfPlayer != null)
                {
                    Singleton<GameMainCamera>.Instance.SetFollowTarget(CharacterManager.selfPlayer.transform);
                }
                if (Singleton<GameMainCamera>.Instance.camera == null)
                {
                    Singleton<GameMainCamera>.Instance.SetCamera(Camera.main, null);
                }
            }
            Singleton<GameMainCamera>.Instance.LateUpdate();

            if (LuaManager != null && LuaBehaviour.initialize)
            {
                LuaManager.LateUpate();
            }
        }

        /// <summary>
        /// Lua gets physics ticks only once its main script has run.
        /// </summary>
        void FixedUpdate()
        {
            if (LuaManager != null && LuaBehaviour.initialize)
            {
                LuaManager.FixedUpdate();
            }
        }
        /// <summary>
        /// 初始化游戏管理器
        /// </summary>
        void Init()
        {
            // Keeps the screen awake, and loads GameSettings before anything that reads
            // preferences.
            Screen.sleepTimeout = SleepTimeout.NeverSleep; 
            var language = Application.systemLanguage;
            DebugEx.Log(String.Format("~GameManager Init systemLanguage:{0}, GameConfig.language:{1}",
                language, GameConfig.language));
            GameSettings.Init();

            // The test scene starts the app facade and resources directly, with no GUI, SDKs or
            // launcher.
            if (inTestScene)
            {
                AppFacade.Instance.StartUp(); //启动游戏
                ResManager.initialize();
            }
            else
            {
                InitGui();
                InitVideoObjects();
                InitTapjoy();
                InitUniWebView();

                // With the launcher, LauncherManager.Init runs first, then the launcher UI is
                // loaded; the channel variant is used when login switching is enabled.
                // ResManager.initialize waits until the launcher calls updateCompletedAction.
                // Without the launcher, resources start at once. Both paths set the frame rate to
                // 45.
                if (Const.ShowLauncher)
                {
                    launcherManager.Init(()=>
                        {
                            string uiLauncherPath = "UILauncher";
                            if (Const.EnableChangeLogin)
                            {
                                uiLauncherPath = "UILauncherChannel";
                            }
                            ResManager.LoadLauncher(uiLauncherPath,(go)=>
                            {
                                // The UILauncher and UIAutoScale components are added only while
                                // no UILauncher is cached. Later loads reuse the cached one and
                                // just replace its completion action.
                                if(uiLauncher == null)
                                {
                                    uiLauncher = go.AddComponent<UILauncher>();
                                    go.AddComponent<UIAutoScale>();
                                }
                                uiLauncher.updateCompletedAction = ()=>
                                    {
                                        Application.targetFrameRate = 45;
                                        LogManager.Instance.EnableDebugLog(Const.LogLevel);
                                        ResManager.initialize();
                                    };
                            });

                        });
                       
                }
                else
                {
                    Application.targetFrameRate = 45;
                    ResManager.initialize();
                }
                
            }
        }

        /// <summary>
        /// Reuses a scene object named GUI, or creates one from Prefabs/GUI. It caches that
        /// object's audio listener and every UICamera for EnableGUIAudioListener and
        /// SetUIClickable.
        /// </summary>
        public void InitGui()
        {
            string guiPath = "GUI";
            GUIObj = GameObject.Find(guiPath);
            if (GUIObj == null)
            {
                GameObject prefab = Util.LoadPrefab("Prefabs/" + guiPath) as GameObject;
                GUIObj = Instantiate(prefab) as GameObject;
                GUIObj.name = guiPath;
            }
            guiAudioListener = GUIObj.GetComponentInChildren<AudioListener>();
            uiCameras = GUIObj.GetComponentsInChildren<UICamera>();
        }

        public void InitVideoObjects()
        {
            // Only built when UpdateBackgroundVideo is on. The object is created inactive, and if
            // the prefab is missing videoObject stays null.
            if (Const.UpdateBackgroundVideo)
            {
                string videoPath = "BackgroundMediaPlayer";
                videoObject = GameObject.Find(videoPath);
                if (videoObject == null)
                {
                    GameObject prefab = Util.LoadPrefab("Prefabs/" + videoPath) as GameObject;
                    if (prefab != null)
                    {
                        videoObject = Instantiate(prefab) as GameObject;
                        videoObject.name = videoPath;
                        videoObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when a TapjoyUnity object already exists. Otherwise it creates one from its
        /// prefab, attaches TapjoyManager and, if the SDK is not yet connected, connects with the
        /// Android or iOS key. On any other platform it never connects.
        /// </summary>
        private void InitTapjoy()
        {
            string tapjoyUnityPath = "TapjoyUnity";
            GameObject tapjoyUnity = GameObject.Find(tapjoyUnityPath);
            if (tapjoyUnity == null)
            {
                GameObject prefab = Util.LoadPrefab("Prefabs/" + tapjoyUnityPath) as GameObject;
                if (prefab != null)
                {
                    tapjoyUnity = Instantiate(prefab) as GameObject;
                    tapjoyUnity.name = tapjoyUnityPath;
                    tapjoyUnity.AddComponent<TapjoyManager>();
                    if (!Tapjoy.IsConnected)
                    {
                        DebugEx.Log("----- GameManager InitTapjoy");
                        if (Application.platform == RuntimePlatform.Android)
                        {
                            Tapjoy.Connect("YOUR_TAPJOY_ANDROID_SDK_KEY");
                        }
                        else if(Application.platform == RuntimePlatform.IPhonePlayer)
                        {
                            Tapjoy.Connect("YOUR_TAPJOY_IOS_SDK_KEY");
                        }
                    }
                }
            }
           
        }

        /// <summary>
        /// When no Adjust object exists, it creates one from the Android prefab on every platform,
        /// then launches the SDK with the environment and log level set on that object's Adjust
        /// component. It reads through Instance, which Awake assigns before calling this. When the
        /// object is found already present, the SDK is not launched here.
        /// </summary>
        public void InitAdjust()
        {
            string adjustPath = "Adjust";
            adjustObject = GameObject.Find(adjustPath);
            if (adjustObject == null)
            {
                string prefabName = "Adjust_android";
                GameObject prefab = Util.LoadPrefab("Prefabs/" + prefabName) as GameObject;
                if (prefab != null)
                {
                    adjustObject = Instantiate(prefab) as GameObject;
                    adjustObject.name = adjustPath;
                }

                Adjust adjust = Instance.adjustObject.GetComponent<Adjust>();
                AdjustHelper.LaunchSDK(adjust.environment, adjust.logLevel); 
            }    
        }

        private void InitUniWebView()
        {
            UniWebViewManager.Instance.Init();
        }

        public void CheckExtractResource()
        {
            // The data directory counts as extracted only when the directory, its lua/ subfolder
            // and files.txt all exist. Otherwise everything is extracted first. Both paths end in
            // OnUpdateResource.
            bool isExists = Directory.Exists(Util.DataPath) &&
              Directory.Exists(Util.DataPath + "lua/") && File.Exists(Util.DataPath + "files.txt");
            if (isExists)
            {
                StartCoroutine(OnUpdateResource());
            }
            else
            {
                StartCoroutine(OnExtractResource());  //启动释放协成 ;
            }
        }

        /// <summary>
        /// Deletes the data directory, copies files.txt, then copies every file that files.txt
        /// lists, reporting progress through UpdateMessage. On Android the packaged files can only
        /// be read through WWW; elsewhere File.Copy is used.
        /// </summary>
        IEnumerator OnExtractResource()
        {
            string dataPath = Util.DataPath;  //数据目录;
            string resPath = Util.AppContentPath(); //游戏包资源目录;
            if(Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
            Directory.CreateDirectory(dataPath);
            string infile = resPath + "files.txt";
            string outfile = dataPath + "files.txt";
            if (File.Exists(outfile)) File.Delete(outfile);

            string message = "正在解包文件:>files.txt";
            Debug.Log(message);
            facade.SendMessageCommand("UpdateMessage", message);

            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(infile);
                yield return www;

                // If files.txt cannot be read, a failure message is sent and extraction stops with
                // nothing else copied.
                if (!string.IsNullOrEmpty(www.error))
                {
                    OnUpdateFailed("files.txt");
                    yield break;
                }
                if (www.isDone)
                {
                    File.WriteAllBytes(outfile, www.bytes);
                }
                yield return 0;
            }
            else File.Copy(infile, outfile, true);
            yield return new WaitForEndOfFrame();

            //释放所有文件到数据目录
            string[] files = File.ReadAllLines(outfile);
            foreach (var file in files)
            {
                // Only the first '|' field of each line is used, as a relative path. For example,
                // the line a/b.txt|x copies resPath + a/b.txt to dataPath + a/b.txt.
                string[] fs = file.Split('|');
                infile = resPath + fs[0];
                outfile = dataPath + fs[0];

                message = "正在解包文件:>" + fs[0];
                Debug.Log("正在解包文件:>" + infile);
                facade.SendMessageCommand("UpdateMessage", message);

                string dir = Path.GetDirectoryName(outfile);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                if (Application.platform == RuntimePlatform.Android)
                {
                    WWW www = new WWW(infile);
                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        // Deleting files.txt makes CheckExtractResource treat the data as not
                        // extracted, so a later run starts the extraction over.
                        File.Delete(dataPath + "files.txt");
                        OnUpdateFailed(fs[0]);
                        yield break;
                    }
                    if (www.isDone)
                    {
                        File.WriteAllBytes(outfile, www.bytes);
                    }
                    yield return 0;
                }
                else
                {
                    if (File.Exists(outfile))
                    {
                        File.Delete(outfile);
                    }
                    File.Copy(infile, outfile, true);
                }
                // Waiting a frame after each file spreads the copying out, so that each progress
                // message can be drawn.
                yield return new WaitForEndOfFrame();
            }
            message = "解包完成!!!";
            facade.SendMessageCommand("UpdateMessage", message);

            yield return new WaitForSeconds(0.1f);

            message = string.Empty;
            //释放完成，开始启动更新资源
            StartCoroutine(OnUpdateResource());
        }

        /// <summary>
        /// 初始化资源
        /// </summary>
        IEnumerator OnUpdateResource()
        {
            // No download happens here; the list is cleared and resource initialisation starts
            // directly.
            downloadFiles.Clear();
            ResManager.initialize();
            yield break;
        }

        /// <summary>
        /// 判断是否结束
        /// </summary>
        bool IsDownOK(string file)
        {
            // True once OnThreadCompleted has recorded this file as downloaded.
            return downloadFiles.Contains(file);
        }
        /// <summary>
        /// Queues an UpdateDownload thread event with the url and file as parameters. Its
        /// completion comes back to OnThreadCompleted.
        /// </summary>
        void BeginDownload(string url, string file)
        {     //线程下载
            
            object[] param = new object[] { url, file }; //线程参数
            ThreadEvent ev = new ThreadEvent();
            ev.Key = "UpdateDownload";
            ev.evParams.AddRange(param);
            ThreadManager.AddEvent(ev, OnThreadCompleted);   //线程事件
        }

        /// <summary>
        /// 线程完成
        /// </summary>
        /// <param name="data"></param>
        void OnThreadCompleted(NotiData data)
        {
            switch (data.evName)
            {
                // Completed extractions are ignored; only downloads are recorded.
                case "UpdateExtract":   //解压一个完成
                    break;
                case "UpdateDownload":  //下载一个完成

                    downloadFiles.Add(data.evParam.ToString());
                    break;
            }
        }
        public void OnResourceInited() {

            // The Lua file loader is set before the VM starts, so that gameMain.lua is found
            // through LuaLoader. LuaBehaviour.initialize is set only after that script runs, so
            // the tick methods never call Lua early.
            GameConfig.Load(() => {

                LuaStatic.Load = LuaLoader.LoadFile;
                LuaManager.Start();
                LuaManager.DoFile("gameMain.lua");

                LuaBehaviour.initialize = true;

                if (!inTestScene)
                {
                    CallMethod("OnInitOK");   //初始化LUA代码;
                }
            });
        }

        void OnUpdateFailed(string file)
        {
            string message = "更新失败!>" + file;
            facade.SendMessageCommand("UpdateMessage", message);
        }

        /// <summary>
        /// 销毁application
        /// </summary>
        protected void OnDestroy()
        {
            // The Lua OnDestroy handler is called before the Lua manager is destroyed, so the
            // script still runs on a live VM. Clearing initialize then stops the tick methods from
            // calling Lua.
            Messenger.RemoveListener("Logout", OnLogout);
            if (!inTestScene)
            {
                CallMethod("OnDestroy");  //脚本销毁事件;
            }

            if(LuaManager != null)
            {
	            LuaManager.Destroy();
	            LuaManager = null;
	            LuaBehaviour.initialize = false;
            }
            DebugEx.Log("~GameManager was destroyed");
        }

        private void OnApplicationQuit()
        {
            // Lua is notified first, then the third-party SDKs are told that the game is ending.
            CallMethod("OnApplicationQuit");

            ThirdPartyManager.OnGameEnd();
        }

        void OnApplicationFocus(bool focusStatus)
        {
            // Losing focus clears any held battle keys, so that no key stays pressed after the app
            // returns.
            if(focusStatus == false)
            {
                InputManager.Instance.ClearBattleKeys();
            }
        }

        public void EnableGUIAudioListener(bool enabled)
        {
            if (guiAudioListener != null)
            {
                guiAudioListener.enabled = enabled;
            }
        }

        /// <summary>
        /// Fetched from AppFacade in Awake; Init needs it for the launcher path.
        /// </summary>
        private LauncherManager launcherManager;
        /// <summary>
        /// Cached by the launcher load in Init. UnloadLauncherUI clears it, so the next launcher
        /// load adds the components again.
        /// </summary>
        private UILauncher uiLauncher;
        public void UnloadLauncherUI()
        {
            if (uiLauncher != null)
            {
                ResManager.Unload(uiLauncher.gameObject,true);
                uiLauncher = null;
            }
        }

        private LuaReloader luaReloader;

        private LuaFunction onEscapeKeyPressCB;
        /// <summary>
        /// Lua registers its back or Escape handler here; each call replaces the previous one.
        /// </summary>
        public void OnEscapeKeyPress(LuaFunction func)
        {
            onEscapeKeyPressCB = func;
        }

        private UICamera[] uiCameras = new UICamera[0];
        
        /// <summary>
        /// Enables or disables every UICamera cached by InitGui. Before InitGui runs the array is
        /// empty, so this does nothing.
        /// </summary>
        public void SetUIClickable(bool value)
        {
            for (int i = 0; i < uiCameras.Length; i++)
            {
                uiCameras[i].enabled = value;
            }
        }

        // UI
        public void EnableGUI(bool enabled)
        {
            // Does nothing if the GUI object has not been found or created yet.
            if (GUIObj)
            {
                GUIObj.SetActive(enabled);
            }
        }

        public void OnEventExecute(EventHandler.EventHandlerHandler eventHandlerHandler)
        {
            // The handler's name is broadcast only while the battle manager reports a battle
            // stage.
            if(Singleton<BattleManager>.Instance.IsInBattleStage())
            {
                Messenger.Broadcast<string>("OnEventExecute", eventHandlerHandler.name);
            }
        }

        public void OnLogout()
        {
            // Subscribed in Awake to the Logout message; it passes logout on to the resource
            // manager.
            ResourceManager.Instance.OnLogout();
        }

        private static Dictionary<string, int> are;

        /// <summary>
        /// Native iOS export, called in Awake only on iPhone to read the advertising identifier.
        /// </summary>
        [DllImport("__Internal")]
        public static extern string _GetDeviceIdfa();
    }
}
