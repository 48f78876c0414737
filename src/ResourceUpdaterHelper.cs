/*
 * Lets Lua drive the resource updater singleton: set the remote address, fetch build info, and
 * start a download with progress reported back to Lua functions.
 */
using UnityEngine;
using SimpleJson;
using LuaInterface;

public static class ResourceUpdaterHelper {
    public static void SetRemoteUrl(string remoteUrl) {
        ResourceUpdater.Instance.SetRemoteUrl(remoteUrl);
    }
    public static void CheckBuildInfo(LuaFunction func) {
        // Both values handed to the callback are passed unchanged to the Lua function.
        ResourceUpdater.Instance.StartGetBuildVersion((jsobj, jsObjStream) => func.Call(jsobj, jsObjStream));
    }
    public static void StartDownload(LuaFunction funcDetail, LuaFunction funcProgress) {
        // The overall callback reads the updater's static counters when it runs, while the
        // per-file callback reports one file's name, sizes and speed.
        System.Action wftotalcs  = () => funcProgress.Call(ResourceUpdater.totalCount, ResourceUpdater.completedCount, ResourceUpdater.totalSize, ResourceUpdater.completedSize);
        System.Action<WWWFile> wf = (cell) => funcDetail.Call(cell.fname, cell.totalLen, cell.completedLen, cell.speed);
        ResourceUpdater.Instance.StartUpdate(wftotalcs, wf);
    }
    public static bool CheckStoreyRes(int index) {
        return true;
    }
    public static int DownloadStorey(int index, LuaFunction func) {
        return 0;
    }
}
