/*
 * Downloads one file over HTTP with the BestHTTP library, streaming the body in fragments that are
 * appended to the save path while the shared WWWFile counters grow. Download first decides whether
 * to resume. With resumable downloads on, an existing shorter file makes the request ask for a
 * range starting at its length, and a file already as long as expected finishes at once without
 * any request. Otherwise any old file is deleted. The single callback given to HTTPRequest handles
 * every state change and writes fragments as they arrive; once streaming has finished, it reports
 * progress, runs the finish callback and marks the file completed.
 */
using BestHTTP;
using System;
using System.Collections.Generic;
using System.IO;

public class BestHttpDownloader : Downloader
{
    /// <summary>
    /// The current request, set to null once it ends, fails or turns out not to be needed.
    /// </summary>
    private HTTPRequest httpRequest;

    public BestHttpDownloader(WWWFile wwwFile) : base(wwwFile, null)
    {

    }

    public BestHttpDownloader(WWWFile wwwFile, Action downloadFinished) : base(wwwFile, downloadFinished)
    {

    }

    /// <summary>
    /// Fragment size handed to the request in Download as StreamFragmentSize.
    /// </summary>
    static int STREAM_FRAGMENT_SIZE = 1048576;    // 1 Megabyte (1 048 576 byte)

    private void OnDownloadFinished(HTTPRequest request, HTTPResponse response)
    {

    }

