/*
 * Downloads a file with HttpWebRequest, away from the calling thread. Without resumable downloads,
 * Download starts an asynchronous request, and GotResponse, on the callback thread, rewrites the
 * file from scratch in 8192-byte reads. With resuming, a background thread gets the remote length
 * with a HEAD request, then requests only the bytes after what the file already holds and writes
 * them from that offset. Both paths add every read to the global total and to the file's completed
 * and last-read counts, set isCompleted, and call downloadFinished. They report progress when
 * Const.ThreadDownloading is set and flag an error on a length mismatch or any exception.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Threading;

public class InternalDownloader : Downloader
{
    /// <summary>
    /// Worker thread of the resumable path, created anew on each Download call.
    /// </summary>
    protected Thread thread;

    public InternalDownloader(WWWFile wwwFile) : base(wwwFile, null)
    {

    }

    public InternalDownloader(WWWFile wwwFile, Action downloadFinished) : base(wwwFile, downloadFinished)
    {

    }

    /// <summary>
    /// Carries the request and save path through IAsyncResult.AsyncState to GotResponse.
    /// </summary>
    public class WebReqState
    {
        public HttpWebRequest request;
        public string savePath;

        public WebReqState(HttpWebRequest wr, string savePath)
        {
            this.request = wr;
            this.savePath = savePath;
        }
    }

    /// <summary>
    /// Bytes per read in both download loops.
    /// </summary>
    static int bufferLen = 8192;

    /// <summary>
    /// Sends a HEAD request and returns its Content-Length; any failure throws into the caller's
    /// catch.
    /// </summary>
    private long GetLength(string url)
    {
        UnityEngine.Debug.Log(url);
        var wr = WebRequest.Create(url) as HttpWebRequest;
        wr.Method = "HEAD";
        using (var wr2 = wr.GetResponse() as HttpWebResponse)
        {
            return wr2.ContentLength;
        }
    }

    void GotResponse(IAsyncResult ar)
    {
        WebResponse response = null;
        Stream responseStream = null;
        FileStream writeStream = null;
        try
        {
            WebReqState wrs = (WebReqState)ar.AsyncState;
            HttpWebRequest wr = wrs.request;
            // An error status from the server surfaces here as a WebException, which is handled
            // below.
            response = wr.EndGetResponse(ar);
            responseStream = response.GetResponseStream();

            // The file is deleted first because FileMode.OpenOrCreate does not truncate, so a
            // longer old file would otherwise keep its tail.
            if (File.Exists(wrs.savePath))
                File.Delete(wrs.savePath);

            writeStream = new FileStream(wrs.savePath, FileMode.OpenOrCreate, FileAccess.Write);
            byte[] btBuff = new byte[bufferLen];

            int iRead = responseStream.Read(btBuff, 0, bufferLen);
            long length = response.ContentLength;
            // Reads until Read returns 0, the end of the body; each chunk updates the counters
            // right after it is written.
            while (iRead > 0)
            {
                writeStream.Write(btBuff, 0, iRead);

                WWWFile.totalReadSize += iRead;

                wwwFile.completedLen += iRead;
                wwwFile.lastReadSize += iRead;

                iRead = responseStream.Read(btBuff, 0, bufferLen);
            }

            writeStream.Close();
            responseStream.Close();
            response.Close();

            // Completion is marked and the callback run before the length check, so a mismatch
            // sets error only after downloadFinished has already been called.
            wwwFile.isCompleted = true;

            if (downloadFinished != null)
            {
                downloadFinished();
            }

            if (Const.ThreadDownloading)
            {
                wwwFile.OnProgress();
            }

            // A totalLen of 0 skips the check; otherwise, e.g., 900 bytes read of an expected 1000
            // flags an error.
            if (wwwFile.completedLen != wwwFile.totalLen && wwwFile.totalLen != 0)
            {
                DebugEx.LogErrorFormatted("{0} len not match {1} != {2}", wwwFile.fname, wwwFile.completedLen, wwwFile.totalLen);
                wwwFile.error = true;
            }
        }
        catch (WebException e)
        {
            DebugEx.LogError(wwwFile.fname + ":" + e);
            if (e.Response != null) e.Response.Close();
            wwwFile.error = true;
        }
        catch (Exception e)
        {
            DebugEx.LogError(wwwFile.fname + ":" + e);
            wwwFile.error = true;
        }
        finally
        {
            // Closes the streams when an exception skipped the closes above.
            if (writeStream != null) writeStream.Close();
            if (responseStream != null) responseStream.Close();
            if (response != null) response.Close();
        }
    }

    public override void Download(string url, long fLen, string savePath)
    {
        if (!Const.DownloadResumable)
        {
            //开始请求
            try
            {
                HttpWebRequest wr = WebRequest.Create(url) as HttpWebRequest;
                WebReqState reqState = new WebReqState(wr, savePath);

                //异步发起请求
                IAsyncResult res = wr.BeginGetResponse(new AsyncCallback(GotResponse), reqState);

                // Progress is reported as soon as the request is started, before any data arrives.
                wwwFile.OnProgress();
            }
            catch (Exception e)
            {
                DebugEx.LogError("url:" + url);
                DebugEx.LogError(e.ToString());
                wwwFile.error = true;
            }
        }
        else
        {
            thread = new Thread(delegate()
            {
                FileStream writeStream = null;
                Stream responseStream = null;
                try
                {
                    HttpWebRequest wr = WebRequest.Create(url) as HttpWebRequest;

                    // Opened without truncation, so the current file length is the point where the
                    // download resumes.
                    writeStream = new FileStream(savePath, FileMode.OpenOrCreate, FileAccess.Write);
                    long startPos = writeStream.Length;
                    long endPos = 0;

                    endPos = GetLength(url);

                    // Example: a 400-byte file and a 1000-byte remote length seek to 400, request
                    // bytes from 400 on, and count 400 as already done. completedLen is assigned
                    // here, not added to.
                    if (startPos < endPos)
                    {
                        writeStream.Seek(startPos, SeekOrigin.Begin);
                        wr.AddRange((int)startPos);

                        wwwFile.completedLen = startPos;

                        WWWFile.totalReadSize += startPos;

                        HttpWebResponse rangedResponse = wr.GetResponse() as HttpWebResponse;
                        // A server that ignores the range header sends the whole body with 200, so
                        // the file is written again from its start.
                        if (rangedResponse.StatusCode == HttpStatusCode.OK)
                        {
                            writeStream.SetLength(0);
                            // The resumed bytes counted above are taken back out of the counters.
                            WWWFile.totalReadSize -= startPos;
                            wwwFile.completedLen = 0;
                        }
                        responseStream = rangedResponse.GetResponseStream();
                        byte[] btBuff = new byte[bufferLen];

                        int iRead = responseStream.Read(btBuff, 0, bufferLen);
                        while (iRead > 0)
                        {
                            writeStream.Write(btBuff, 0, iRead);

                            WWWFile.totalReadSize += iRead;

                            wwwFile.completedLen += iRead;
                            wwwFile.lastReadSize += iRead;

                            iRead = responseStream.Read(btBuff, 0, bufferLen);
                        }

                        writeStream.Close();
                        responseStream.Close();

                        wwwFile.isCompleted = true;

                        if (downloadFinished != null)
                        {
                            downloadFinished();
                        }

                        if (Const.ThreadDownloading)
                        {
                            wwwFile.OnProgress();
                        }

                        if (wwwFile.completedLen != wwwFile.totalLen && wwwFile.totalLen != 0)
                        {
                            DebugEx.LogErrorFormatted("{0} len not match {1} != {2}", wwwFile.fname, (float)wwwFile.completedLen, (float)wwwFile.totalLen);
                            wwwFile.error = true;
                        }
                    }
                    else
                    {
                        writeStream.Close();

                        WWWFile.totalReadSize += endPos;

                        wwwFile.completedLen = endPos;
                        wwwFile.isCompleted = true;

                        if (downloadFinished != null)
                        {
                            downloadFinished();
                        }

                        if (Const.ThreadDownloading)
                        {
                            wwwFile.OnProgress();
                        }
                    }
                }
                catch (WebException e)
                {
                    DebugEx.LogError(wwwFile.fname + ":" + e);
                    if (e.Response != null) e.Response.Close();
                    wwwFile.error = true;
                }
                catch (Exception e)
                {
                    DebugEx.LogError(wwwFile.fname + ":" + e);
                    wwwFile.error = true;
                }
                finally
                {
                    if (writeStream != null) writeStream.Close();
                    if (responseStream != null) responseStream.Close();
                }
            });

            // A background thread does not keep the process running after the foreground threads
            // end.
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
