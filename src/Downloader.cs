/*
 * Base for file downloaders. It stores the WWWFile whose counters a download updates, plus an
 * optional callback for when the download ends, and leaves Download to subclasses. It also offers
 * a HEAD-request check of whether a URL answers with status 200.
 */
using System;
using System.Net;

public abstract class Downloader
{
    protected WWWFile wwwFile;
    protected Action downloadFinished;
	#region 自定义监听
	public Action onDownloadProgress;
	#endregion

    public abstract void Download(string url, long fLen, string savePath);

    public Downloader(WWWFile wwwFile, Action downloadFinished)
    {
        this.wwwFile = wwwFile;
        this.downloadFinished = downloadFinished;
    }

	// 判断指定URL资源是否在网上存在
    public static bool IsUrlExist(string url, int timeOutMS = 10000)
    {
        HttpWebResponse res = null;
        HttpWebRequest wr = WebRequest.Create(url) as HttpWebRequest;
        wr.Method = "HEAD";
        wr.Timeout = timeOutMS;
        try
        {
            res = wr.GetResponse() as HttpWebResponse;
            // Only status 200 counts; any other success code falls through to false, and request
            // errors are logged.
            if (res.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
        }
        catch (WebException ex)
        {
            UnityEngine.Debug.Log(url + " doesn't exist: " + ex.Message);
            if (ex.Response != null) ex.Response.Close();
        }
        finally
        {
            if (res != null) res.Close();
        }
        return false;
    }
}
