/*
 * Checks, downloads and applies resource updates for a Unity launcher, going by build version
 * files and file lists. A caller first loads the local version file with StartGetBuildVersion,
 * then compares it with the remote one through StartCheckBuildVersion. It then builds the pending
 * file list with InitUpdateInfos and downloads it with StartUpdate. Downloading runs in batches of
 * up to ten files, then checks MD5s on a worker thread, fetches the version file last into a
 * temporary path, and in minimal package mode unpacks an update archive on another thread.
 * Progress is shared through static counters and flags that worker threads and the coroutines both
 * read and write.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using SimpleFramework;
using System.Threading;
using BestHTTP;

/// <summary>
/// version updater
/// </summary>
public class ResourceUpdater : MonoBehaviour
{
	#region Public Variables
	/// <summary>
	/// When false, CheckBuildVersion reports IsLatestVersion without fetching anything remote.
	/// </summary>
	public bool enableCheckVersion;

	public string remoteUrl;
	public string RemoteMainVersion;
	public string CurrentMainVersion;

	/// <summary>
	/// Set to ExtractResource while the update archive is unpacked and to Completed after it, so
	/// progress callbacks can tell which phase is running.
	/// </summary>
	public UpdateState updateState;
	/// <summary>
	/// Results passed to the callback of StartCheckBuildVersion; DoVersionChecking produces every
	/// value except LocalVersionFileNotFound and RemoteVersionFileNotAvailable.
	/// </summary>
	public enum VersionCheckingResult
	{
		UnknownError,
		LocalVersionFileNotFound,
		RemoteVersionFileNotAvailable,
		IsLatestVersion,
		HasNewPatch,
		HasNewMainVersion,
	}

	static string _streamingPath;
	static string _savePath;
	/// <summary>
	/// Download counters shared by the coroutines and the downloader callbacks; InitUpdateInfosCO
	/// resets them, and totalCount includes the version file entry, which is downloaded last.
	/// </summary>
	public static int totalCount = 0;
	public static int completedCount = 0;
	public static int downloadingCount = 0;
	public static long totalSize = 0;
	public static long completedSize = 0;
	public static long updateZipFileLength = 0;
	UpdateFileCell updateVersionFileItem;
	static ResourceUpdater instance;

	/// <summary>
	/// Flags polled by DownLoadFiles while worker threads run; the MD5 thread sets isAllMD5CheckOK
	/// and allDownloadedFilesMD5Checked, and the unzip thread sets extractFinished.
	/// </summary>
	public static bool isDownloadCompleted = false;
	public static bool isAllMD5CheckOK = true;
	public static bool extractFinished = false;
	public static bool allDownloadedFilesMD5Checked = false;
	/// <summary>
	/// One-element arrays, so the unzip routine on the worker thread can write progress into
	/// storage that other code reads by reference.
	/// </summary>
	public static int[] extractProgress = new int[1];
	public static int[] extractProc = new int[1];
	public static bool dbg = true;

	/// <summary>
	/// Loaded once by GetBuildVersion and reused after that; DoVersionChecking needs it and
	/// remoteVersionFile both loaded, or it returns UnknownError.
	/// </summary>
	public BuildVersionFile localVersionFile;
	public BuildVersionFile localStreamingVersionFile;
	public BuildVersionFile remoteVersionFile;

	/// <summary>
	/// Filled by InitUpdateInfosCO and consumed by StartUpdate, so InitUpdateInfos must finish
	/// before StartUpdate is called.
	/// </summary>
	List<UpdateFileCell> updateList = new List<UpdateFileCell>();
	/// <summary>
	/// Starts true. GetBuildVersion overwrites it only when both version files carry a TimeStamp,
	/// and DownLoadFiles clears it once every MD5 check passes.
	/// </summary>
	public bool streamingVersionNewer = true;
	#endregion

	#region properties
	/// <summary>
	/// Lazily cached, but Awake sets both cached paths directly, so after Awake these getters only
	/// return the stored values.
	/// </summary>
	public static string streamingPath
	{
		get
		{
			if (string.IsNullOrEmpty(_streamingPath))
			{
				_streamingPath = Application.streamingAssetsPath;
			}
			return _streamingPath;
		}
	}

	public static string savePath
	{
		get
		{
			if (string.IsNullOrEmpty(_savePath))
			{
				_savePath = Application.persistentDataPath;
			}
			return _savePath;
		}
	}

	/// <summary>
	/// Throws until Awake has run on some instance; the last instance to wake replaces any earlier
	/// one.
	/// </summary>
	public static ResourceUpdater Instance
	{
		get
		{
			if (instance != null)
			{
				return instance;
			}
			else
			{
				throw new Exception("ResourceUpdater is not ready");
			}
		}
	}
	#endregion

	void Awake()
	{
		instance = this;
		_savePath = Application.persistentDataPath;
		_streamingPath = Application.streamingAssetsPath;
	}

	public void SetRemoteUrl(string remoteUrl)
	{
		this.remoteUrl = remoteUrl;
	}

	/// <summary>
	/// The callback is invoked once from the coroutine, possibly in the same frame when checking is
	/// disabled.
	/// </summary>
	public void StartCheckBuildVersion(Action<VersionCheckingResult> resultNotify)
	{
		StartCoroutine(CheckBuildVersion(resultNotify));
	}

	/// <summary>
	/// Decides the update kind by comparing only the major part of MainVersion, then the package
	/// mode, then build time stamps. Any exception, such as a missing MainVersion key or a null
	/// version file, is logged and returned as UnknownError.
	/// </summary>
	VersionCheckingResult DoVersionChecking()
	{
		try
		{
			// A missing TimeStamp key counts as 0, so a remote file without one never looks newer
			// than a local build.
			long localBuildTimeStamp = 0;
			if (localVersionFile.info.ContainsKey("TimeStamp"))
				localBuildTimeStamp = Convert.ToInt64(localVersionFile.info["TimeStamp"]);

			long remoteBuildTimeStamp = 0;
			if (remoteVersionFile.info.ContainsKey("TimeStamp"))
				remoteBuildTimeStamp = Convert.ToInt64(remoteVersionFile.info["TimeStamp"]);

			// compare main version first
			CurrentMainVersion = (string)localVersionFile.info["MainVersion"];
			RemoteMainVersion = (string)remoteVersionFile.info["MainVersion"];
			// Only the text before the first dot is compared: local "2.3.1" against remote "3.0.0"
			// gives HasNewMainVersion, while "2.3.1" against "2.9.0" falls through to the later
			// checks.
			var localMainVersionParts = CurrentMainVersion.Split('.');
			var localVersionMajor = localMainVersionParts[0];
			var remoteMainVersionParts = RemoteMainVersion.Split('.');
			var remoteVersionMajor = remoteMainVersionParts[0];
			if (localVersionMajor != remoteVersionMajor)
			{
				UILauncher.Log("Main version mismatch: local {0} != latest {1}", CurrentMainVersion, RemoteMainVersion);
				return VersionCheckingResult.HasNewMainVersion;
			}

			// minimal update version check
			if (localVersionFile.info.ContainsKey("PackageMode")
				&& localVersionFile.info["PackageMode"].ToString() == Const.PackageSizeMode.Minimal.ToString())
			{
				// A local minimal package always reports a patch, whatever the time stamps say,
				// and sets the global mode flags that AnalyzeList and the download path read
				// later.
				UILauncher.Log("updating checking: localBuildTimeStamp={0},remoteBuildTimeStamp={1}, PackageMode Minimal", localBuildTimeStamp, remoteBuildTimeStamp);
				Const.packageSizeMode = Const.PackageSizeMode.Minimal;
				if (localVersionFile.info.ContainsKey("MinimalUI"))
				{
					Const.minimalUI = true;
				}
				return VersionCheckingResult.HasNewPatch;
			}

			// normal update version check
			UILauncher.Log("updating checking: localBuildTimeStamp={0},remoteBuildTimeStamp={1}", localBuildTimeStamp, remoteBuildTimeStamp);
			// Example: local stamp 100 and remote 120 give HasNewPatch; equal stamps give
			// IsLatestVersion.
			if (localBuildTimeStamp < remoteBuildTimeStamp)
			{
				return VersionCheckingResult.HasNewPatch;
			}
			else
			{
				return VersionCheckingResult.IsLatestVersion;
			}
		}
		catch (Exception ex)
		{
			DebugEx.LogError(ex);
			DebugEx.LogWarning("check version failed");
			return VersionCheckingResult.UnknownError;
		}
	}

	/// <summary>
	/// Loads the remote version file from remoteUrl, so SetRemoteUrl or the inspector value must be
	/// set before it starts.
	/// </summary>
	IEnumerator CheckBuildVersion(Action<VersionCheckingResult> resultNotify)
	{
		if(!enableCheckVersion)
		{
            resultNotify(VersionCheckingResult.IsLatestVersion);
			yield break;
		} 

		remoteVersionFile = new BuildVersionFile(Const.UpdateVersionFile, false, remoteUrl);
		yield return StartCoroutine(remoteVersionFile);
		if (!remoteVersionFile.exist)
		{
			UILauncher.Log("{0} not contains file {1}", remoteUrl, Const.UpdateVersionFile);
			resultNotify(VersionCheckingResult.RemoteVersionFileNotAvailable);
			yield break;
		}

		// HasNewPatch is the only result not matched by the first two branches, so the value
		// passed on is the same as the result in every case.
		VersionCheckingResult result = DoVersionChecking();
		if(result == VersionCheckingResult.HasNewMainVersion)
		{
			resultNotify(result);
		}
		else if(result == VersionCheckingResult.IsLatestVersion 
			|| result == VersionCheckingResult.UnknownError)
		{
			resultNotify(result);
		}
		else
		{
			resultNotify(VersionCheckingResult.HasNewPatch);
		}
	}

	/// <summary>
	/// Moves a finished temporary version file into place before the local version file is read, so
	/// a download completed in an earlier run counts as installed.
	/// </summary>
	public void StartGetBuildVersion(Action<JsonObject, JsonObject> func)
	{
		HandleVersionXmlFile();
		StartCoroutine(GetBuildVersion(func));
	}

	IEnumerator GetBuildVersion(Action<JsonObject, JsonObject> func)
	{
		// Both files are cached after the first run, so later calls answer at once with the same
		// objects.
		if (localVersionFile != null)
		{
			func(localVersionFile.info, localStreamingVersionFile.info);
			yield break;
		}

		localVersionFile = new BuildVersionFile(Const.UpdateVersionFile, true, null);
		yield return StartCoroutine(localVersionFile);

		// When the version file came from persistent data, the copy shipped in streaming assets is
		// also loaded for comparison; otherwise both fields refer to the same object and the time
		// stamps compare equal.
		if (localVersionFile.versionFilePathType == BuildVersionFile.BuildVersionFilePathType.PersistentDataPath)
		{
			string loadPath = Path.Combine(streamingPath, Const.UpdateVersionFile);
			localStreamingVersionFile = new BuildVersionFile(loadPath);
			yield return StartCoroutine(localStreamingVersionFile);
			localStreamingVersionFile.versionFilePathType = BuildVersionFile.BuildVersionFilePathType.StreamingPath;
		}
		else
		{
            localStreamingVersionFile = localVersionFile;
		}

		bool streamingVersionNewerOrEqual = false;
		// Example: streaming stamp 200 against persistent stamp 150 sets streamingVersionNewer to
		// true. If either stamp is missing, the field keeps its earlier value, which is true until
		// a download finishes.
		if (localStreamingVersionFile.info.ContainsKey("TimeStamp") 
			&& localVersionFile.info.ContainsKey("TimeStamp"))
		{
			long streamingTimeStamp = Convert.ToInt64(localStreamingVersionFile.info["TimeStamp"]);
			long localTimeStamp = Convert.ToInt64(localVersionFile.info["TimeStamp"]);
			streamingVersionNewer = streamingTimeStamp > localTimeStamp;
			streamingVersionNewerOrEqual = streamingTimeStamp >= localTimeStamp;
		}

		// A newer shipped build wins: its version file is used and all persistent data is deleted,
		// so downloaded files from an older build are not mixed with it.
		if (streamingVersionNewer)
		{
			localVersionFile = localStreamingVersionFile;

			UtilEx.ClearDirectory(Application.persistentDataPath);
			DebugEx.Log("----- GetBuildVersion UtilEx.ClearDirectory as streamingVersionNewer is true");
		}

		func(localVersionFile.info, localStreamingVersionFile.info);
	}

	/// <summary>
	/// Downloads whatever InitUpdateInfos put in updateList; progress is called repeatedly and
	/// detail once per progress report of a file.
	/// </summary>
	public void StartUpdate(Action progress, Action<WWWFile> detail)
	{
		StartCoroutine(BuildUpdateList(progress, detail));
	}

	public void InitUpdateInfos(Action cb)
	{
		StartCoroutine(InitUpdateInfosCO(cb));
	}

	/// <summary>
	/// Builds the download list by comparing local and remote file lists: the common list, then the
	/// scene list, then numbered storey lists until one is missing remotely. Each remote list that
	/// exists is remembered in updateZipFiles for OnUpdateCompleted to unpack.
	/// </summary>
	IEnumerator InitUpdateInfosCO(Action cb)
	{
		List<UpdateFileCell> list = new List<UpdateFileCell>();
		UpdateFileList commonListLocal = null;
		//read local list
		var startTime = Time.realtimeSinceStartup;

		//read local list txt
		var startTimeTxtFilelist = Time.realtimeSinceStartup;
		commonListLocal = new UpdateFileList(Const.UpdateFilelistTxtFile, true, remoteUrl);
		yield return StartCoroutine(commonListLocal);
		DebugEx.LogFormatted("----- ResourceUpdater InitUpdateInfosCO, read local list txt cost time：{0}s", Time.realtimeSinceStartup - startTimeTxtFilelist);

		UpdateFileList commonListRemote = null;

		//read remote ziplist
		var startTimeReadRemoteListZip = Time.realtimeSinceStartup;
		commonListRemote = new UpdateFileList(Const.UpdateFilelistFileZip, false, remoteUrl);
		commonListRemote.isZipFile = true;
		commonListRemote.zipFileEntry = Const.UpdateFilelistTxtFile;

		// In minimal mode with zip updates, the update archive described by the remote version
		// file is added as one more remote entry, so it goes through the same comparison and MD5
		// check as other files.
		if(Const.packageSizeMode == Const.PackageSizeMode.Minimal && Const.packageMinimalZipUpdateZip
			&& remoteVersionFile.info.ContainsKey("UpdateZipName"))
		{
			var updateZipPath = "android";
			UpdateFileCell updateZipFileCell = new UpdateFileCell(updateZipPath, remoteVersionFile.info["UpdateZipName"].ToString(), Convert.ToInt64(remoteVersionFile.info["UpdateZipLen"]), remoteVersionFile.info["UpdateZipMD5"].ToString(), string.Empty, 0);
			commonListRemote.list.Add(updateZipFileCell);
		}

		yield return StartCoroutine(commonListRemote);
		if (commonListRemote.exist) updateZipFiles.Add(commonListRemote);
		DebugEx.LogFormatted("----- ResourceUpdater InitUpdateInfosCO, read remote ziplist cost time：{0}s", Time.realtimeSinceStartup - startTimeReadRemoteListZip);

		//compare with local filelist
		var startTimeAnalyzeCommonFiles = Time.realtimeSinceStartup;
		// The fourth argument is not read by AnalyzeList; only the two lists decide what is added.
		AnalyzeList(list, commonListLocal.list, commonListRemote.list, Const.UpdateFilelistFile);
		DebugEx.LogFormatted("----- ResourceUpdater InitUpdateInfosCO, cost time analyze common files：{0}s", Time.realtimeSinceStartup - startTimeAnalyzeCommonFiles);

		DebugEx.LogFormatted("----- ResourceUpdater InitUpdateInfosCO, cost time exclude scenes：{0}s", Time.realtimeSinceStartup - startTime);

		//read scenes list
		bool analyzeScenes = true;

		// With the minimal zip update, scene and storey lists are skipped entirely.
		if (Const.packageSizeMode == Const.PackageSizeMode.Minimal && Const.packageMinimalZipUpdateZip)
		{
			analyzeScenes = false;
		}

		if (analyzeScenes)
		{
			string platformSceneFolder = "android";
			string sceneFilelistConfig = "scene.xml";
			string sceneVersionPath = ResourcePathUtil.CombinePath(platformSceneFolder, "scenes", sceneFilelistConfig);
			sceneFilelistConfig = "scene.txt";
			sceneVersionPath = ResourcePathUtil.CombinePath(platformSceneFolder, "scenes", sceneFilelistConfig);
			var storeyCommonListLocal = new UpdateFileList(sceneVersionPath, true, remoteUrl);
			yield return StartCoroutine(storeyCommonListLocal);

			// remote
			var fileEntry = "scene.txt";
            sceneFilelistConfig = "scene.zip";
			sceneVersionPath = ResourcePathUtil.CombinePath(platformSceneFolder, "scenes", sceneFilelistConfig);
			var storeyCommonListRemote = new UpdateFileList(sceneVersionPath, false, remoteUrl);
			storeyCommonListRemote.isZipFile = true;
			storeyCommonListRemote.zipFileEntry = fileEntry;
			yield return StartCoroutine(storeyCommonListRemote);
			if (storeyCommonListRemote.exist) updateZipFiles.Add(storeyCommonListRemote);

			AnalyzeList(list, storeyCommonListLocal.list, storeyCommonListRemote.list, sceneVersionPath);
			// Storeys are probed as storey1, storey2 and so on; the first index whose remote zip
			// does not exist ends the loop, and maxStoreyIndex keeps the last index that did.
			int index = 0;
			while (true)
			{
				index++;

				// local
				var storeyX = string.Format("storey{0}", index);
				var storeyXml = string.Format("storey{0}.xml", index).ToLower();
				storeyXml = string.Format("storey{0}.txt", index).ToLower();
				var fname = ResourcePathUtil.CombinePath(platformSceneFolder, "scenes", storeyX, storeyXml);
				var storeyListLocal = new UpdateFileList(fname, true, remoteUrl);
				yield return StartCoroutine(storeyListLocal);

				// remote 
				var storeyFileEntry = string.Format("storey{0}.txt", index);
				storeyXml = string.Format("storey{0}.zip", index);
				fname = ResourcePathUtil.CombinePath(platformSceneFolder, "scenes", storeyX, storeyXml);
				var storeyListRemote = new UpdateFileList(fname, false, remoteUrl);
				storeyListRemote.isZipFile = true;
				storeyListRemote.zipFileEntry = storeyFileEntry;
				yield return StartCoroutine(storeyListRemote);

				if (!storeyListRemote.exist)
				{
					break;
				}

				updateZipFiles.Add(storeyListRemote);
				AnalyzeList(list, storeyListLocal.list, storeyListRemote.list, fname);
				maxStoreyIndex = index;
			}
		}

		// exclude the updated file
		var verFile = new UpdateFileCell(null, Const.UpdateVersionFile, 0, string.Empty, string.Empty, 0);
		// The version file is appended last so it is counted in totalCount and removed from the
		// local list, but DownLoadFiles holds it back until all other files pass their MD5 check.
		list.Add(verFile);
		// Pending files are removed from the saved local list before downloading, so if the update
		// is cut short they have no local entry and AnalyzeList selects them again on the next
		// run.
		for (int i = 0; i < list.Count; i++)
		{
			commonListLocal.DeleteItem(list[i]);
		}

		//new files list: txt file and version file
		commonListLocal.SaveLocal();

		// Example: three files of 1024, 2048 and 0 bytes give totalCount 3 and totalSize 3072,
		// logged as 3k.
		totalCount = list.Count;
		completedCount = 0;
		totalSize = 0;
		foreach (var fc in list)
		{
			totalSize += fc.len;
		}
		completedSize = 0;
		if (dbg)
		{
			DebugEx.LogFormatted("total len:{0}k, {1} files", totalSize >> 10, list.Count);
		}

		//start to update
		updateList = list;

		DebugEx.LogFormatted("----- ResourceUpdater InitUpdateInfosCO, total cost time：{0}s", Time.realtimeSinceStartup - startTime);
		UILauncher.Log("ResourceUpdater InitUpdateInfosCO, total cost time：{0}s", Time.realtimeSinceStartup - startTime);

		cb();
	}

	/// <summary>
	/// Appends to list every remote entry that must be downloaded and returns whether any was
	/// added. An entry is needed when no local entry has the same fname or the MD5s differ; a local
	/// entry with a matching MD5 is skipped.
	/// </summary>
	bool AnalyzeList(List<UpdateFileCell> list, List<UpdateFileCell> localFiles, List<UpdateFileCell> remoteFiles, string currentVersionFile)
	{
		string androidPath = "android";
		string characterPath = ResourcePathUtil.CombinePath(androidPath, "character");
		string effectPath = ResourcePathUtil.CombinePath(androidPath, "effect");
		string fmodPath = ResourcePathUtil.CombinePath(androidPath, "fmod");
		string uiPath = ResourcePathUtil.CombinePath(androidPath, "ui");

		characterPath = characterPath.Replace('\\', '/');
		effectPath = effectPath.Replace('\\', '/');
		fmodPath = fmodPath.Replace('\\', '/');
		uiPath = uiPath.Replace('\\', '/');
		DebugEx.LogFormatted("----- ResourceUpdater AnalyzeList characterPath：{0}, effectPath：{1}, fmodPath：{2}, uiPath：{3}, Const.packageSizeMode:{4}, Const.packageMinimalZipUpdateZip:{5}, Const.minimalUI:{6}",
			characterPath,
			effectPath,
			fmodPath,
			uiPath,
			Const.packageSizeMode,
			Const.packageMinimalZipUpdateZip,
			Const.minimalUI);

		bool addedFiles = false;
		foreach (var remoteFile in remoteFiles)
		{
			// Entries whose path would resolve outside the persistent data folder are dropped
			// before any other test.
			if (!IsInsideSavePath(remoteFile.ResourcePath))
			{
				DebugEx.LogWarning("skip update file outside save path: " + remoteFile.ResourcePath);
				continue;
			}
			// In minimal zip mode, entries whose fname contains the character, effect or fmod
			// folder are skipped, and the ui folder too when minimalUI is set; these are substring
			// tests, so "android/ui/a.ab" matches the ui path.
			if (Const.packageSizeMode == Const.PackageSizeMode.Minimal)
			{
				if (Const.packageMinimalZipUpdateZip)
				{
					// add path filter
					if (remoteFile.fname.Contains(characterPath)
						|| remoteFile.fname.Contains(effectPath)
						|| remoteFile.fname.Contains(fmodPath))
					{
						continue;
					}
					else if (Const.minimalUI && remoteFile.fname.Contains(uiPath))
					{
						continue;
					}
				}
			}
			//update cell
			var localFile = localFiles.Find(item => item.fname == remoteFile.fname);
			if (localFile != null && localFile.md5.Equals(remoteFile.md5))
			{
				continue;
			}
			addedFiles = true;
			list.Add(remoteFile);
			DebugEx.LogFormatted("==>> need update file local:{0} |||| remote:{1}", localFile, remoteFile);
		}

		return addedFiles;
	}

	/// <summary>
	/// Returns true only when savePath joined with the relative path resolves inside savePath. The
	/// root gets a trailing separator, so a sibling folder whose name merely starts with the same
	/// text does not match; "../x" resolves outside and is rejected, and an empty path is rejected
	/// at once.
	/// </summary>
	static bool IsInsideSavePath(string relativePath)
	{
		if (string.IsNullOrEmpty(relativePath))
		{
			return false;
		}
		string root = Path.GetFullPath(savePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string full = Path.GetFullPath(ResourcePathUtil.CheckLocalPathSeparator(Path.Combine(savePath, relativePath)));
		return full.StartsWith(root, StringComparison.Ordinal);
	}

	/// <summary>
	/// Wraps DownLoadFiles over the list prepared by InitUpdateInfosCO.
	/// </summary>
	IEnumerator BuildUpdateList(Action totalProgress, Action<WWWFile> detailProgress)
	{
		yield return StartCoroutine(DownLoadFiles(updateList, totalProgress, detailProgress));
		if (dbg)
		{
			DebugEx.Log("update completed");
		}
	}

	/// <summary>
	/// Batch size used both by WaitDownloading and by the reset in the completion callback.
	/// </summary>
	static int MAX_DOWNLOADINGCOUNT = 10;
	List<UpdateFileCell> zipFiles = new List<UpdateFileCell>();
	List<UpdateFileList> updateZipFiles = new List<UpdateFileList>();
	static int maxStoreyIndex = 0;

	/// <summary>
	/// Downloads every listed file except the version file, waits for all of them, moves resumable
	/// files out of the tmp folder, checks MD5s, then downloads the version file to a .tmp path. In
	/// minimal zip mode it then waits for the archive to unpack before marking the update complete.
	/// </summary>
	IEnumerator DownLoadFiles(List<UpdateFileCell> list, Action progress, Action<WWWFile> detail)
	{		
		// With threaded downloading enabled, this coroutine returns at once and downloads nothing.
		if(Const.ThreadDownloading)
		{
			if (dbg)
			{
				DebugEx.Log("download completed");
			}
			yield break;
		}

		// The connection limit per server is raised to 10 during the update and set to 4 once it
		// completes.
		if (Const.DownloaderType == Const.DownloaderEnum.BestHttp)
		{
			BestHTTP.HTTPManager.MaxConnectionPerServer = 10;
        }

		// With nothing to download, progress is reported once and no completion flag is set.
		if (totalCount <= 0)
		{
			progress();
			yield break;
		}
		if (progress != null)
		{
			progress();
		}
		// completedSize is read from a total shared by all WWWFile downloads, not summed here per
		// file.
		Action<WWWFile> downloadProgress = delegate (WWWFile wwwFile)
		{
			completedSize = WWWFile.totalReadSize;
			if (progress != null)
			{
				progress();
			}
			if (detail != null)
			{
				detail(wwwFile);
			}
		};

		var waitDownloading = new WaitDownloading() { };

		// Downloaders call this from their worker threads, so the count goes up atomically.
		Action downloadFinished = delegate 
		{
			Interlocked.Increment(ref completedCount);
			if (progress != null)
			{
				progress();
			}
			if (dbg)
			{
				DebugEx.LogFormatted("DownLoadFiles progress:{0}/{1}", completedCount, totalCount);
			}
			// Resets the batch counter each time ten more files finish, which lets WaitDownloading
			// release the loop; example: after ten starts the loop waits until completedCount
			// reaches 10, then starts the next ten.
			if (completedCount % MAX_DOWNLOADINGCOUNT == 0)
			{
				downloadingCount = 0;
			}
		};

		for (int i = 0; i < list.Count; i++)
		{
			// Archive entries are collected by name only; nothing in this class reads zipFiles
			// after that.
			if(list[i].fname.Contains(".zip"))
			{
				zipFiles.Add(list[i]);
			}

			var fileItem = list[i];
			var rfpath = fileItem.ResourcePath;
			var url = UtilEx.CombineUrl(remoteUrl, rfpath);
			url = UtilEx.GetTimeStampUrlFormat(url);
			var fpath = Path.Combine(savePath, rfpath);
			// In resumable mode, files other than the version file and the update archive are
			// written under savePath/tmp and copied into place only after every file in the batch
			// finishes.
			if(Const.DownloadResumable && fileItem.fname != Const.UpdateVersionFile && fileItem.fname != Const.ElitePackageUpdateZipFile)
			{
				rfpath = Path.Combine("tmp", rfpath);
				fpath = Path.Combine(savePath, rfpath);
			}
			fpath = ResourcePathUtil.CheckLocalPathSeparator(fpath);
			var dir = Path.GetDirectoryName(fpath);
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			if (dbg)
			{
				DebugEx.Log("start download file:" + url + ",fpath:" + fpath);
			}
			// The version file entry is only remembered here; it starts no download and does not
			// raise downloadingCount.
			if (fileItem.fname == Const.UpdateVersionFile)
			{
				updateVersionFileItem = fileItem;
			}
			else
			{
				// The count is raised before the WWWFile is made, so the wait below holds the loop
				// once this is the tenth file of the batch.
				downloadingCount++;
				WWWFile curLoadingFile = new WWWFile(url, fileItem.len, fpath, downloadProgress, downloadFinished);
				yield return StartCoroutine(waitDownloading);
				DebugEx.LogFormatted("DownLoadFiles here downloadingCount:{0}, i:{1}", downloadingCount, i);
			}
		}
		// Waits for every file but the version file, whose completion is counted later.
		while (completedCount < (totalCount - 1))
		{
			yield return 0;
		}

		if (Const.DownloadResumable)
		{
			string tmpSavePath = Path.Combine(savePath, "tmp");
			tmpSavePath = ResourcePathUtil.CheckLocalPathSeparator(tmpSavePath);
			if (Directory.Exists(tmpSavePath))
			{
				Util.CopyDirectory(tmpSavePath, savePath, true, true);
				Directory.Delete(tmpSavePath, true);
			}
		}

		yield return new WaitForSeconds(0.5f);
		// Runs the MD5 check on a worker thread and polls its flag each frame.
		HandleUpdateFilesMD5Check(list, remoteUrl);
		while(!allDownloadedFilesMD5Checked)
		{
			yield return 0;
		}

		DebugEx.Log("----- DownLoadFiles isAllMD5CheckOK:" + isAllMD5CheckOK);
		// On a mismatch the persistent version file is deleted and the coroutine ends without
		// setting isDownloadCompleted or Completed.
		if(!isAllMD5CheckOK)
		{
			if (progress != null)
			{
				progress();
			}
			string fpath = Path.Combine(savePath, Const.UpdateVersionFile);
			File.Delete(fpath);
			yield break;
		}

		// The version file is downloaded only after every other file is verified, to a .tmp path
		// that HandleVersionXmlFile later moves into place.
		streamingVersionNewer = false;
		{
			var rfpath = updateVersionFileItem.ResourcePath;
			var url = UtilEx.CombineUrl(remoteUrl, rfpath);
			var fpath = Path.Combine(savePath, rfpath);
			fpath += ".tmp";
			fpath = ResourcePathUtil.CheckLocalPathSeparator(fpath);
			var dir = Path.GetDirectoryName(fpath);
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}

			WWWFile updateVersionFile = new WWWFile(url, updateVersionFileItem.len, fpath, downloadProgress, downloadFinished);
		}

		// The last completion is the version file's, bringing completedCount to totalCount.
		while (completedCount < totalCount)
		{
			yield return 0;
		}

		if (completedCount == totalCount)
		{
			if (Const.packageSizeMode == Const.PackageSizeMode.Minimal
				&& Const.packageMinimalZipUpdateZip)
			{
				if (updateState != UpdateState.ExtractResource)
				{
                    updateState = UpdateState.ExtractResource;
                    if (progress != null)
                    {
                        progress();
                    }
				}
                
				// The archive is unpacked on a worker thread that sets extractFinished when it
				// ends, whether or not the archive exists or unpacking succeeds.
				HandleUpdateZip();
				while (!extractFinished)
				{
					yield return 0;
				}
			}

			//all completed:maybe some zip file md5 new md5 not equls uncomplete
			isDownloadCompleted = true;
			// Past unpacking: a late progress call must not take the launcher back to it.
			updateState = UpdateState.Completed;

			if (Const.DownloaderType == Const.DownloaderEnum.BestHttp)
			{
				BestHTTP.HTTPManager.MaxConnectionPerServer = 4;
			}

			DebugEx.LogFormatted("----- DownLoadFiles isDownloadCompleted:{0}", isDownloadCompleted);
			if (progress != null)
			{
				progress();
			}
		}

		if (dbg)
		{
			DebugEx.Log("download completed");
		}
	}

	#region update ziplist
	/// <summary>
	/// Reports whether the update archive is still at savePath/android, that is, whether it has not
	/// yet been unpacked and deleted.
	/// </summary>
	public bool CheckUpdateZip()
	{
		var androidPath = "android";
		string updateZipDllPath = ResourcePathUtil.CombinePath(savePath, androidPath, Const.ElitePackageUpdateZipFile);
		bool exist = File.Exists(updateZipDllPath);
		return exist;
	}

	/// <summary>
	/// On a worker thread, hashes each listed file that has an MD5 at its final path under
	/// savePath. The first mismatch deletes that file, clears isAllMD5CheckOK and stops the scan,
	/// and allDownloadedFilesMD5Checked is set in either case.
	/// </summary>
	static void HandleUpdateFilesMD5Check(List<UpdateFileCell> list, string _remoteUrl)
	{
		Thread HandleUpdateFilesMD5CheckThread = new Thread(() =>
		{
			for (int i = 0; i < list.Count; i++)
			{
				var fileItem = list[i];
				var rfpath = fileItem.ResourcePath;;
				var fpath = Path.Combine(savePath, rfpath);
				fpath = ResourcePathUtil.CheckLocalPathSeparator(fpath);
				if (!string.IsNullOrEmpty(fileItem.md5))
				{
					var md5 = UtilEx.MD5File(fpath);
					if(md5 != fileItem.md5)
					{
						DebugEx.LogFormatted("----- DownLoadFiles md5check failed fpathCheck:：{0}", fpath);
						UILauncher.Log(string.Format("----- DownLoadFiles md5check failed fpathCheck:：{0}", fpath));
						File.Delete(fpath);
						isAllMD5CheckOK = false;
						break;
					}
				}
			}

			allDownloadedFilesMD5Checked = true;
		});

		HandleUpdateFilesMD5CheckThread.IsBackground = true;
		HandleUpdateFilesMD5CheckThread.Priority = System.Threading.ThreadPriority.Highest;
		HandleUpdateFilesMD5CheckThread.Start();
	}

	/// <summary>
	/// Starts the unpacking only in minimal zip mode or when force is true; otherwise it returns
	/// without starting a thread and without setting extractFinished.
	/// </summary>
	public static void HandleUpdateZip(bool force = false)
	{
		if((Const.packageSizeMode == Const.PackageSizeMode.Minimal && Const.packageMinimalZipUpdateZip) || force)
		{
			Thread HandleUpdateZipThread = new Thread(() =>
			{
				try
				{
				var androidPath = "android";
				string updateZipDllPath = ResourcePathUtil.CombinePath(savePath, androidPath, Const.ElitePackageUpdateZipFile);

				if (File.Exists(updateZipDllPath))
				{
					// The archive length is recorded before unpacking so progress can be compared
					// with it.
					FileStream fs = new FileStream(updateZipDllPath, FileMode.Open, FileAccess.Read);
					updateZipFileLength = fs.Length;
					fs.Close();

					// Unpacks into savePath/android with progress written into the shared arrays,
					// then deletes the archive so CheckUpdateZip reports false afterwards.
					UtilEx.UnzipFile(updateZipDllPath, ResourcePathUtil.CombinePath(savePath, androidPath), extractProgress, null, extractProc);
					File.Delete(updateZipDllPath);
					DebugEx.LogFormatted("----- HandleUpdateZipThread extractProgress:{0}, extractProc:{1}", extractProgress[0], extractProc[0]);

					extractFinished = true;
				}
				}
				catch (Exception ex)
				{
					DebugEx.LogError(ex);
				}
				finally
				{
					extractFinished = true;
				}
			});

			HandleUpdateZipThread.IsBackground = true;
			HandleUpdateZipThread.Priority = System.Threading.ThreadPriority.Highest;
			HandleUpdateZipThread.Start();
		}
	}
	#endregion

	/// <summary>
	/// Promotes the downloaded version file, then unpacks each remote file-list archive recorded by
	/// InitUpdateInfosCO into its folder under savePath.
	/// </summary>
	public void OnUpdateCompleted()
	{
		HandleVersionXmlFile();

		//unzip res files
		if (updateZipFiles.Count > 0)
		{
			for (int i = 0; i < updateZipFiles.Count; i++)
			{
				var updateZipFile = updateZipFiles[i];
				string zipFilePath = Path.Combine(savePath, updateZipFile.fname);
				zipFilePath = ResourcePathUtil.CheckLocalPathSeparator(zipFilePath);
				string localPath = Path.Combine(savePath, updateZipFile.path);
				string unzipPath = localPath;
				// An archive is unpacked only when its target folder already exists, but it is
				// deleted in either case.
				if (Directory.Exists(localPath))
				{
					int[] progress = new int[1];
					UtilEx.UnzipFile(zipFilePath, unzipPath, progress);
					DebugEx.LogFormatted("----- UnzipUpdateFiles {0}", zipFilePath);
				}
				File.Delete(zipFilePath);
			}
		}
	}
	/// <summary>
	/// Replaces the persistent version file with the finished temporary copy when one exists;
	/// without a temporary copy nothing changes.
	/// </summary>
	public void HandleVersionXmlFile()
	{
		string fpathComplete = Path.Combine(savePath, Const.UpdateVersionFileTmp);
		fpathComplete = ResourcePathUtil.CheckLocalPathSeparator(fpathComplete);
		if (File.Exists(fpathComplete))
		{
			string fpath = Path.Combine(savePath, Const.UpdateVersionFile);
			fpath = ResourcePathUtil.CheckLocalPathSeparator(fpath);
			File.Delete(fpath);
			File.Move(fpathComplete, fpath);
		}
	}

	/// <summary>
	/// Enumerator used as a coroutine wait: Unity keeps yielding while MoveNext returns true.
	/// </summary>
	class WaitDownloading : IEnumerator
	{
		void IEnumerator.Reset()
		{
		}

		object IEnumerator.Current
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// True only while exactly MAX_DOWNLOADINGCOUNT downloads are started and not yet reset, so
		/// the download loop pauses at ten and resumes after the completion callback sets the count
		/// to 0.
		/// </summary>
		public bool MoveNext()
		{
			return downloadingCount == MAX_DOWNLOADINGCOUNT;
		}
	}
}
/// <summary>
/// One entry of a file list: folder, file name, size, MD5 and optional asset MD5 and file time.
/// </summary>
class UpdateFileCell
{
	public string path;
	public string fname;
	public long len = 0;
	public string md5 = null;
	public string assetMD5 = null;
	public long fileTime = 0;

	public UpdateFileCell(string path, string fname, long len, string md5, string assetMD5, long fileTime)
	{
		this.path = path;
		this.fname = fname;
		this.len = len;
		this.md5 = md5;
		this.assetMD5 = assetMD5;
		this.fileTime = fileTime;
	}

	/// <summary>
	/// Path relative to the remote URL and to savePath, used for both the download address and the
	/// local target.
	/// </summary>
	public string ResourcePath
	{
		get
		{
			return ResourcePathUtil.CombinePath(path, fname);
		}
	}

	/// <summary>
	/// Example: path "android/ui", fname "a.ab", len 1024, md5 "abc" and no asset MD5 give
	/// "android/ui/a.ab,1024,abc"; with an asset MD5 it is appended as a fourth field.
	/// </summary>
	public override string ToString()
	{
		if (string.IsNullOrEmpty(assetMD5))
		{
			return string.Format("{0},{1},{2}", ResourcePath, len, md5);
		}
		else
		{
			return string.Format("{0},{1},{2},{3}", ResourcePath, len, md5, assetMD5);
		}
	}
}
