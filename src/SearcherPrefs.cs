/*
 * Searcher's saved settings: the ordered list of searches plus the mini mode, open-new and
 * automatic-update flags, stored as XML through one shared XmlSerializer. The parameterless
 * constructor supplies eight built-in searches and the default flags. The stream constructor
 * deserializes into a temporary instance and copies its four values across. Reading and saving
 * both close the stream they receive, and Save with a path creates or overwrites the file first.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Belravan.Dashboard.Searcher
{
	public class SearcherPrefs
	{
		/// <summary>
		/// Computed once, when the type is first used, under the current user's application data
		/// folder.
		/// </summary>
		private static string defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Dashboard\ComponentPrefs\Searcher.xml";
		private static XmlSerializer Serializer = new XmlSerializer(typeof(SearcherPrefs));
		private Search[] searches;
		private bool miniMode;
		private bool openNew;
		private bool allowUpdates;

		public SearcherPrefs()
		{
			searches = new Search[] {new Search("Google Search","http://www.google.com/search?q="),
										new Search("Google Images","http://images.google.com/images?q="),
										new Search("Google Groups","http://groups.google.com/groups?q="),
										new Search("Google Directory","http://www.google.com/search?cat=gwd%2FTop&q="),
										new Search("Google News","http://news.google.com/news?q="),
										new Search("Dictionary","http://dictionary.reference.com/search?q="),
										new Search("Thesaurus","http://thesaurus.reference.com/search?q="),
										new Search("Stock Quotes","http://www.google.com/search?&q=stocks:+")};
			miniMode = false;
			openNew = true;
			allowUpdates = true;
		}


		// XmlSerializer based constructor using a file
		public SearcherPrefs(string path) : this (new FileStream(path, FileMode.Open, FileAccess.Read)) {}

		// XmlSerializer based constructor using a stream
		public SearcherPrefs(Stream reader)
		{
			try
			{
				// XmlSerializer builds the instance with the parameterless constructor and then
				// sets only what the XML contains, so a file lacking AllowUpdates, for example,
				// still yields true.
				SearcherPrefs prefs = (SearcherPrefs)Serializer.Deserialize(reader);
				searches = prefs.Searches;
				miniMode = prefs.MiniMode;
				openNew = prefs.OpenNew;
				allowUpdates = prefs.AllowUpdates;
			}
			finally
			{
				if(reader != null) {reader.Close();}
			}
		}

		// Regular Constructor
		public SearcherPrefs(Search[] searches, bool miniMode, bool openNew, bool allowUpdates)
		{
			this.searches = searches;
			this.miniMode = miniMode;
			this.openNew = openNew;
			this.allowUpdates = allowUpdates;
		}

		[XmlIgnore]
		public static string DefaultPath {get {return defaultPath;}}
		public Search[] Searches {get {return searches;} set {searches = value;}}
		public bool MiniMode {get {return miniMode;} set {miniMode = value;}}
		public bool OpenNew {get {return openNew;} set {openNew = value;}}
		public bool AllowUpdates {get {return allowUpdates;} set {allowUpdates = value;}}
		public void Save(string Path)
		{
			// FileMode.Create truncates an existing file; the overload below closes the stream.
			FileStream writer = new FileStream(Path, FileMode.Create, FileAccess.Write);
			Save(writer);
		}
		public void Save(Stream Writer)
		{
			try
			{
				Serializer.Serialize(Writer, this);
			}
			finally
			{
				if(Writer != null) {Writer.Close();}
			}

		}
	}
}
