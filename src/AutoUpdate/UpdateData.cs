/*
 * Holds the set of files an update installs and moves it to and from XML through one shared
 * XmlSerializer. The stream constructor reads a document into a temporary instance and keeps that
 * instance's Updates array. Both the reading constructor and Save close the stream they are given,
 * so callers hand the stream over.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Belravan.Dashboard.Searcher.AutoUpdate
{
	public class UpdateData
	{
		private static XmlSerializer Serializer = new XmlSerializer(typeof(UpdateData));
		private UpdateFile[] updates;
		
		public UpdateData()
		{
			updates = new UpdateFile[0];
		}


		// XmlSerializer based constructor using a file
		public UpdateData(string path) : this (new FileStream(path, FileMode.Open, FileAccess.Read)) {}

		// XmlSerializer based constructor using a stream
		public UpdateData(Stream reader)
		{
			try
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				// A document that contains a DTD makes reading throw, and with no resolver no
				// external resources are fetched.
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				UpdateData data = (UpdateData)Serializer.Deserialize(XmlReader.Create(reader, settings));
				updates = data.Updates;
			}
			finally
			{
				if(reader != null) {reader.Close();}
			}
		}

		// Regular Constructor
		public UpdateData(UpdateFile[] updates)
		{
			this.updates = updates;
		}

		public UpdateFile[] Updates {get {return updates;} set {updates = value;}}

		public void Save(string Path)
		{
			FileStream writer = new FileStream(Path, FileMode.Create, FileAccess.Write);
			Save(writer);
		}
		public void Save(Stream writer)
		{
			try
			{
				Serializer.Serialize(writer, this);
			}
			finally
			{
				if(writer != null) {writer.Close();}
			}
		}
	}
}
