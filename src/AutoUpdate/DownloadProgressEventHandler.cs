/*
 * Delegate type for download progress callbacks, which drive UpdateDownloadForm's progress bar.
 */
namespace Belravan.Dashboard.Searcher.AutoUpdate
{
	public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);
}
