/*
 * Queues download events from any thread and runs them in order on a single background worker. The
 * worker exits when the queue is empty, and the next AddEvent starts a new one. Results go to a
 * second queue that Update drains on the main thread, where each callback runs. Each queue is
 * guarded by a lock on itself, and worker is read and written only under the events lock, so at
 * most one worker runs at a time. An event with an unknown key or a failed download yields no
 * result, and its callback never runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace SimpleFramework
{
    /// <summary>
    /// Runs thread events one after another on a worker thread and hands each result back on the
    /// main thread, in Update.
    /// </summary>
    public class ThreadManager : View
    {
        /// <summary>
        /// The lock on this queue also guards worker.
        /// </summary>
        private readonly Queue<KeyValuePair<ThreadEvent, Action<NotiData>>> events = new Queue<KeyValuePair<ThreadEvent, Action<NotiData>>>();
        private readonly Queue<KeyValuePair<NotiData, Action<NotiData>>> results = new Queue<KeyValuePair<NotiData, Action<NotiData>>>();
        private Thread worker;

        public void AddEvent(ThreadEvent ev, Action<NotiData> func)
        {
            lock (events)
            {
                events.Enqueue(new KeyValuePair<ThreadEvent, Action<NotiData>>(ev, func));
                // Run sets worker to null under this same lock before it exits, so an event added
                // after the worker found the queue empty starts a new thread and is not left
                // waiting.
                if (worker == null)
                {
                    worker = new Thread(Run);
                    // As a background thread it does not keep the process alive when the app
                    // quits.
                    worker.IsBackground = true;
                    worker.Start();
                }
            }
        }

        private void Run()
        {
            while (true)
            {
                KeyValuePair<ThreadEvent, Action<NotiData>> item;
                lock (events)
                {
                    if (events.Count == 0)
                    {
                        worker = null;
                        return;
                    }
                    item = events.Dequeue();
                }
                NotiData result = null;
                // Only "UpdateDownload" is handled: evParams[0] is the URL and evParams[1] the
                // target file path. Any other key leaves result null.
                switch (item.Key.Key)
                {
                    case "UpdateDownload":
                        result = Download((string)item.Key.evParams[0], (string)item.Key.evParams[1]);
                        break;
                }
                if (result != null)
                {
                    lock (results)
                    {
                        results.Enqueue(new KeyValuePair<NotiData, Action<NotiData>>(result, item.Value));
                    }
                }
            }
        }

        /// <summary>
        /// Downloads url into file; the result names the file, or is null when the download fails.
        /// </summary>
        private NotiData Download(string url, string file)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // Blocks the worker until the whole body has arrived, which keeps the main
                    // thread free.
                    byte[] bytes = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
                    string dir = Path.GetDirectoryName(file);
                    // GetDirectoryName returns an empty string for a bare file name, and
                    // CreateDirectory would throw on that, so it is skipped.
                    if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                    File.WriteAllBytes(file, bytes);
                }
                return new NotiData("UpdateDownload", file);
            }
            catch (Exception e)
            {
                Debug.LogError("download failed: " + url + " " + e.Message);
                return null;
            }
        }

        void Update()
        {
            while (true)
            {
                KeyValuePair<NotiData, Action<NotiData>> item;
                lock (results)
                {
                    if (results.Count == 0) return;
                    item = results.Dequeue();
                }
                // Callbacks run on the main thread, so they may use Unity objects. The lock is
                // released before each callback, so the worker can keep queuing, and all pending
                // results are drained in one frame.
                if (item.Value != null) item.Value(item.Key);
            }
        }
    }
}
