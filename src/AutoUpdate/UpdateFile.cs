/*
 * One file in an update: its raw bytes and the destination path, which may hold environment
 * variables that are expanded when the file is written.
 */
using System;
namespace Belravan.Dashboard.Searcher.AutoUpdate
{
	public class UpdateFile
	{
		private byte[] file;
		private string path;

		public UpdateFile()
		{
			file = new byte[0];
			path = String.Empty;
		}

		public UpdateFile(byte[] file, string path)
		{
			this.file = file;
			this.path = path;
		}

		public byte[] File {get {return file;} set {file = value;}}
		public string Path {get {return path;} set {path = value;}}
	}
}
