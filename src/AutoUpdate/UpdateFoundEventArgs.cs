/*
 * Immutable event data that UpdateChecker raises when the downloaded version is higher than the
 * running assembly's; it carries that version and its location.
 */
using System;

namespace Belravan.Dashboard.Searcher.AutoUpdate
{
	public class UpdateFoundEventArgs : EventArgs
	{
		private Uri updateUri;
		private Version updateVersion;

		public UpdateFoundEventArgs(Uri updateUri, Version updateVersion)
		{
			this.updateUri = updateUri;
			this.updateVersion = updateVersion; 
		}

		public Uri UpdateUri { get { return updateUri; } }
		public Version UpdateVersion { get { return updateVersion; } }
	}
}
