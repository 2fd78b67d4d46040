/*
 * Event data for one progress report of a download: a percentage, the caller's state object, bytes
 * received so far and total bytes expected. All four are set once by the constructor and exposed
 * read-only.
 */
using System;

namespace Belravan.Dashboard.Searcher.AutoUpdate
{
    public class DownloadProgressEventArgs : EventArgs
    {
        private int progressPercentage;
        private object userState;
        private int bytesReceived;
        private int totalBytesToReceive;

        #region Constructors

        /// <summary>
        /// Nothing here derives the percentage from the byte counts or checks that they agree;
        /// callers pass all four values as they are.
        /// </summary>
        public DownloadProgressEventArgs(int progressPercentage, object userState, int bytesReceived, int totalBytesToReceive)
        {
            this.progressPercentage = progressPercentage;
            this.userState = userState;
            this.bytesReceived = bytesReceived;
            this.totalBytesToReceive = totalBytesToReceive;
        }

        #endregion

        #region Properties

        public int ProgressPercentage { get { return this.progressPercentage; } }

        public object UserState { get { return this.userState; } }

        public int BytesReceived { get { return this.bytesReceived; } }

        public int TotalBytesToReceive { get { return this.totalBytesToReceive; } }

        #endregion
    }
}
