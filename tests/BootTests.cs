/*
 * Runs the game's boot path end to end inside a throwaway project layout: the launcher's version
 * check, patch download and install, asset bundle loading with reference counts, Lua panel
 * creation and the config bundle. The constructor points Application.dataPath and
 * persistentDataPath into a fresh temp folder and resets the updater's static run flags. Dispose
 * restores those paths and each Const setting captured in the fields, repeats the reset and
 * deletes the folder. Helpers write prefab JSON and pack it with Example.BundlePacker, serve
 * remote files through FileServer, and advance frames with StandInDriver or RealTime until a
 * condition holds. Ui, Click and StateText read the launcher field, so they work only after
 * StartLauncher, called directly or through ServePatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using LuaInterface;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J3 (launcher and version check), J4 (patch download and install), J5 (bundle loading and
    // reference counts), J7 (config bundle), J14 (UI panels for Lua). Each test has its own Assets
    // folder (dataPath) and persistent folder under the temp folder, bundles in the stand-in's
    // format; servers on 127.0.0.1.
    public class BootTests : IDisposable
    {
        readonly string root;
        readonly string oldDataPath;
        readonly string oldPersistent;
        /// <summary>
        /// Eight hex characters of a new GUID. They name the temp folder and are appended to
        /// bundle, panel and config names, so two tests in one process never share a name.
        /// </summary>
        readonly string id = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// These initializers snapshot static Const settings before the constructor body runs.
        /// Tests overwrite them, and Dispose writes every one back so a test's choice does not
        /// reach the next test.
        /// </summary>
        readonly string oldConfigUrl = Const.ServerConfigAPIUrl;
        readonly JsonObject oldServerConfig = Const.serverConfig;
        readonly bool oldShowLauncher = Const.ShowLauncher;
        readonly bool oldResumable = Const.DownloadResumable;
        readonly Const.DownloaderEnum oldDownloader = Const.DownloaderType;
        readonly Const.PackageSizeMode oldSizeMode = Const.packageSizeMode;
        readonly bool oldMinimalZip = Const.packageMinimalZipUpdateZip;
        /// <summary>
        /// Only the Lua tests create this; Dispose destroys it when set.
        /// </summary>
        LuaScriptMgr lua;
        FileServer server;
        /// <summary>
        /// Set by StartLauncher once GameManager's start has produced the UILauncher.
        /// </summary>
        UILauncher launcher;
        /// <summary>
        /// Counts calls of the completion action that StartLauncher swaps in; tests wait for it to
        /// reach 1.
        /// </summary>
        int completed;

        public BootTests()
        {
            StandInDriver.Reset();
            root = Path.Combine(Path.GetTempPath(), "BootTests-" + id);
            // Mirrors Assets/StreamingAssets/android under the new data path, where the Android
            // property puts bundles.
            Directory.CreateDirectory(Path.Combine(root, "Assets", "StreamingAssets", "android"));
            // Saved before being overwritten so Dispose can put them back; StartLauncher also
            // copies Resources from the old data path.
            oldDataPath = Application.dataPath;
            oldPersistent = Application.persistentDataPath;
            Application.dataPath = Path.Combine(root, "Assets");
            Application.persistentDataPath = Path.Combine(root, "Persistent");
            // A previous test in the same process may have left these static flags changed, for
            // example after a checksum failure.
            ResetUpdaterRun();
            LuaBehaviour.initialize = false;
        }

        // The updater's run state is static and set once a process (a failed check asks for a restart).
        static void ResetUpdaterRun()
        {
            // The starting values of a run: checksums count as OK until one fails, and nothing is
            // downloaded, counting or extracted.
            ResourceUpdater.isAllMD5CheckOK = true;
            ResourceUpdater.allDownloadedFilesMD5Checked = false;
            ResourceUpdater.isDownloadCompleted = false;
            ResourceUpdater.downloadingCount = 0;
            ResourceUpdater.extractFinished = false;
            WWWFile.totalReadSize = 0;
        }

        public void Dispose()
        {
            StandInDriver.Reset();
            if (server != null)
                server.Dispose();
            if (lua != null)
                lua.Destroy();
            Application.dataPath = oldDataPath;
            Application.persistentDataPath = oldPersistent;
            // The updater keeps its folders statically: back to the usual ones.
            new GameObject("ResourceUpdater").AddComponent<ResourceUpdater>();
            StandInDriver.Reset();
            Const.ServerConfigAPIUrl = oldConfigUrl;
            Const.serverConfig = oldServerConfig;
            Const.ShowLauncher = oldShowLauncher;
            Const.DownloadResumable = oldResumable;
            Const.DownloaderType = oldDownloader;
            Const.packageSizeMode = oldSizeMode;
            Const.packageMinimalZipUpdateZip = oldMinimalZip;
            ResetUpdaterRun();
            LuaBehaviour.initialize = false;
            // Recursive delete comes last, after the server and Lua are shut down and both paths
            // point back outside the folder.
            Directory.Delete(root, true);
        }

        string Android
        {
            // Recomputed on each read, so it follows the redirected data path.
            get { return Path.Combine(Application.streamingAssetsPath, "android"); }
        }

        // The managers the loaders reach: ResourceUpdater (paths) and ResourceManager.
        ResourceManager StartResourceManager()
        {
            new GameObject("ResourceUpdater").AddComponent<ResourceUpdater>();
            return new GameObject("ResourceManager").AddComponent<ResourceManager>();
        }

        static void WriteFile(string path, string text)
        {
            // Creates any missing parent folders first, so nested paths such as
            // Config/boot<id>/items.csv can be written in one call. An existing file is
            // overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        // A bundle of one prefab; the manifest beside it lists the dependency bundles by build path.
        void PackPanel(string name, params string[] dependencies)
        {
            string dir = Path.Combine(root, "src", name);
            // One prefab with a single child named Title, which the J5 and J14 tests look up on
            // each instance.
            WriteFile(Path.Combine(dir, name + ".prefab.json"), "{ \"name\": \"" + name + "\", \"children\": [ { \"name\": \"Title\" } ] }");
            // Lowercased bundle path: for example, PanelAB12CD34 becomes
            // ui/panelab12cd34.assetbundle.
            string bundle = Path.Combine(Android, "ui", name.ToLowerInvariant() + ".assetbundle");
            Example.BundlePacker.PackFolder(dir, bundle);
            // For a dependency atlasX.assetbundle this adds the line "-
            // Assets/Builds/UI/dependencies/atlasX.assetbundle". Its tail matches the place where
            // PackDependency writes that bundle.
            StringBuilder manifest = new StringBuilder("ManifestFileVersion: 0\nDependencies:\n");
            foreach (string d in dependencies)
                manifest.Append("- Assets/Builds/UI/dependencies/").Append(d).Append('\n');
            WriteFile(bundle + ".manifest", manifest.ToString());
        }

        void PackDependency(string fileName)
        {
            string dir = Path.Combine(root, "src", fileName);
            WriteFile(Path.Combine(dir, "shared.txt"), "shared");
            // Holds a single text file; the only thing that matters is that the bundle exists at
            // ui/dependencies/<fileName>.
            Example.BundlePacker.PackFolder(dir, Path.Combine(Android, "ui", "dependencies", fileName));
        }

        /// <summary>
        /// Each entry is a slash path from the launcher root, with an optional ":Type" naming the
        /// one component on the last node, as in Update/Progress/Total/Progress:UISlider.
        /// </summary>
        static readonly string[] LauncherNodes =
        {
            "BG", "Update/State:UILabel", "Update/Start/Label:UILabel", "Update/GotoAppStore/Label:UILabel",
            "Update/Progress/Total/Num:UILabel", "Update/Progress/Total/Progress:UISlider", "Update/Progress/Total/Progress/Prog:UILabel",
            "Update/Progress/Detail/File:UILabel", "Update/Progress/Detail/Progress:UISlider",
            "Update/Progress/Detail/Progress/Prog:UILabel", "Update/Progress/Detail/Progress/Speed:UILabel",
            "SysNotice/BtnSysNotice/Label:UILabel", "SysNotice/SysNoticePanel/Buttons/Close",
            "SysNotice/SysNoticePanel/Content/ScrollView/Label:UILabel", "DebugLog:UILabel", "Frame/TipClickToStart:UILabel",
        };

        // The launcher prefab (the objects UILauncher finds, with the widgets it reads) as a bundle.
        void PackLauncher()
        {
            Dictionary<string, object> top = Node("UILauncher");
            foreach (string spec in LauncherNodes)
            {
                // parts[0] is the path and parts[1], when present, is the component type.
                string[] parts = spec.Split(':');
                Dictionary<string, object> node = top;
                string[] names = parts[0].Split('/');
                for (int i = 0; i < names.Length; i++)
                {
                    List<object> children = (List<object>)node["children"];
                    // Reuses an existing child of the same name, so shared prefixes such as
                    // Update/Progress build one branch instead of duplicate siblings.
                    Dictionary<string, object> child = children.Find(c => (string)((Dictionary<string, object>)c)["name"] == names[i]) as Dictionary<string, object>;
                    if (child == null)
                        children.Add(child = Node(names[i]));
                    node = child;
                }
                // Only the last node of a path gets the component. Entries without a colon, such
                // as BG, are bare objects.
                if (parts.Length > 1)
                    node["components"] = new List<object> { new Dictionary<string, object> { { "type", parts[1] } } };
            }
            string dir = Path.Combine(root, "src", "UILauncher");
            // Serialized to the same name/children/components shape that PackPanel writes by hand.
            WriteFile(Path.Combine(dir, "UILauncher.prefab.json"), System.Text.Json.JsonSerializer.Serialize(top));
            Example.BundlePacker.PackFolder(dir, Path.Combine(Android, "ui", "uilauncher.assetbundle"));
        }

        static Dictionary<string, object> Node(string name)
        {
            return new Dictionary<string, object> { { "name", name }, { "children", new List<object>() } };
        }

        static string VersionXml(string mainVersion, int timeStamp)
        {
            // VersionXml("1.2", 100) gives <version><build MainVersion="1.2"
            // TimeStamp="100"/></version>.
            return "<version><build MainVersion=\"" + mainVersion + "\" TimeStamp=\"" + timeStamp + "\"/></version>";
        }

        // The server (config, remote version record) and the installed game (version 1.2, stamp
        // 100), then the game's start with the launcher on: the managers GameManager reaches and,
        // last as in StartUpCommand, GameManager, whose start loads the server config, then the
        // launcher bundle with UILauncher added.
        void StartLauncher(string serverConfig, string remoteVersionXml)
        {
            string site = Path.Combine(root, "server");
            // The version record is written before the server starts; config.json has to wait for
            // server.Url.
            WriteFile(Path.Combine(site, "version.xml"), remoteVersionXml);
            server = new FileServer(site);
            // $URL in the test's config text becomes the server's address, so the file server URL
            // and the store link point back at this server.
            WriteFile(Path.Combine(site, "config.json"), serverConfig.Replace("$URL", server.Url));
            Const.ServerConfigAPIUrl = server.Url + "/config.json";
            // The launcher's strings, one KEY,English row each. StateText assertions compare
            // against these, for example Prepare with {0} filled in gives "Download 10.00B?".
            WriteFile(Path.Combine(Application.dataPath, "Resources", "Loc", "en", "launcher.txt"),
                "KEY,English\nButtonConfirm,OK\nButtonSysNotice,Notice\nNoUpdate,Up to date\nPrepare,Download {0}?\n"
                + "Completed,Done\nHasNewMainVersion,Version {0} is old\nCheckSumFailed,Bad file\n");
            // The installed game: main version 1.2, stamp 100. Each test's remote record is
            // compared with this.
            WriteFile(Path.Combine(Application.streamingAssetsPath, "version.xml"), VersionXml("1.2", 100));
            PackLauncher();
            // GameManager's start reads the player settings and the GUI and Adjust prefabs.
            foreach (string file in Directory.GetFiles(Path.Combine(oldDataPath, "Resources"), "*", SearchOption.AllDirectories))
                WriteFile(Path.Combine(Application.dataPath, Path.GetRelativePath(oldDataPath, file)), File.ReadAllText(file));
            // Without this, GameManager's start would not load the launcher bundle that the wait
            // below looks for.
            Const.ShowLauncher = true;

            new GameObject("GameManager");
            AppFacade.Instance.AddManager<ResourceManager>("ResourceManager");
            AppFacade.Instance.AddManager<UniWebViewManager>("UniWebViewManager");
            AppFacade.Instance.AddManager<ResourceUpdater>("ResourceUpdater");
            AppFacade.Instance.AddManager<LauncherManager>("LauncherManager");
            AppFacade.Instance.AddManager<ZENVOVIO.GameManager>("GameManager");
            // Polls frames until a UILauncher exists, storing it in the field inside the
            // condition.
            Assert.True(RealTime.RunUntil(() => (launcher = UnityEngine.Object.FindObjectOfType<UILauncher>()) != null));
            // GameManager's own completion loads the game's resources (J6, StartTests); this folder
            // has none, and a failed load would stay in ResourceManager's static tables: count instead.
            Assert.NotNull(launcher.updateCompletedAction);
            // Completion must have been set by the launcher before it is swapped for the counter,
            // or the check above fails first.
            launcher.updateCompletedAction = () => completed++;
            StandInDriver.Frame();
        }

        GameObject Ui(string path)
        {
            // Missing paths surface as an exception at this call rather than as null.
            return launcher.transform.Find(path).gameObject;
        }

        void Click(string path)
        {
            GameObject go = Ui(path);
            // Invokes the registered click handler directly with the object, as a tap would; it
            // needs the launcher to have attached a listener.
            UIEventListener.Get(go).onClick(go);
        }

        string StateText
        {
            get { return Ui("Update/State").GetComponent<UILabel>().text; }
        }

        [Fact]
        public void J3_LauncherLoadsServerConfigAndFindsNoUpdate()
        {
            // The remote record has the same stamp as the local one (100) and the same major
            // version (1 in 1.2 and 1.5), so nothing is to be downloaded.
            StartLauncher("{\"enableUpdate\": true, \"fileServerUrl\": \"$URL\", \"announcement\": \"Hi\"}", VersionXml("1.5", 100));

            // The check has run before any tap; the launcher then waits on the frame tap.
            Assert.Equal(UpdateState.CheckVersionOK, AppFacade.Instance.GetManager<LauncherManager>("LauncherManager").updateState);
            Assert.True(Ui("Frame/TipClickToStart").activeSelf);
            // The notice button shows the server's announcement.
            Click("SysNotice/BtnSysNotice");
            Assert.True(Ui("SysNotice/SysNoticePanel").activeSelf);
            Assert.Equal("Hi", Ui("SysNotice/SysNoticePanel/Content/ScrollView/Label").GetComponent<UILabel>().text);
            // Completion only follows the frame tap.
            Assert.Equal(0, completed);

            // Tapping the frame checks the local and the remote record: same stamp, same major version.
            Click("Frame");
            Assert.True(RealTime.RunUntil(() => completed == 1));
            Assert.Equal("Up to date", StateText);
            Assert.Equal("1.5", ResourceUpdater.Instance.RemoteMainVersion);
            Assert.False(Ui("Update/GotoAppStore").activeSelf);
            Assert.False(Ui("Update/Start").activeSelf);
        }

        [Fact]
        public void J3_NewMainVersionSendsThePlayerToTheStore()
        {
            // Major version 2 against the installed 1, so no patch applies. The appurl in
            // extraInfo becomes the store link checked below.
            StartLauncher("{\"enableUpdate\": true, \"fileServerUrl\": \"$URL\", \"extraInfo\": \"channel=1;appurl=$URL/store\"}", VersionXml("2.0", 100));

            Click("Frame");
            Assert.True(RealTime.RunUntil(() => Ui("Update/GotoAppStore").activeSelf));
            // HasNewMainVersion filled with the local version 1.2.
            Assert.Equal("Version 1.2 is old", StateText);
            Click("Update/GotoAppStore");
            Assert.Equal(server.Url + "/store", Application.lastOpenedURL);
            // The store button opens the link and asks to quit; completion is never reached.
            Assert.True(Application.quitRequested);
            Assert.Equal(0, completed);
        }

        // The remote side of a patch: version stamp 200, a list zip where a.bytes changed, b.bytes
        // did not and c.bytes is new, and the files themselves (a.bytes as served).
        void ServePatch(string servedA)
        {
            // One line per file: path|size|md5. a.bytes is listed with the length of what is
            // served but the hash of "new-a". A served "bad-a" has the right size (5), so only the
            // checksum catches it.
            string listed = "android/ui/a.bytes|" + servedA.Length + "|" + Md5("new-a") + "\nandroid/ui/b.bytes|5|" + Md5("old-b")
                + "\nandroid/ui/c.bytes|5|" + Md5("new-c") + "\n";
            string site = Path.Combine(root, "server");
            WriteFile(Path.Combine(site, "android", "ui", "a.bytes"), servedA);
            WriteFile(Path.Combine(site, "android", "ui", "c.bytes"), "new-c");
            // filelist.zip holds the single entry filelist.txt.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(site, "filelist.zip"), ZipArchiveMode.Create))
            using (StreamWriter w = new StreamWriter(zip.CreateEntry("filelist.txt").Open()))
                w.Write(listed);
            // Local list: a.bytes has an old hash and b.bytes matches the remote one, so only a
            // and c differ.
            WriteFile(Path.Combine(Application.streamingAssetsPath, "filelist.txt"),
                "android/ui/a.bytes|5|" + Md5("old-a") + "\nandroid/ui/b.bytes|5|" + Md5("old-b") + "\n");
            // Same major version as 1.2 but a later stamp (200 over 100), which leads to a patch
            // rather than the store.
            StartLauncher("{\"enableUpdate\": true, \"fileServerUrl\": \"$URL\"}", VersionXml("1.3", 200));
        }

        static string Md5(string text)
        {
            // Lowercase hex, 32 characters, the format both file lists use.
            byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        string Saved(string relative)
        {
            string path = Path.Combine(Application.persistentDataPath, relative);
            // Null for a missing file, so tests can assert that something was not installed.
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        [Fact]
        public void J4_PatchDownloadsChangedFilesAndInstallsTheVersionRecord()
        {
            ServePatch("new-a");
            Click("Frame");
            Assert.True(RealTime.RunUntil(() => Ui("Update/Start").activeSelf));
            // a.bytes and c.bytes are 5 bytes each: 10 bytes in all. b.bytes is skipped because
            // its hash matches.
            Assert.Equal("Download 10.00B?", StateText);

            Click("Update/Start");
            Assert.True(RealTime.RunUntil(() => completed == 1));
            Assert.Equal("Done", StateText);
            Assert.Equal("new-a", Saved("android/ui/a.bytes"));
            Assert.Equal("new-c", Saved("android/ui/c.bytes"));
            Assert.Null(Saved("android/ui/b.bytes"));
            // The new record is in place and the remote list is the local list now.
            Assert.Contains("TimeStamp=\"200\"", Saved("version.xml"));
            // No temporary record is left once the new version.xml is in place.
            Assert.Null(Saved("version.xml.tmp"));
            // The remote list replaced the local one, so c.bytes appears in it.
            Assert.Contains("android/ui/c.bytes|5|", Saved("filelist.txt"));
        }

        // Resumable downloads go into tmp/ and pick up from what an earlier run left there: a file
        // already whole counts as done, and a part is completed even though the server ignores
        // the range asked for and sends the whole file again.
        [Theory]
        [InlineData(Const.DownloaderEnum.Internal, "new-a")]
        [InlineData(Const.DownloaderEnum.Internal, "new")]
        [InlineData(Const.DownloaderEnum.BestHttp, "new")]
        public void J4_ResumedDownloadCompletesWithTheWholeFile(Const.DownloaderEnum downloader, string left)
        {
            Const.DownloadResumable = true;
            Const.DownloaderType = downloader;
            ServePatch("new-a");
            Click("Frame");
            Assert.True(RealTime.RunUntil(() => Ui("Update/Start").activeSelf));
            // Left in tmp/ after the Start button shows but before the click, so the download
            // finds it. "new-a" is the whole file; "new" is 3 of its 5 bytes.
            WriteFile(Path.Combine(Application.persistentDataPath, "tmp", "android", "ui", "a.bytes"), left);

            Click("Update/Start");
            // The launcher's state text is the failure message if the wait runs out.
            Assert.True(RealTime.RunUntil(() => completed == 1), StateText);
            Assert.Equal("new-a", Saved("android/ui/a.bytes"));
            Assert.Equal("new-c", Saved("android/ui/c.bytes"));
            Assert.Contains("TimeStamp=\"200\"", Saved("version.xml"));
        }

        // In minimal-package mode with update archives on, a remote record naming no archive has
        // nothing to unpack, and the update still completes.
        [Fact]
        public void J4_MinimalPackageWithoutUpdateArchiveCompletes()
        {
            // Both settings together select the update-archive step, which this remote record
            // gives nothing to unpack.
            Const.packageSizeMode = Const.PackageSizeMode.Minimal;
            Const.packageMinimalZipUpdateZip = true;
            ServePatch("new-a");
            Click("Frame");
            Assert.True(RealTime.RunUntil(() => Ui("Update/Start").activeSelf));

            Click("Update/Start");
            Assert.True(RealTime.RunUntil(() => completed == 1));
            Assert.Equal("new-a", Saved("android/ui/a.bytes"));
            Assert.Contains("TimeStamp=\"200\"", Saved("version.xml"));
        }

        [Fact]
        public void J4_CorruptedFileFailsTheChecksumAndInstallsNothing()
        {
            // Same length as listed, wrong content, so only the MD5 check rejects it.
            ServePatch("bad-a");
            Click("Frame");
            Assert.True(RealTime.RunUntil(() => Ui("Update/Start").activeSelf));
            Click("Update/Start");
            Assert.True(RealTime.RunUntil(() => StateText == "Bad file"));

            // Extra frames show that no completion and no install come later.
            StandInDriver.RunFrames(10);
            Assert.Equal(0, completed);
            Assert.Null(Saved("android/ui/a.bytes"));
            // Neither the new record nor its temporary copy is written after a failed check.
            Assert.Null(Saved("version.xml"));
            Assert.Null(Saved("version.xml.tmp"));
        }

        [Fact]
        public void J5_LoadsBundleWithDependencyCountsInstancesAndUnloads()
        {
            ResourceManager rm = StartResourceManager();
            // Names carry id so this bundle and its dependency are new to ResourceManager.
            string panel = "Panel" + id, dep = "atlas" + id + ".assetbundle";
            PackPanel(panel, dep);
            PackDependency(dep);

            List<GameObject> got = new List<GameObject>();
            Resource r1 = rm.LoadUI(panel, go => got.Add(go));
            // A second load of the same name, made before the first finishes, gets the same
            // Resource and its own callback.
            Resource r2 = rm.LoadUI(panel, go => got.Add(go));
            Assert.Same(r1, r2);
            // Waits at most 100 frames for both callbacks.
            Assert.True(StandInDriver.RunUntil(() => got.Count == 2, 100));

            // Two instances of the bundle's prefab, one reference each.
            Assert.NotSame(got[0], got[1]);
            Assert.NotNull(got[1].transform.Find("Title"));
            // One reference per instance handed out.
            Assert.Equal(2, r1.refCount);
            Assert.Equal(1f, r1.LoadProgress());

            // The true argument destroys the instance as it is released.
            rm.Unload(got[0], true);
            Assert.Equal(1, r1.refCount);
            rm.Unload(got[1], true);
            Assert.Equal(0, r1.refCount);
            // Unity destroys objects at the end of a frame; after that, Unity's equality reports
            // them as null.
            StandInDriver.Frame();
            Assert.True(got[0] == null && got[1] == null);

            // The last reference dropped the resource: the next load is a new one and loads again.
            Resource r3 = rm.LoadUI(panel, go => got.Add(go));
            // A separate Resource object shows the released one was not reused.
            Assert.NotSame(r1, r3);
            Assert.True(StandInDriver.RunUntil(() => got.Count == 3, 100));
            Assert.Equal(1, r3.refCount);
        }

        [Fact]
        public void J5_ResourceWaitsForEveryDependency()
        {
            ResourceManager rm = StartResourceManager();
            string panel = "Waiting" + id, present = "a" + id + ".assetbundle", missing = "b" + id + ".assetbundle";
            // The second dependency is listed in the manifest but never packed.
            PackPanel(panel, present, missing);
            PackDependency(present);

            int called = 0;
            Resource r = rm.LoadUI(panel, go => called++);
            // 30 frames give the present dependency and the main bundle time to load.
            StandInDriver.RunFrames(30);

            // One dependency never arrives, so the resource is not complete and nothing is made.
            Assert.Equal(0, called);
            Assert.False(r.loadCompleted);
        }

        // A main bundle that cannot be read still completes the load: the caller is called back,
        // with no prefab.
        [Fact]
        public void J5_UnreadableBundleCallsBackWithNothing()
        {
            ResourceManager rm = StartResourceManager();
            string name = "Broken" + id;
            // Plain text where a bundle is expected.
            WriteFile(Path.Combine(Android, "ui", name.ToLowerInvariant() + ".assetbundle"), "not a bundle");

            int called = 0;
            GameObject got = null;
            rm.LoadResourceGameObject(name, ResourceType.UI, ReleaseType.All, go => { called++; got = go; });
            Assert.True(StandInDriver.RunUntil(() => called == 1, 100));
            Assert.Null(got);
        }

        [Fact]
        public void J14_LuaCreatesPanelFromUiBundle()
        {
            lua = new LuaScriptMgr();
            lua.Start();
            StartResourceManager();
            new GameObject("GameManager");
            AppFacade.Instance.AddManager<SimpleFramework.PanelManager>("PanelManager");
            string panel = "Bag" + id;
            PackPanel(panel);

            // The Lua function stores the returned Resource and the created object in the globals
            // res, made and madeName, which later DoString calls read.
            LuaFunction create = (LuaFunction)lua.DoString(@"
                return function(name)
                    local panelMgr = SimpleFramework.LuaHelper.GetPanelManager()
                    res = panelMgr:CreatePanel(name, function(go) made = go; madeName = go.name end)
                end")[0];
            create.Call(panel);
            Assert.True(StandInDriver.RunUntil(() => lua.DoString("return made")[0] != null, 100));

            GameObject made = (GameObject)lua.DoString("return made")[0];
            // Unity names an instantiated copy after its prefab with "(Clone)" appended.
            Assert.Equal(panel + "(Clone)", lua.DoString("return madeName")[0]);
            Assert.NotNull(made.transform.Find("Title"));
            Assert.NotNull(made.GetComponent<LuaBehaviour>());
            Assert.NotNull(made.GetComponent<UIAutoScale>());
            Assert.NotNull(made.GetComponent<UIAutoFit>());
            // The single panel holds one reference.
            Assert.Equal(1, ((Resource)lua.DoString("return res")[0]).refCount);
        }

        [Fact]
        public void J14_LuaCreatesPanelByNameUnderTheGui()
        {
            lua = new LuaScriptMgr();
            lua.Start();
            // The framework's managers on their object, and the GUI root GameManager builds.
            new GameObject("GameManager");
            new GameObject("ResourceUpdater").AddComponent<ResourceUpdater>();
            AppFacade.Instance.AddManager<ResourceManager>("ResourceManager");
            AppFacade.Instance.AddManager<SimpleFramework.PanelManager>("PanelManager");
            GameObject gui = new GameObject("GUI");
            // GameManager.Instance is swapped by reflection through its setter; the old value is
            // restored in finally, even if an assertion fails.
            System.Reflection.PropertyInfo gmInstance = typeof(ZENVOVIO.GameManager).GetProperty("Instance");
            object oldGm = gmInstance.GetValue(null);
            GameObject gmGo = new GameObject("GameManagerStandIn");
            // Made inactive before AddComponent, so Unity does not run the new component's Awake
            // or Start; only InitGui is called on it.
            gmGo.SetActive(false);
            gmInstance.SetValue(null, gmGo.AddComponent<ZENVOVIO.GameManager>());
            ZENVOVIO.GameManager.Instance.InitGui();
            try
            {
                // The panel's bundle where the one-name overload reads it: the downloaded-files folder.
                string panel = "Shop" + id;
                string dir = Path.Combine(root, "src", panel);
                // The prefab is named <panel>Panel and has no children; that name is what the
                // panel is found by under GUI.
                WriteFile(Path.Combine(dir, panel + "Panel.prefab.json"), "{ \"name\": \"" + panel + "Panel\" }");
                // Packed at the top of the persistent folder, under the panel's lowercased name.
                Example.BundlePacker.PackFolder(dir, Path.Combine(Application.persistentDataPath, panel.ToLowerInvariant() + ".assetbundle"));

                ((LuaFunction)lua.DoString("return function(name) SimpleFramework.LuaHelper.GetPanelManager():CreatePanel(name) end")[0]).Call(panel);
                Assert.True(StandInDriver.RunUntil(() => gui.transform.Find(panel + "Panel") != null, 10));
                // One more frame before the components added to the new panel are checked.
                StandInDriver.Frame();
                GameObject made = gui.transform.Find(panel + "Panel").gameObject;
                Assert.NotNull(made.GetComponent<LuaBehaviour>());
                Assert.NotNull(made.GetComponent<UIAutoFit>());
            }
            finally
            {
                gmInstance.SetValue(null, oldGm);
            }
        }

        [Fact]
        public void J7_ConfigBundleGivesCsvAsLuaTablesJsonAndText()
        {
            lua = new LuaScriptMgr();
            lua.Start();
            StartResourceManager();
            new GameObject("Managers").AddComponent<ConfigLoader>();
            string dir = Path.Combine(root, "Config", "boot" + id);
            string name = "boot" + id;
            // The __types column makes lvl an integer. In row 1, "x" does not parse, so lvl is
            // nil. The row with an empty id is dropped. The quoted name keeps its comma.
            WriteFile(Path.Combine(dir, "items.csv"),
                "id,name,lvl,__types:lvl-int\r\n1,\"Sword, long\",x,\r\n,skipped,1,\r\n2,Shield,7,\r\n");
            // Starts with a byte order mark, which the JSON loader has to get past.
            WriteFile(Path.Combine(dir, "shop.json"), "\uFEFF{\"price\": 5, \"tags\": [\"a\"]}");
            WriteFile(Path.Combine(dir, "readme.txt"), "hello");
            // The whole Config folder goes into one config.assetbundle.
            Example.BundlePacker.PackConfig(Path.Combine(root, "Config"), Path.Combine(Android, "config.assetbundle"));

            bool loaded = false;
            ConfigLoader.Init(() => loaded = true);
            Assert.True(StandInDriver.RunUntil(() => loaded, 100));

            LuaTable items = null;
            // The assertion right after each load call needs the callback to have run by the time
            // the call returns.
            ConfigLoader.Instance.LoadCSVFileInLua(name + ".items", t => items = t);
            LuaFunction check = (LuaFunction)lua.DoString(
                "return function(t) return #t, t[1].id, t[1].name, t[1].lvl == nil, t[2].name, t[2].lvl end")[0];
            // Lua numbers come back as doubles: two rows, id 1, and lvl 7 from "7".
            Assert.Equal(new object[] { 2.0, 1.0, "Sword, long", true, "Shield", 7.0 }, check.Call(items));

            JsonObject shop = null;
            ConfigLoader.Instance.LoadJsonFile(name + ".shop", (JsonObject o) => shop = o);
            // Converted because the parsed number's type is not fixed.
            Assert.Equal(5L, Convert.ToInt64(shop["price"]));
            JsonArray rows = null;
            ConfigLoader.Instance.LoadCSVFileInJson(name + ".items", a => rows = a);
            // Index 1 is Shield because the row without an id was dropped here too.
            Assert.Equal("Shield", ((JsonObject)rows[1])["name"]);
            string text = null;
            ConfigLoader.Instance.LoadTxtFile(name + ".readme", s => text = s);
            Assert.Equal("hello", text);

            // Missing files: empty text, no Lua table.
            ConfigLoader.Instance.LoadTxtFile(name + ".none", s => text = s);
            // A missing text file yields an empty string, not null; a missing CSV yields no Lua
            // table.
            Assert.Equal(string.Empty, text);
            ConfigLoader.Instance.LoadCSVFileInLua(name + ".none", t => items = t);
            Assert.Null(items);
        }
    }
}
