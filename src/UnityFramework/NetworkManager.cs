/*
 * Runs HTTP GET requests on worker threads and delivers their results on the main thread.
 * HttpAction starts a task that either reads the body as a string or streams it into a file. When
 * the task ends, in success or failure, it queues the handle under a lock, and Update drains the
 * queue and calls each handle's OnDone unless Finish was called. The count of running requests
 * shares that lock, which is also the monitor Update waits on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityFramework
{
    public enum EHTTPHANDLESTATE
    {
        LOADING,
        SUCCESS,
        FAILED,
    }

    /// <summary>
    /// 一次HTTP请求：取回字符串（Result），或下载文件到 SaveDir/FileName
    /// </summary>
    public class HttpHandle
    {
        internal readonly string Url;
        internal readonly string SaveDir;
        internal readonly bool Resume;
        internal readonly Callback<HttpHandle> OnDone;
        internal CancellationTokenSource Cancel;
        internal string Error;

        internal HttpHandle(string url, string saveDir, string fileName, bool resume, Callback<HttpHandle> onDone)
        {
            Url = url;
            SaveDir = saveDir;
            FileName = fileName;
            Resume = resume;
            OnDone = onDone;
        }

        /// <summary>
        /// The answer's body; null until a string request succeeds.
        /// </summary>
        public string Result { get; internal set; }

        public EHTTPHANDLESTATE State { get; internal set; }

        public string FileName { get; private set; }

        public long TotalLength { get; internal set; }

        public long ReadLength { get; internal set; }

        /// <summary>
        /// 结束请求：取消未完成的传输，之后不再回调
        /// </summary>
        public void Finish()
        {
            // Cancel exists only after HttpAction, so Finish must follow the start. Cancelling
            // stops the transfer at its next await, and Update then drops the handle without
            // calling OnDone, even if the request had completed but was not yet delivered.
            Cancel.Cancel();
        }

        public static string AddVersionSuffix(string url)
        {
            // Appends with &, so url must already hold a query: u?id=3 with Version 1.2 becomes
            // u?id=3&version=1.2.
            return url + "&version=" + ConfigManager.Instance.Version;
        }
    }

    /// <summary>
    /// 网络管理器：请求在工作线程上进行，结果在主线程的 Update 中回调
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        static NetworkManager _instance;
        static readonly HttpClient _client = new HttpClient();

        readonly Queue<HttpHandle> _done = new Queue<HttpHandle>();
        int _running;

        public static NetworkManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("NetworkManager").AddComponent<NetworkManager>();
                }
                return _instance;
            }
        }

        public HttpHandle HttpStrAction(string url, Callback<HttpHandle> onDone)
        {
            HttpHandle handle = new HttpHandle(url, null, null, false, onDone);
            HttpAction(handle);
            return handle;
        }

        /// <summary>
        /// resume: true continues the part of the file already on disk (a Range request from its
        /// length); false downloads the whole file anew.
        /// </summary>
        public HttpHandle HttpLoadFileAction(string url, string saveDir, string fileName, bool resume = false, Callback<HttpHandle> onDone = null)
        {
            HttpHandle handle = new HttpHandle(url, saveDir, fileName, resume, onDone);
            HttpAction(handle);
            return handle;
        }

        public void HttpAction(HttpHandle handle)
        {
            // Each start makes a new token source and clears Result, so a handle can be run again
            // with HttpAction.
            handle.Cancel = new CancellationTokenSource();
            handle.State = EHTTPHANDLESTATE.LOADING;
            handle.Result = null;
            lock (_done)
            {
                // Counted under the lock before the task starts, so Update never sees zero running
                // requests while this one is still pending.
                _running++;
            }
            Task.Run(() => Fetch(handle));
        }

        async Task Fetch(HttpHandle handle)
        {
            try
            {
                if (handle.FileName == null)
                {
                    // An error answer's body is kept too: it carries the server's error code.
                    using (HttpResponseMessage response = await _client.GetAsync(handle.Url, handle.Cancel.Token))
                    {
                        handle.Result = await response.Content.ReadAsStringAsync(handle.Cancel.Token);
                        // A non-2xx status throws here and is handled by the catch below.
                        response.EnsureSuccessStatusCode();
                    }
                }
                else
                {
                    await Download(handle, handle.Cancel.Token);
                }
                handle.State = EHTTPHANDLESTATE.SUCCESS;
            }
            catch (Exception e)
            {
                // Any exception, cancellation included, ends as FAILED; the handle is still queued
                // below so that _running falls.
                handle.Error = e.Message;
                handle.State = EHTTPHANDLESTATE.FAILED;
            }
            lock (_done)
            {
                _running--;
                _done.Enqueue(handle);
                // Pulse wakes an Update blocked in Monitor.Wait, so this result is handed out in
                // the current frame instead of after the full wait.
                Monitor.Pulse(_done);
            }
        }

        async Task Download(HttpHandle handle, CancellationToken token)
        {
            Directory.CreateDirectory(handle.SaveDir);
            string path = FileTool.GetFullPath(handle.SaveDir, handle.FileName);
            // With resume, have is the size already at path; 40000 bytes on disk gives the header
            // Range: bytes=40000- .
            long have = handle.Resume && File.Exists(path) ? new FileInfo(path).Length : 0;
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, handle.Url);
            if (have > 0)
            {
                request.Headers.Range = new RangeHeaderValue(have, null);
            }
            using (HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
            {
                // The part on disk is already the whole file.
                if (have > 0 && response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
                {
                    // Counts as success, with ReadLength and TotalLength both set to the size on
                    // disk.
                    handle.TotalLength = handle.ReadLength = have;
                    return;
                }
                response.EnsureSuccessStatusCode();
                if (response.StatusCode != HttpStatusCode.PartialContent)
                {
                    // A success other than 206 sends the whole file even when a range was asked,
                    // so counting restarts at zero and the file below is opened with Create, not
                    // Append.
                    have = 0;
                }
                handle.ReadLength = have;
                // 40000 bytes kept plus a 206 with Content-Length 60000 gives 100000. Without a
                // Content-Length header, TotalLength is only what was kept.
                handle.TotalLength = have + (response.Content.Headers.ContentLength ?? 0);
                // A fresh download goes to a side file first, so a reader never finds half a picture.
                string target = handle.Resume ? path : path + ".part";
                using (Stream body = await response.Content.ReadAsStreamAsync(token))
                using (FileStream file = new FileStream(target, have > 0 ? FileMode.Append : FileMode.Create))
                {
                    byte[] buffer = new byte[64 * 1024];
                    int read;
                    while ((read = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        await file.WriteAsync(buffer, 0, read, token);
                        handle.ReadLength += read;
                    }
                }
                if (!handle.Resume)
                {
                    // Replaces any older copy at path with the completed side file.
                    File.Move(target, path, true);
                }
            }
        }

        void Update()
        {
            lock (_done)
            {
                // The engine's frames run on a virtual clock; while requests are out, a frame lasts
                // its real 1/60 s, so answers arrive after as many frames as on a device.
                if (_done.Count == 0 && _running > 0)
                {
                    Monitor.Wait(_done, 16);
                }
            }
            while (true)
            {
                HttpHandle handle;
                // Each handle is taken under the lock but handled outside it, so workers are not
                // held up by callbacks. Results arriving while the loop runs are still delivered
                // this frame.
                lock (_done)
                {
                    if (_done.Count == 0)
                    {
                        break;
                    }
                    handle = _done.Dequeue();
                }
                // A handle whose Finish was called gets no callback and no error log.
                if (handle.Cancel.IsCancellationRequested)
                {
                    continue;
                }
                if (handle.State != EHTTPHANDLESTATE.SUCCESS)
                {
                    Debug.LogError("HTTP " + handle.Url + " : " + handle.Error);
                }
                if (handle.OnDone != null)
                {
                    handle.OnDone(handle);
                }
            }
        }
    }
}
