/*
 * Delegate type for handlers of UpdateChecker's UpdateFound event.
 */
namespace Belravan.Dashboard.Searcher.AutoUpdate
{
	public delegate void UpdateFoundEventHandler(object sender, UpdateFoundEventArgs e);
}
