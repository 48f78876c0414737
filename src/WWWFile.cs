/*
 * Tracks one file download whose transfer is handed to an InternalDownloader or
 * BestHttpDownloader, chosen by Const.DownloaderType and given this object. MoveNext is meant to
 * be polled each frame. It turns lastReadSize into a speed value about every half second, fires
 * the notify callback, and keeps going until completedLen reaches totalLen or error is set.
 * Nothing in this class increases completedLen or lastReadSize.
 */
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;

public class WWWFile : IEnumerator
{
    public int lastReadSize = 0;
    public bool error = false;
    public static long totalReadSize = 0;
    public long totalLen;
    public long completedLen;
    public long speed;
    public string fname;

    /// <summary>
    /// Seconds of frame time accumulated since the last speed sample.
    /// </summary>
    private float clip;
    public bool isCompleted;

    private Action<WWWFile> notify;

    public WWWFile(string url, long fLen, string savePath, Action<WWWFile> notify)
    {
        totalLen = fLen;
        completedLen = 0;
        speed = 0;
        lastReadSize = 0;
        error = false;
        this.fname = Path.GetFileName(url);
        this.notify = notify;
        Downloader downloader = null;

        if (Const.DownloaderType == Const.DownloaderEnum.Internal)
        {
            //下载器，这里会调用下载器的不同方式
            downloader = new InternalDownloader(this);
        }
        else if (Const.DownloaderType == Const.DownloaderEnum.BestHttp)
        {
            //下载器，这里会调用下载器的不同方式
            downloader = new BestHttpDownloader(this);
        }

        //下载的进行调用
        downloader.Download(url, fLen, savePath);
    }

    public WWWFile(string url, long fLen, string savePath, Action<WWWFile> notify, Action downloadFinished)
    {
        totalLen = fLen;
        completedLen = 0;
        speed = 0;
        lastReadSize = 0;
        error = false;
        this.fname = Path.GetFileName(url);
        this.notify = notify;
        Downloader downloader = null;

        if (Const.DownloaderType == Const.DownloaderEnum.Internal)
        {
            downloader = new InternalDownloader(this, downloadFinished);
        }
        else if (Const.DownloaderType == Const.DownloaderEnum.BestHttp)
        {
            downloader = new BestHttpDownloader(this, downloadFinished);
        }

        // Only this constructor wires downloader progress to the notify callback; with the other
        // one, notify fires only from MoveNext.
        downloader.onDownloadProgress = OnProgress;

        downloader.Download(url, fLen, savePath);
    }

    //以下实现IEnumerator接口
    object IEnumerator.Current
    {
        get { return Current; }
    }

    /// <summary>
    /// 下载进度改变时回调
    /// </summary>
    public void OnProgress()
    {
        if (notify != null)
        {
            notify(this);
        }
    }

    public void Reset()
    { }

    int Current
    {
        get { return 0; }
    }

    public bool MoveNext()
    {
        // Speed is resampled every frame while it is still zero, otherwise once clip reaches 0.5
        // seconds.
        if (speed == 0 || clip >= 0.5f)
        {
            if (clip == 0)
                clip = UnityEngine.Time.deltaTime;

            // The divisor is clip scaled by 1024 and truncated, so 51200 read over 0.5 s gives
            // 51200 / 512 = 100. The check skips frames shorter than 1/1024 s, which would divide
            // by zero.
            if ((int)(clip * 1024) != 0)
                speed = lastReadSize / (int)(clip * 1024);

            //重置随时间累积的下载数据
            lastReadSize = 0;
            clip = 0;
        }
        else
        {
            clip += UnityEngine.Time.deltaTime;
        }

        OnProgress();

        // A totalLen of 0 or less ends iteration on the first call.
        return completedLen < totalLen && !error;
    }
    public override string ToString()
    {
        return string.Format("file:{0},len:{1}--completed:{2},speed:{3}/s", fname, totalLen, completedLen, speed);
    }
}
