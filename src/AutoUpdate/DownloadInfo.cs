/*
 * Holds the changing state of one download, shared by FileDownload and its worker thread: the web
 * request and response, the stream read from, the stream written to, the byte buffer, and the
 * progress counters Offset and Length. FileDownload fills it in its constructor and worker method,
 * and Close releases the response and output stream.
 */
using System;
using System.IO;
using System.Net;

namespace Belravan.Dashboard.Searcher.AutoUpdate
{
    public class DownloadInfo
    {
        private int length;
        private int offset;
        private Stream writeStream;
        private Stream readStream;
        private WebRequest request;
        private WebResponse response;
        private object userState;
        private int bufferSize;
        private byte[] buffer;
        private Uri file;

        #region Constructors

        /// <summary>
        /// Buffer is sized from BufferSize only here; the read loop passes BufferSize as the count
        /// into Buffer, so a changed BufferSize needs a new Buffer of that size.
        /// </summary>
        public DownloadInfo()
        {
            this.BufferSize = 4096;
            this.Buffer = new byte[this.BufferSize];
        }

        #endregion

        #region Properties

        public int Length { get { return this.length; } set { this.length = value; } }

        public int Offset { get { return this.offset; } set { this.offset = value; } }

        public Stream WriteStream { get { return writeStream; } set { this.writeStream = value; } }

        public Stream ReadStream { get { return readStream; } set { this.readStream = value; } }

        public WebRequest Request { get { return this.request; } set { this.request = value; } }

        public WebResponse Response { get { return this.response; } set { this.response = value; } }

        public object UserState { get { return this.userState; } set { this.userState = value; } }

        public int BufferSize { get { return this.bufferSize; } set { this.bufferSize = value; } }

        public byte[] Buffer { get { return this.buffer; } set { this.buffer = value; } }

        public Uri File { get { return this.file; } set { this.file = value; } }

        #endregion

        #region Methods

        /// <summary>
        /// The read stream is not closed separately because it comes from the response. The output
        /// stream handed to FileDownload is closed here too, so it cannot be used afterwards.
        /// </summary>
        public void Close()
        {
            if(this.Response != null)
            {
                this.Response.Close();
            }

            if(this.WriteStream != null)
            {
                this.WriteStream.Close();
            }
        }

        #endregion
    }
}
