/*
 * Runs the launcher screen that checks for resource updates, downloads or extracts them, and then
 * lets the game start. Awake loads the launcher localization and Start wires every widget, then
 * shows the state held by the launcher manager. When that state is CheckVersionOK, a tap on the
 * frame calls CheckUpdate, which reads server config, fetches build versions and passes the
 * comparison result to HandleVersionCheckingResult. SetUpdateState is the only writer of the local
 * state: it toggles the widgets and fires updateCompletedAction on Completed or NoUpdate.
 * StartUpdate gives ResourceUpdater two progress callbacks, while Update polls static
 * ResourceUpdater flags each frame for threaded downloads and zip extraction.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

/// <summary>
/// 启动更新界面
/// </summary>
public class UILauncher : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the launcher that woke most recently, so other code can reach it statically.
    /// </summary>
    public static UILauncher instance;

    /// <summary>
    /// Local copy of the screen state, assigned only in SetUpdateState; Update compares it with
    /// ResourceUpdater.Instance.updateState so that each of the updater's transitions is applied
    /// only once.
    /// </summary>
    private UpdateState updateState;
    private List<string> debugLogs = new List<string>();
    /// <summary>
    /// Stays IsLatestVersion until HandleVersionCheckingResult overwrites it; Update finishes an
    /// extraction only while it still holds that value.
    /// </summary>
    private ResourceUpdater.VersionCheckingResult versionCheckResult = ResourceUpdater.VersionCheckingResult.IsLatestVersion;

    private Transform tr;
    private GameObject updateProgressGO;
    private GameObject updateStateGO, updateStartGO, gotoAppStoreGO;
    private GameObject logGO;

    /// <summary>
    /// Label that shows the localized text for the current state; SetUpdateState writes it.
    /// </summary>
    private UILabel updateStateLB = null;
    /// <summary>
    /// Widgets of the Total group (overall size, percent and slider), resolved in InitUI and
    /// null-checked by the code that writes them.
    /// </summary>
    private GameObject updateProgressTotalGO = null;
    private UILabel updateProgTotalNum = null;
    private UILabel updateProgTotalPercent = null;
    private UISlider updateProgTotalProgSlider = null;

    /// <summary>
    /// Widgets of the Detail group, which InitUI hides; the per-file callback in StartUpdate still
    /// writes its labels.
    /// </summary>
    private GameObject updateProgressDetailGO = null;
    private UILabel updateProgDetailFile = null;
    private UILabel updateProgDetailPercent = null;
    private UILabel updateProgDetailSpeed = null;
    private UISlider updateProgDetailProgSlider = null;

    private UILabel debugLog;

    /// <summary>
    /// Called by SetUpdateState each time the state becomes Completed or NoUpdate; it may be left
    /// null.
    /// </summary>
    public System.Action updateCompletedAction = null;

    /// <summary>
    /// Reset in StartUpdate; until then, elapsed times in the logs count from when this object
    /// woke.
    /// </summary>
    private float updateStartTime;

    /// <summary>
    /// Supplies the starting state: InitUI shows it, and OnTipClickToStart acts only while it is
    /// CheckVersionOK.
    /// </summary>
    private LauncherManager launcherManager;
    /// <summary>
    /// Set once a tap starts CheckUpdate, so later taps on the frame do nothing; nothing in this
    /// class resets it.
    /// </summary>
    private bool checkingUpdate = false;

    private static Dictionary<string, string> iosChannelsToAppIDs = new Dictionary<string, string>();

    /// <summary>
    /// Runs before Start, so Localization.Get already has the launcher strings when InitUI sets the
    /// button texts.
    /// </summary>
    void Awake()
    {
        // The manager is looked up by its registered name string.
        launcherManager = AppFacade.Instance.GetManager<LauncherManager>("LauncherManager");
        instance = this;
        updateStartTime = Time.realtimeSinceStartup;

        LoadLauncherLocalization();
    }

    /// <summary>
    /// Adds eight channel-to-id pairs to the static map; the map outlives this component and Add
    /// rejects a key already present, so the pairs can be added only once per run.
    /// </summary>
    void InitIOSChannels()
    {
        iosChannelsToAppIDs.Add("appstore001", "APPSTORE_APP_ID_1");
        iosChannelsToAppIDs.Add("appstore002", "APPSTORE_APP_ID_2");
        iosChannelsToAppIDs.Add("appstore003", "APPSTORE_APP_ID_3");
        iosChannelsToAppIDs.Add("appstore004", "APPSTORE_APP_ID_4");
        iosChannelsToAppIDs.Add("appstore005", "APPSTORE_APP_ID_5");
        iosChannelsToAppIDs.Add("appstore006", "APPSTORE_APP_ID_6");
        iosChannelsToAppIDs.Add("appstore007", "APPSTORE_APP_ID_7");
        iosChannelsToAppIDs.Add("appstore008", "APPSTORE_APP_ID_8");
    }

    void Start()
    {
        InitUI();
    }

    void LoadLauncherLocalization()
    {
        // With a language value such as "en", the path is "Loc/en/launcher", loaded from a
        // Resources folder without a file extension.
        string url = string.Format("Loc/{0}/launcher", GameConfig.language);
        TextAsset ta = Resources.Load(url, typeof(TextAsset)) as TextAsset;
        ConfigLoader.LoadLocalization(ta.text);
    }

    void InitUI()
    {
        // Widgets are found by fixed hierarchy paths, and most results are dereferenced with
        // .gameObject at once, so those children must exist in the prefab; only Update/Log is
        // tested first.
        tr = transform;
        updateProgressGO = tr.Find("Update/Progress").gameObject;
        updateStateGO = tr.Find("Update/State").gameObject;
        updateStartGO = tr.Find("Update/Start").gameObject;
        gotoAppStoreGO = tr.Find("Update/GotoAppStore").gameObject;

        // Transform converts to bool through Unity's null check, so a missing Log child skips the
        // log button.
        if (tr.Find("Update/Log"))
        {
            logGO = tr.Find("Update/Log").gameObject;
            if (logGO != null)
            {
                UIEventListener.Get(logGO).onClick = OnLog;
            }
        }

        tr.Find("SysNotice/BtnSysNotice/Label").GetComponent<UILabel>().text = Localization.Get("ButtonSysNotice");

        // The confirm labels are optional children, so each is set only when found.
        Transform startLabelTr = updateStartGO.transform.Find("Label");
        if (startLabelTr)
        {
            startLabelTr.GetComponent<UILabel>().text = Localization.Get("ButtonConfirm");
        }
        Transform gotoStoreLabelTr = gotoAppStoreGO.transform.Find("Label");
        if (gotoStoreLabelTr)
        {
            gotoStoreLabelTr.GetComponent<UILabel>().text = Localization.Get("ButtonConfirm");
        }

        if (updateStateGO != null)
            updateStateLB = updateStateGO.GetComponent<UILabel>();


        // Total group widgets are reset to placeholder text and a zero slider before any update
        // begins.
        updateProgressTotalGO = tr.Find("Update/Progress/Total").gameObject;
        GameObject go = tr.Find("Update/Progress/Total/Num").gameObject;
        if (go != null)
        {
            updateProgTotalNum = go.GetComponent<UILabel>();
            updateProgTotalNum.text = "...";
        }
        go = tr.Find("Update/Progress/Total/Progress/Prog").gameObject;
        if (go != null)
        {
            updateProgTotalPercent = go.GetComponent<UILabel>();
            updateProgTotalPercent.text = "0/%";
        }
        go = tr.Find("Update/Progress/Total/Progress").gameObject;
        if (go != null)
        {
            updateProgTotalProgSlider = go.GetComponent<UISlider>();
            updateProgTotalProgSlider.value = 0;
        }

        // The Detail group starts hidden, and its labels are cleared to placeholders as well.
        updateProgressDetailGO = tr.Find("Update/Progress/Detail").gameObject;
        updateProgressDetailGO.SetActive(false);
        go = tr.Find("Update/Progress/Detail/File").gameObject;
        if (go != null)
        {
            updateProgDetailFile = go.GetComponent<UILabel>();
            updateProgDetailFile.text = "...";
        }
        go = tr.Find("Update/Progress/Detail/Progress/Prog").gameObject;
        if (go != null)
        {
            updateProgDetailPercent = go.GetComponent<UILabel>();
            updateProgDetailPercent.text = "0/%";
        }
        go = tr.Find("Update/Progress/Detail/Progress/Speed").gameObject;
        if (go != null)
        {
            updateProgDetailSpeed = go.GetComponent<UILabel>();
            updateProgDetailSpeed.text = string.Empty;
        }
        go = tr.Find("Update/Progress/Detail/Progress").gameObject;
        if (go != null)
        {
            updateProgDetailProgSlider = go.GetComponent<UISlider>();
            updateProgDetailProgSlider.value = 0;
        }


        // Assigning onClick replaces any handler the listener already held, so each button has
        // exactly one handler.
        GameObject goStart = tr.Find("Update/Start").gameObject;
        UIEventListener.Get(goStart).onClick = OnStartUpdate;

        GameObject goGotoAppStore = tr.Find("Update/GotoAppStore").gameObject;
        UIEventListener.Get(goGotoAppStore).onClick = OnGotoAppStore;

        GameObject goSysNotice = tr.Find("SysNotice/BtnSysNotice").gameObject;
        UIEventListener.Get(goSysNotice).onClick = OnBtnSysNotice;

        GameObject goSysNoticeClose = tr.Find("SysNotice/SysNoticePanel/Buttons/Close").gameObject;
        UIEventListener.Get(goSysNoticeClose).onClick = OnBtnSysNoticeClose;

        // The DebugLog label is kept for reference but hidden, together with the optional log
        // button.
        GameObject goLog = tr.Find("DebugLog").gameObject;
        debugLog = goLog.GetComponent<UILabel>();

        GameObject goFrame = tr.Find("Frame").gameObject;
        // The whole Frame is the tap area that starts the version check.
        UIEventListener.Get(goFrame).onClick = OnTipClickToStart;

        goLog.SetActive(false);
        if (logGO != null)
        {
            logGO.SetActive(false);
        }

        // If the manager is at CheckVersionOK, this hides the state label and shows the tap hint.
        SetUpdateState(launcherManager.updateState);
    }

    /// <summary>
    /// Forwards to DebugEx.LogFormatted with the same format and arguments.
    /// </summary>
    public static void Log(string fmt, params object[] args)
    {
        DebugEx.LogFormatted(fmt, args);
    }

    void CheckUpdate()
    {
        // enableUpdate and forceUpdate are optional server-config keys; a missing key counts as
        // false, and Convert.ToBoolean accepts a bool or a string such as "true".
        ResourceUpdater.Instance.enableCheckVersion = Const.serverConfig.ContainsKey("enableUpdate") && Convert.ToBoolean(Const.serverConfig["enableUpdate"]);
        bool forceUpdate = Const.serverConfig.ContainsKey("forceUpdate") && Convert.ToBoolean(Const.serverConfig["forceUpdate"]);

        // A forced update stops before any network work: it shows the new-main-version message
        // with CurrentMainVersion, and the CheckVersionFailed state makes the go-to-store button
        // visible.
        if (forceUpdate)
        {
            SetUpdateState(UpdateState.CheckVersionFailed,
                String.Format(Localization.Get(ResourceUpdater.VersionCheckingResult.HasNewMainVersion.ToString()),
                ResourceUpdater.Instance.CurrentMainVersion));
            return;
        }

        // Unlike the two flags, fileServerUrl is read without a ContainsKey check.
        string fileServerUrl = Convert.ToString(Const.serverConfig["fileServerUrl"]);
        ResourceUpdaterHelper.SetRemoteUrl(fileServerUrl);

        // The callback ignores both JSON objects; it only switches to Check and starts the
        // comparison, whose result reaches HandleVersionCheckingResult.
        ResourceUpdater.Instance.StartGetBuildVersion((SimpleJson.JsonObject jsobj, SimpleJson.JsonObject jsObjStreaming) =>
        {
            SetUpdateState(UpdateState.Check);
            ResourceUpdater.Instance.StartCheckBuildVersion(HandleVersionCheckingResult);
        });
    }

    void HandleVersionCheckingResult(ResourceUpdater.VersionCheckingResult result)
    {
        // Stored so that Update knows whether an extraction belongs to the IsLatestVersion path.
        versionCheckResult = result;
        switch (result)
        {
            case ResourceUpdater.VersionCheckingResult.HasNewPatch:
                // Download sizes are known only after InitUpdateInfos calls back. A positive total
                // puts its readable size into the Prepare message, and a zero total means nothing
                // to fetch, so NoUpdate fires updateCompletedAction.
                ResourceUpdater.Instance.InitUpdateInfos(() =>
                {
                    long totalSize = ResourceUpdater.totalSize;      //所有下载资源文件总大小
                    if (totalSize > 0)
                    {
                        string totalSizeHR = UtilEx.HumanReadableFilesize(totalSize);
                        DebugEx.LogFormatted("HandleVersionCheckingResult totalSizeHR={0}", totalSizeHR);
                        Log("HandleVersionCheckingResult totalSizeHR={0}", totalSizeHR);
                        SetUpdateState(UpdateState.Prepare, String.Format(Localization.Get(UpdateState.Prepare.ToString()), totalSizeHR));
                    }
                    else
                    {
                        SetUpdateState(UpdateState.NoUpdate);
                    }
                });
                break;
            case ResourceUpdater.VersionCheckingResult.IsLatestVersion:
                // Even on the latest version, a pending update zip is extracted; Update later sees
                // extractFinished and completes, because versionCheckResult is IsLatestVersion.
                if (ResourceUpdater.Instance.CheckUpdateZip())
                {
                    SetUpdateState(UpdateState.ExtractResource);
                    ResourceUpdater.HandleUpdateZip(true);
                }
                else
                {
                    SetUpdateState(UpdateState.NoUpdate);
                }
                break;
            case ResourceUpdater.VersionCheckingResult.HasNewMainVersion:
                // The localized text is keyed by the enum name and formatted with the current main
                // version.
                SetUpdateState(UpdateState.CheckVersionFailed,
                    String.Format(Localization.Get(result.ToString()), ResourceUpdater.Instance.CurrentMainVersion));
                break;
            default:
                // Any other result shows the generic failure text and the go-to-store button.
                SetUpdateState(UpdateState.CheckVersionFailed);
                break;
        }
    }

    void SetUpdateState(UpdateState state, string stateText = null)
    {
        updateState = state;
        if (updateStateLB != null)
        {
            // Without stateText, the key is the enum name, so UpdateState.Prepare looks up
            // "Prepare".
            updateStateLB.text = stateText ?? Localization.Get(state.ToString());
        }

        (updateStateLB.gameObject).SetActive(state != UpdateState.CheckVersionOK);
        tr.Find("Frame/TipClickToStart").gameObject.SetActive(updateState == UpdateState.CheckVersionOK);

        // Runs each time one of these states is set, so the callback fires again if the state is
        // set again; the Completed callers in StartUpdate and Update check the local state first.
        if (state == UpdateState.Completed || state == UpdateState.NoUpdate)
        {
            if (updateCompletedAction != null)
            {
                updateCompletedAction();
            }

            LogManager.Instance.EnableInMemoryLogger();
        }

        // The store button shows only on CheckVersionFailed, the start button only on Prepare, and
        // the progress groups only while Downloading or ExtractResource.
        gotoAppStoreGO.SetActive(state == UpdateState.CheckVersionFailed);
        updateStartGO.SetActive(state == UpdateState.Prepare);
        updateProgressGO.SetActive((state == UpdateState.Downloading || state == UpdateState.ExtractResource));
        updateProgressTotalGO.SetActive((state == UpdateState.Downloading || state == UpdateState.ExtractResource));

        // Auto-start needs Prepare, auto-download, Wi-Fi and the minimal package size. It works
        // because updateState was already set to Prepare at the top, which StartUpdate's guard
        // requires.
        if (state == UpdateState.Prepare && Const.ElitePackageAutoDownload == true && SimpleFramework.Util.IsWifi && Const.packageSizeMode == Const.PackageSizeMode.Minimal)
        {
            StartUpdate();
        }
    }

    void PlayBackgroundVideo()
    {
        // When the update video is enabled and present, it replaces the static BG image, and the
        // media player opens its own path relative to StreamingAssets.
        if (Const.UpdateBackgroundVideo && ZENVOVIO.GameManager.Instance.videoObject != null)
        {
            GameObject bgObj = tr.Find("BG").gameObject;
            if (bgObj != null)
            {
                bgObj.SetActive(false);
            }
            ZENVOVIO.GameManager.Instance.videoObject.SetActive(true);
            RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer = ZENVOVIO.GameManager.Instance.videoObject.GetComponentInChildren<RenderHeads.Media.AVProVideo.MediaPlayer>();
            if (mediaPlayer != null)
            {
                mediaPlayer.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, mediaPlayer.m_VideoPath, true);
            }
        }
    }

    void StopBackgroundVideo()
    {
        // Restores the BG image and removes the video object. Destroy takes effect at the end of
        // the frame, so SetActive(false) hides the video at once, and afterwards the null check
        // makes later calls skip.
        if (Const.UpdateBackgroundVideo && ZENVOVIO.GameManager.Instance.videoObject != null)
        {
            GameObject bgObj = tr.Find("BG").gameObject;
            if (bgObj != null)
            {
                bgObj.SetActive(true);
            }
            ZENVOVIO.GameManager.Instance.videoObject.SetActive(false);
            Destroy(ZENVOVIO.GameManager.Instance.videoObject);
        }
    }

    void StartUpdate()
    {
        // Anything but Prepare returns, so a tap after the auto-start, or a second tap, does
        // nothing once the state has moved to Downloading.
        if (updateState != UpdateState.Prepare) return;

        PlayBackgroundVideo();

        // Restarts the clock so that the cost times logged below measure only this update.
        updateStartTime = Time.realtimeSinceStartup;
        // The first callback reports overall progress and state changes; the second reports the
        // file currently downloading.
        ResourceUpdater.Instance.StartUpdate(() =>
        {
            if (updateProgressTotalGO != null)
            {
                long totalSize = ResourceUpdater.totalSize;
                long completedSize = ResourceUpdater.completedSize;

                // A zero total is shown as 1 of 1, which avoids dividing by zero and reads as
                // 100%.
                if (totalSize == 0)
                {
                    completedSize = totalSize = 1;
                }

                string totalHR = UtilEx.HumanReadableFilesize(totalSize);
                string completedHR = UtilEx.HumanReadableFilesize(completedSize);

                if (updateProgTotalNum != null)
                {
                    updateProgTotalNum.text = completedHR + "/" + totalHR;
                }
                if (updateProgTotalPercent != null)
                {
                    // The long division already truncates, so with 512 of 2048 bytes the result is
                    // 25 and Floor changes nothing.
                    float progPercent = Mathf.Floor((completedSize * 100 / totalSize));
                    updateProgTotalPercent.text = progPercent + "%";
                }
                if (updateProgTotalProgSlider != null)
                {
                    updateProgTotalProgSlider.value = completedSize * 1.0f / totalSize;
                }

                // Mirrors the updater's move to extraction so that the progress widgets stay
                // visible and Update tracks the extraction.
                if (ResourceUpdater.Instance.updateState == UpdateState.ExtractResource)
                {
                    SetUpdateState(UpdateState.ExtractResource);
                    Debug.Log(string.Format("----- UILauncher StartUpdate, ExtractResource cost time：{0}s", Time.realtimeSinceStartup - updateStartTime));
                    Log("----- UILauncher StartUpdate, ExtractResource cost time：{0}s", Time.realtimeSinceStartup - updateStartTime);
                }

                // A checksum failure sets CheckSumFailed, and a completed download below then does
                // not change the state again in the same call.
                if (!ResourceUpdater.isAllMD5CheckOK)
                {
                    SetUpdateState(UpdateState.CheckSumFailed);
                    Debug.Log(string.Format("----- UILauncher StartUpdate, ResourceUpdater.allMD5CheckOK false cost time：{0}s", Time.realtimeSinceStartup - updateStartTime));
                    Log("UILauncher StartUpdate, ResourceUpdater.allMD5CheckOK false cost time：{0}s", Time.realtimeSinceStartup - updateStartTime);
                }

                // OnUpdateCompleted must run before the state changes to Completed, since that
                // change fires updateCompletedAction. The check on the local state makes it run
                // once: the last file's worker thread may report progress after the coroutine did.
                if (ResourceUpdater.isDownloadCompleted && ResourceUpdater.isAllMD5CheckOK && updateState != UpdateState.Completed)
                {
                    DebugEx.LogFormatted(string.Format("----- UILauncher StartUpdate, Completed cost time：{0}s, isDownloadCompleted:{1}", Time.realtimeSinceStartup - updateStartTime, ResourceUpdater.isDownloadCompleted));
                    ResourceUpdater.Instance.OnUpdateCompleted();

                    DebugEx.LogFormatted(string.Format("----- UILauncher StartUpdate, Completed cost time：{0}s", Time.realtimeSinceStartup - updateStartTime));
                    Log("UILauncher StartUpdate, Completed cost time：{0}s", Time.realtimeSinceStartup - updateStartTime);

                    StopBackgroundVideo();
                    SetUpdateState(UpdateState.Completed);
                }
            }
        }, (WWWFile cell) =>
        {
            // With a zero length the per-file values become 1 of 1 as well; a speed of 350
            // displays as "(350k/s)".
            string fname = cell.fname;
            long totalSize = cell.totalLen;
            long completedSize = cell.completedLen;
            long speed = cell.speed;

            if (totalSize == 0)
            {
                completedSize = totalSize = 1;
            }
            if (updateProgDetailFile != null)
            {
                updateProgDetailFile.text = fname;
            }
            if (updateProgDetailPercent != null)
            {
                float progPercent = Mathf.Floor((completedSize * 100 / totalSize));
                updateProgDetailPercent.text = progPercent + "%";
            }
            if (updateProgDetailProgSlider != null)
            {
                updateProgDetailProgSlider.value = completedSize * 1.0f / totalSize;
            }
            if (updateProgDetailSpeed != null)
            {
                string speedKBps = string.Format("({0}k/s)", speed);
                updateProgDetailSpeed.text = speedKBps;
            }
        });

        // Set after the callbacks are registered; this hides the start button and shows the Total
        // group.
        SetUpdateState(UpdateState.Downloading);
    }

    void OnTipClickToStart(GameObject go)
    {
        // Tests the launcher manager's state, not the local one, and acts only on the first tap.
        if (launcherManager.updateState == UpdateState.CheckVersionOK && !checkingUpdate)
        {
            // The tip label is disabled and its object deactivated before the check starts.
            UILabel tipLable = tr.Find("Frame/TipClickToStart").GetComponent<UILabel>();
            if (tipLable != null)
                tipLable.enabled = false;
            tr.Find("Frame/TipClickToStart").gameObject.SetActive(false);

            CheckUpdate();
            checkingUpdate = true;
        }
    }

    void OnStartUpdate(GameObject go)
    {
        StartUpdate();
    }

    void OnLog(GameObject go)
    {
        Messenger.Broadcast("OpenLogConsole");
    }

    void OnGotoAppStore(GameObject go)
    {
        // Every path in this method ends by quitting the app; a missing server config quits with
        // no link opened.
        if (Const.serverConfig == null)
        {
            ApplicationHelper.Quit();
            return;
        }

        if (Const.serverConfig.ContainsKey("extraInfo") && Const.serverConfig["extraInfo"] != null)
        {
            string extraInfo = Const.serverConfig["extraInfo"].ToString();
            // extraInfo holds entries separated by semicolons, and the first entry containing
            // "appurl" decides the outcome.
            string[] infos = extraInfo.Split(';');
            foreach (string info in infos)
            {
                if (info.Contains("appurl"))
                {
                    string header = "appurl";
                    int headerSize = header.Length;
                    // The URL begins after "appurl" plus one separator character, so "appurl=X"
                    // opens "X". A bare "appurl" (6 characters) skips the check, and "appurl="
                    // gives an empty string, which is not opened.
                    if (info.Length > headerSize)
                    {
                        string url = info.Substring(headerSize + 1);
                        if (!string.IsNullOrEmpty(url))
                        {
                            Application.OpenURL(url);
                        }
                    }
                    ApplicationHelper.Quit();
                    return;
                }
            }
        }

        ApplicationHelper.Quit();
    }

    void SetSysNoticeContent()
    {
        Transform noticeContent = tr.Find("SysNotice/SysNoticePanel/Content/ScrollView/Label");
        UILabel noticeText = noticeContent.GetComponent<UILabel>();
        if (noticeText != null)
        {
            // Reads the announcement from server config each time the panel opens, so the current
            // value is shown.
            noticeText.text = Const.serverConfig["announcement"].ToString();
        }
    }

    void OnBtnSysNotice(GameObject go)
    {
        SetSysNoticeContent();
        GameObject sysPanel = tr.Find("SysNotice/SysNoticePanel").gameObject;
        sysPanel.SetActive(true);
    }

    void OnBtnSysNoticeClose(GameObject go)
    {
        GameObject sysPanel = tr.Find("SysNotice/SysNoticePanel").gameObject;
        sysPanel.SetActive(false);
    }

    void UpdateExtractInfo()
    {
        // Applies only while extracting a zip with a positive length, which also keeps the
        // division from being by zero. For example, 3000 of 12000 units gives 25% and a slider
        // value of 0.25.
        if (updateState == UpdateState.ExtractResource && ResourceUpdater.updateZipFileLength > 0)
        {
            if (updateProgTotalPercent != null)
            {
                float progPercent = Mathf.Floor((ResourceUpdater.extractProc[0] * 100 / ResourceUpdater.updateZipFileLength));
                updateProgTotalPercent.text = progPercent + "%";
            }
            if (updateProgTotalProgSlider != null)
            {
                updateProgTotalProgSlider.value = ResourceUpdater.extractProc[0] * 1.0f / ResourceUpdater.updateZipFileLength;
            }
        }
    }

    void Update()
    {
        // With threaded downloading, progress and state are polled here each frame from static
        // fields, rather than waiting for the StartUpdate callbacks.
        if (Const.ThreadDownloading)
        {
            // Checked every frame, so while the flag stays false, CheckSumFailed is set and logged
            // again on each frame.
            if (!ResourceUpdater.isAllMD5CheckOK)
            {
                SetUpdateState(UpdateState.CheckSumFailed);
                Debug.Log(string.Format("----- UILauncher OnStartUpdate, ResourceUpdater.allMD5CheckOK false cost time：{0}s", Time.realtimeSinceStartup - updateStartTime));
                Log("UILauncher OnStartUpdate, ResourceUpdater.allMD5CheckOK false cost time：{0}s", Time.realtimeSinceStartup - updateStartTime);
            }

            if (updateState == UpdateState.Downloading)
            {
                if (updateProgressTotalGO != null)
                {
                    long totalSize = ResourceUpdater.totalSize;
                    // Uses WWWFile.totalReadSize rather than ResourceUpdater.completedSize, so
                    // bytes of files still in progress count toward the total.
                    long completedSize = WWWFile.totalReadSize;

                    if (totalSize == 0)
                    {
                        completedSize = totalSize = 1;
                    }

                    string totalHR = UtilEx.HumanReadableFilesize(totalSize);
                    string completedHR = UtilEx.HumanReadableFilesize(completedSize);

                    if (updateProgTotalNum != null)
                    {
                        updateProgTotalNum.text = completedHR + "/" + totalHR;
                    }
                    if (updateProgTotalPercent != null)
                    {
                        float progPercent = Mathf.Floor((completedSize * 100 / totalSize));
                        updateProgTotalPercent.text = progPercent + "%";
                    }
                    if (updateProgTotalProgSlider != null)
                    {
                        updateProgTotalProgSlider.value = completedSize * 1.0f / totalSize;
                    }
                }
            }

            // The local-state check applies the updater's Completed only once, and
            // OnUpdateCompleted runs before SetUpdateState fires updateCompletedAction.
            if (ResourceUpdater.Instance.updateState == UpdateState.Completed && updateState != UpdateState.Completed)
            {
                Debug.Log(string.Format("----- UILauncher Update Completed, Completed cost time：{0}s", Time.realtimeSinceStartup - updateStartTime));

                ResourceUpdater.Instance.OnUpdateCompleted();

                Debug.Log(string.Format("----- UILauncher Update Completed, Completed cost time：{0}s", Time.realtimeSinceStartup - updateStartTime));
                Log("UILauncher Update Completed, Completed cost time：{0}s", Time.realtimeSinceStartup - updateStartTime);

                SetUpdateState(UpdateState.Completed);
            }

            // The updater's move to extraction is mirrored once in the same way.
            if (ResourceUpdater.Instance.updateState == UpdateState.ExtractResource && updateState != UpdateState.ExtractResource)
            {
                SetUpdateState(UpdateState.ExtractResource);
                Debug.Log(string.Format("----- UILauncher Update, ExtractResource cost time：{0}s", Time.realtimeSinceStartup - updateStartTime));
                Log("----- UILauncher Update, ExtractResource cost time：{0}s", Time.realtimeSinceStartup - updateStartTime);
            }
        }

        // Only the IsLatestVersion path is completed here; after a patch download, the updater's
        // own state drives completion.
        if (versionCheckResult == ResourceUpdater.VersionCheckingResult.IsLatestVersion && updateState == UpdateState.ExtractResource)
        {
            if (ResourceUpdater.extractFinished)
            {
                ResourceUpdater.Instance.OnUpdateCompleted();
                SetUpdateState(UpdateState.Completed);

                Debug.Log(string.Format("----- UILauncher Update ExtractFinished, Completed cost time：{0}s", Time.realtimeSinceStartup - updateStartTime));
                Log("UILauncher Update ExtractFinished, Completed cost time：{0}s", Time.realtimeSinceStartup - updateStartTime);
            }

            UpdateExtractInfo();
        }
        // Called every frame, but it changes nothing unless a zip is being extracted.
        UpdateExtractInfo();
    }
}