    /// <summary>
    /// Appends the fragments to the file in order. Append mode keeps earlier fragments and any
    /// resumed prefix in place. Each fragment's length is added to the global total and to the
    /// file's completed and last-read counts. A null or empty list leaves the file untouched,
    /// without even opening it.
    /// </summary>
    private void ProcessFragments(string savePath, List<byte[]> fragments)
    {
        if (fragments != null && fragments.Count > 0)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(savePath, System.IO.FileMode.Append))
            {
                foreach (byte[] fragment in fragments)
                {
                    fs.Write(fragment, 0, fragment.Length);

                    WWWFile.totalReadSize += fragment.Length;

                    wwwFile.completedLen += fragment.Length;
                    wwwFile.lastReadSize += fragment.Length;
                }
            }
        }
    }

    public override void Download(string url, long fLen, string savePath)
    {
        // Only used to build log text; it is never returned.
        string status = string.Empty;
        // Captured by the callback. It stays 0 until a range request is set up further down, which
        // still happens before Send, so the callback sees the final value.
        long resumeLen = 0;

        httpRequest = new HTTPRequest(new Uri(url), (request, response) =>
            {

                // A server that ignores the range header sends the whole body with 200, so the
                // partial file and its counted bytes are dropped before anything is written.
                if (resumeLen > 0 && response != null && response.StatusCode == 200)
                {
                    if (File.Exists(savePath))
                    {
                        File.Delete(savePath);
                    }

                    WWWFile.totalReadSize -= resumeLen;
                    wwwFile.completedLen -= resumeLen;
                    // Zeroed so that this rollback happens only once, on the first callback of the
                    // request.
                    resumeLen = 0;
                }

                switch (request.State)
                {
                    case HTTPRequestStates.Processing:
                        // Each Processing callback writes whatever fragments have arrived so far
                        // and then reports progress.
                        ProcessFragments(savePath, response.GetStreamedFragments());
                        wwwFile.OnProgress();
                        break;

                    case HTTPRequestStates.Finished:
                        if (response.IsSuccess)
                        {
                            // Fragments still buffered when the request finishes are written here,
                            // before the completion check after the switch.
                            ProcessFragments(savePath, response.GetStreamedFragments());

                            if (response.IsStreamingFinished)
                            {
                                DebugEx.LogFormatted("BestHttpDownloader Download State Finished url:{0}, savePath:{1}", url, savePath);

                                status = "Streaming finished!";
                            }
                            else
                            {
                                status = "Processing";
                            }
                        }
                        else
                        {
                            status = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                response.StatusCode, response.Message, response.DataAsText);

                            UnityEngine.Debug.LogWarning(status);

                            // This branch, like the failure branches below, only logs and drops
                            // the request reference; completion is handled solely by the check
                            // after the switch.
                            httpRequest = null;
                        }
                        break;

                    // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                    case HTTPRequestStates.Error:
                        status = "Request Finished with Error! " + (request.Exception != null ?
                                                                     (request.Exception.Message + "\n" + request.Exception.StackTrace) :
                                                                    "No Exception");

                        UnityEngine.Debug.LogError(status);
                        DebugEx.LogErrorFormatted("Request Finished with Error! url:{0}, savePath:{1}", url, savePath);

                        httpRequest = null;
                        break;

                    // The request aborted, initiated by the user.
                    case HTTPRequestStates.Aborted:
                        status = "Request Aborted!";

                        UnityEngine.Debug.LogWarning(status);

                        httpRequest = null;
                        break;

                    // Connecting to the server is timed out.
                    case HTTPRequestStates.ConnectionTimedOut:
                        status = "Connection Timed Out!";

                        UnityEngine.Debug.LogError(status);
                        DebugEx.LogErrorFormatted("Connection Timed Out! url:{0}, savePath:{1}", url, savePath);

                        httpRequest = null;
                        break;

                    // The request didn't finished in the given time.
                    case HTTPRequestStates.TimedOut:
                        status = "Processing the request Timed Out!";

                        UnityEngine.Debug.LogError(status);
                        DebugEx.LogErrorFormatted("Processing the request Timed Out! url:{0}, savePath:{1}", url, savePath);

                        httpRequest = null;
                        break;
                }

                // Completion is judged from the response, not from the switch. Whichever state
                // delivered the last fragment, this block reports final progress, calls the finish
                // callback and then marks the file completed.
                if (response != null && response.IsStreamingFinished)
                {
                    DebugEx.LogFormatted("Download Finished url:{0}, savePath:{1}", url, savePath);
                    wwwFile.OnProgress();

                    if (downloadFinished != null)
                    {
                        downloadFinished();
                    }

                    httpRequest = null;
                    wwwFile.isCompleted = true;
                }
            });

        // Resume check. Example: a 300-byte file with fLen 1000 asks for bytes from 300 on and
        // counts 300 as already read. A file of 1000 or more bytes is counted as exactly fLen.
        if (Const.DownloadResumable)
        {
            if (File.Exists(savePath))
            {
                FileStream fs = new System.IO.FileStream(savePath, System.IO.FileMode.Open, FileAccess.Read);
                long readedLen = fs.Length;
                fs.Close();

                if (readedLen < fLen)
                {
                    httpRequest.SetRangeHeader((int)readedLen);
                    resumeLen = readedLen;
                }
                else
                {
                    readedLen = fLen;
                }

                WWWFile.totalReadSize += readedLen;
                // completedLen is assigned rather than added to, while the global total and
                // lastReadSize grow by the same amount.
                wwwFile.completedLen = readedLen;
                wwwFile.lastReadSize += (int)readedLen;

                // Already complete: the callback runs now and the method returns before Send, so
                // no request goes out.
                if (readedLen == fLen)
                {
                    wwwFile.OnProgress();

                    if (downloadFinished != null)
                    {
                        //主动回调
                        downloadFinished();
                    }

                    httpRequest = null;
                    wwwFile.isCompleted = true;

                    return;
                }
            }
        }
        else if (File.Exists(savePath))
        {
            // Without resuming, an old file is removed, because fragments are appended rather than
            // written from the start.
            File.Delete(savePath);
        }

        // Streaming makes the callback fire repeatedly with partial fragments, and the library
        // cache is disabled for this request.
        httpRequest.UseStreaming = true;
        httpRequest.StreamFragmentSize = STREAM_FRAGMENT_SIZE;
        httpRequest.DisableCache = true;

        httpRequest.Send();
    }
}
