/*
 * Event data for a finished download: the failure, or null when the download succeeded, together
 * with the object the caller supplied, both set once and read-only afterwards.
 */
using System;

namespace Belravan.Dashboard.Searcher.AutoUpdate
{
    public class DownloadCompletedEventArgs : EventArgs
    {
        private Exception error;
        private object userState;

        #region Constructors

        public DownloadCompletedEventArgs(Exception error, object userState)
        {
            this.error = error;
            this.userState = userState;
        }

        #endregion

        #region Properties

        public Exception Error { get { return this.error; } }

        public object UserState { get { return this.userState; } }

        #endregion
    }
}
