/*
 * Delegate type for handlers told that a file download has finished or failed.
 */
namespace Belravan.Dashboard.Searcher.AutoUpdate
{
	public delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedEventArgs e);
}
