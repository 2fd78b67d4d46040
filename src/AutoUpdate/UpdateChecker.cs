using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Belravan.Dashboard.Searcher.AutoUpdate
{
	/// <summary>
	/// Reads a small text file whose first line is a version and whose second line is the update
	/// address, and raises UpdateFound only when that version is newer than this assembly.
	/// </summary>
	public class UpdateChecker
	{
		public event UpdateFoundEventHandler UpdateFound;
		private Uri updateLocation;

		public Uri UpdateLocation {get {return updateLocation;} set {updateLocation = value;}}

		/// <summary>
		/// The result is reported only through UpdateFound. Nothing is raised when there is no
		/// newer version or when the check fails.
		/// </summary>
		public void CheckForUpdates()
		{
			MemoryStream ms = new MemoryStream();
			FileDownload download = new FileDownload(UpdateLocation, ms, null);
			download.DownloadCompleted += new DownloadCompletedEventHandler(download_DownloadCompleted);
			download.Start();
		}

		private void download_DownloadCompleted(object sender, DownloadCompletedEventArgs e)
		{
			try
			{
				// make sure we didnt encounter an error while we downloaded
				if(e.Error == null)
				{
					// get the MemoryStream out of the FileDownload
					MemoryStream ms = (MemoryStream)(((FileDownload)sender).WriteStream);

					// find out what the version and the url of the update were
					string data = System.Text.Encoding.Default.GetString(ms.ToArray());
					string[] update = data.Split('\n');

					// Make sure the downloaded data is more resent than this version
					Version thisVersion = Assembly.GetExecutingAssembly().GetName().Version;
					Version updateVersion = new Version(update[0]);
					// An equal or older version is ignored without any notice.
					if(updateVersion > thisVersion)
					{
						// there is a new update, so tell the rest of the program about it
						Uri updateUri = new Uri(update[1]);
						this.OnUpdateFound(new UpdateFoundEventArgs(updateUri, updateVersion));
					}
				}
			}
			catch(Exception ex)
			{
				// Network and parse failures are only traced, so listeners never hear about them.
				Debug.WriteLine(String.Format("Searcher.AutoUpdate.UpdateChecker.download_DownloadCompleted\r\n{0}",ex.Message));
			}
		}

		protected virtual void OnUpdateFound(UpdateFoundEventArgs e)
		{
			if(UpdateFound != null)
			{
				UpdateFound(this, e);
			}
		}
	}
}
