/*
 * Tells the search edit dialog whether it adds a new search or edits one.
 */
namespace Belravan.Dashboard.Searcher
{
	public enum SearcherEditFormMode
	{
		New,
		Edit
	}
}
