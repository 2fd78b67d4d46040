/*
 * Downloads one URI into a caller-supplied stream on a thread-pool thread and reports through two
 * events. Start queues StartDownload with the shared DownloadInfo. That method opens the request,
 * copies the response in buffer-sized chunks into the output stream, and raises
 * DownloadProgressChanged after each chunk. It then closes the response and output stream and
 * raises DownloadCompleted, with a null error on success or the caught exception on failure. Both
 * events are raised through BeginInvoke, so handlers run on thread-pool threads rather than on the
 * thread that called Start.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Belravan.Dashboard.Searcher.AutoUpdate
{
    public class FileDownload
    {
        private DownloadInfo downloadInfo;

        public event DownloadCompletedEventHandler DownloadCompleted;
        public event DownloadProgressEventHandler DownloadProgressChanged;

        #region Constructors

        public FileDownload(Uri file, Stream outputStream, object userState)
        {
            this.downloadInfo = new DownloadInfo();
            this.downloadInfo.File = file;
            this.downloadInfo.WriteStream = outputStream;
            this.downloadInfo.UserState = userState;
        }

        #endregion

        #region Properties

        public Uri File { get { return this.downloadInfo.File; } }

        public int Length { get { return this.downloadInfo.Length; } }

        public int Offset { get { return this.downloadInfo.Offset; } }

        public Stream WriteStream { get { return this.downloadInfo.WriteStream; } }

        #endregion

        #region Methods

        /// <summary>
        /// Returns once the work is queued; a failure to queue is not thrown to the caller but
        /// reported as a DownloadCompleted event carrying the exception.
        /// </summary>
        public void Start()
        {
            try
            {
                bool success = ThreadPool.QueueUserWorkItem(new WaitCallback(this.StartDownload), this.downloadInfo);
                if (!success)
                {
                    throw new Exception("QueueUserWorkItem failed.");
                }
            }
            catch (Exception ex)
            {
                this.OnDownloadCompleted(new DownloadCompletedEventArgs(ex, this.downloadInfo.UserState));
            }
        }

        /// <summary>
        /// There is no stop flag; this closes the response and output stream that the worker thread
        /// is still using, and any exception that causes there is reported through
        /// DownloadCompleted.
        /// </summary>
        public void Stop()
        {
            this.downloadInfo.Close();
        }

        private void StartDownload(object o)
        {
            DownloadInfo downloadInfo = (DownloadInfo)o;

            try
            {
                downloadInfo.Request = WebRequest.Create(downloadInfo.File);
                downloadInfo.Response = downloadInfo.Request.GetResponse();
                downloadInfo.ReadStream = downloadInfo.Response.GetResponseStream();

                // A ContentLength of -1 means the server gave no length; the loop needs the total
                // to know when to stop, so that case goes to the NotSupportedException below.
                if (downloadInfo.Response.ContentLength != -1)
                {
                    downloadInfo.Length = (int)downloadInfo.Response.ContentLength;

                    int length;

                    // Each pass asks for at most BufferSize bytes and never more than what remains
                    // of Length; for a 10000-byte file with a 4096-byte buffer the requests are
                    // 4096, 4096 and 1808. Read may return fewer bytes than asked, so the loop
                    // runs until Offset equals Length rather than for a fixed count.
                    do
                    {
                        // Read content into buffer
                        if ((downloadInfo.Offset + downloadInfo.BufferSize) > downloadInfo.Length)
                        {
                            length = downloadInfo.ReadStream.Read(downloadInfo.Buffer, 0, downloadInfo.Length - downloadInfo.Offset);
                        }
                        else
                        {
                            length = downloadInfo.ReadStream.Read(downloadInfo.Buffer, 0, downloadInfo.BufferSize);
                        }

                        // A zero-byte read means the stream ended while Offset was still below
                        // Length.
                        if (length == 0)
                        {
                            throw new EndOfStreamException("The connection closed before the whole file was received.");
                        }

                        // Write the buffer to the file
                        downloadInfo.WriteStream.Write(downloadInfo.Buffer, 0, length);

                        // Increment the offset
                        downloadInfo.Offset += length;

                        // The percentage is computed in 64-bit arithmetic so 100 * Offset cannot
                        // overflow; 2048 of 8192 bytes gives 204800 / 8192 = 25.
                        this.OnDownloadProgressChanged(new DownloadProgressEventArgs((int)((100L * downloadInfo.Offset) / downloadInfo.Length),
                            downloadInfo.UserState, downloadInfo.Offset, downloadInfo.Length));
                    }
                    while (downloadInfo.Length != downloadInfo.Offset);

                    // Resources are closed before DownloadCompleted is raised, so the output
                    // stream is already closed when completion handlers run.
                    downloadInfo.Close();

                    this.OnDownloadCompleted(new DownloadCompletedEventArgs(null, downloadInfo.UserState));
                }
                else
                {
                    throw new NotSupportedException("Unknown content length not supported.");
                }
            }
            catch (Exception ex)
            {
                // The error path closes the same resources and passes the exception to handlers as
                // the completion error.
                downloadInfo.Close();
                this.OnDownloadCompleted(new DownloadCompletedEventArgs(ex, downloadInfo.UserState));
            }
        }

        /// <summary>
        /// The delegate is passed as the async state so the callback can call EndInvoke on that
        /// same delegate.
        /// </summary>
        protected virtual void OnDownloadProgressChanged(DownloadProgressEventArgs e)
        {
            if (this.DownloadProgressChanged != null)
            {
                DownloadProgressChanged.BeginInvoke(this, e, new AsyncCallback(this.DownloadProgressChangedCallback), DownloadProgressChanged);
            }
        }

        protected virtual void OnDownloadCompleted(DownloadCompletedEventArgs e)
        {
            if (this.DownloadCompleted != null)
            {
                this.DownloadCompleted.BeginInvoke(this, e, new AsyncCallback(this.DownloadCompletedCallback), DownloadCompleted);
            }
        }

        /// <summary>
        /// EndInvoke finishes each BeginInvoke call; an exception thrown by a handler is rethrown
        /// here, on the callback's thread.
        /// </summary>
        private void DownloadProgressChangedCallback(IAsyncResult result)
        {
            DownloadProgressEventHandler progressEvent = (DownloadProgressEventHandler)result.AsyncState;
            progressEvent.EndInvoke(result);
        }

        private void DownloadCompletedCallback(IAsyncResult result)
        {
            DownloadCompletedEventHandler completedEvent = (DownloadCompletedEventHandler)result.AsyncState;
            completedEvent.EndInvoke(result);
        }

        #endregion
    }
}
