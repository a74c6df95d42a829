/*
 * Streams an HTTP download into a file on a thread-pool task while a coroutine polls its progress
 * each frame and turns it into events. Init must run first and sets READY or an error state, and
 * Download only proceeds from READY. The worker writes state, received and total, and the
 * coroutine reads them through volatile and Interlocked access so 64-bit counts are never torn.
 * Cancel triggers the token that the worker passes to each network call, and the exception that
 * ends the work decides the final state.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SelbeRio.Common;

namespace SelbeRio.Data.Curl
{
    /// <summary>
    /// Downloads a URL to a file on a worker task; Progress, ETAChanged and StateChanged are raised
    /// on the main thread, from the frame after Download on.
    /// </summary>
    public class CurlHelper
    {
        private string url;
        private FileInfo file;
        private volatile CurlState state;
        private long received;
        private long total;
        private CancellationTokenSource cancel;
        private readonly Stopwatch elapsed = new Stopwatch();

        public event Action<CurlHelper, int> Progress;
        public event Action<CurlHelper, string> ETAChanged;
        public event Action<CurlHelper> StateChanged;

        public CurlState State
        {
            get { return state; }
        }

        public void Init(string url, FileInfo file)
        {
            this.url = url;
            this.file = file;
            // A relative or malformed URL fails here rather than during the download. The target
            // directory must already exist, because file.Create does not make it.
            if (!Uri.TryCreate(url, UriKind.Absolute, out _))
            {
                state = CurlState.NETWORK_ERROR;
            }
            else
            {
                state = file.Directory.Exists ? CurlState.READY : CurlState.LOCAL_ERROR;
            }
        }

        public bool IsNormalState()
        {
            return state == CurlState.READY || state == CurlState.WORKING || state == CurlState.COMPLETED;
        }

        /// <summary>
        /// Starts the download on a worker; the only caller asks for it asynchronously.
        /// </summary>
        public void Download(bool async)
        {
            // A second call while WORKING or after the end returns here, and Init must set READY
            // again before another download.
            if (state != CurlState.READY)
            {
                return;
            }
            state = CurlState.WORKING;
            cancel = new CancellationTokenSource();
            elapsed.Restart();
            StandaloneCoroutineHelper.StartCoroutine(Monitor(Task.Run(Work)), "CURL_DOWNLOAD", StandaloneCoroutineHelper.DestroyMode.DELAYED);
        }

        public void Cancel()
        {
            if (cancel != null)
            {
                cancel.Cancel();
            }
        }

        private void Work()
        {
            try
            {
                using (var client = new HttpClient())
                using (var response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token).Result)
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        state = CurlState.CURL_ERROR;
                        return;
                    }
                    // When there is no Content-Length, total stays 0, and Monitor then reports 0
                    // percent and no ETA.
                    Interlocked.Exchange(ref total, response.Content.Headers.ContentLength ?? 0);
                    using (Stream input = response.Content.ReadAsStreamAsync().Result)
                    using (FileStream output = file.Create())
                    {
                        var buffer = new byte[81920];
                        int read;
                        while ((read = input.ReadAsync(buffer, 0, buffer.Length, cancel.Token).Result) > 0)
                        {
                            output.Write(buffer, 0, read);
                            Interlocked.Add(ref received, read);
                        }
                    }
                }
                state = CurlState.COMPLETED;
            }
            catch (AggregateException)
            {
                // Network calls fail through .Result; file errors are thrown directly.
                state = cancel.IsCancellationRequested ? CurlState.CANCELLED : CurlState.NETWORK_ERROR;
            }
            catch (Exception)
            {
                // Both catch branches check cancellation first, so a cancel that surfaces as any
                // error reports CANCELLED.
                state = cancel.IsCancellationRequested ? CurlState.CANCELLED : CurlState.LOCAL_ERROR;
            }
        }

        private IEnumerator Monitor(Task task)
        {
            // Starting at -1 makes the first poll raise Progress, even at 0 percent.
            int percent = -1;
            string eta = "";
            yield return null;
            while (true)
            {
                // done is read before the counters, so once it is true the counts read next are
                // final and the last Progress matches the finished file.
                bool done = task.IsCompleted;
                long got = Interlocked.Read(ref received);
                long size = Interlocked.Read(ref total);
                // For example, 512000 of 1024000 bytes gives 50.
                int newPercent = size > 0 ? (int)(got * 100 / size) : 0;
                if (newPercent != percent)
                {
                    percent = newPercent;
                    Progress?.Invoke(this, percent);
                }
                // Remaining bytes times elapsed seconds per byte so far: 1 MB of 3 MB after 4 s
                // gives 2 MB × 4 / 1 MB = 8 s, shown as "00:00:08".
                string newEta = got > 0 && size > 0
                    ? TimeSpan.FromSeconds(Math.Ceiling((size - got) * elapsed.Elapsed.TotalSeconds / got)).ToString(@"hh\:mm\:ss")
                    : "";
                if (newEta != eta)
                {
                    eta = newEta;
                    ETAChanged?.Invoke(this, eta);
                }
                if (done)
                {
                    break;
                }
                yield return null;
            }
            // Raised once, after the final Progress and ETA, whatever state the worker ended in.
            StateChanged?.Invoke(this);
        }
    }
}
