using System;
using System.IO;

namespace RENDALOR.Database.Comparator.Core
{
	public class SQLFile
	{
		public SQLFile()
		{
			Name = string.Empty;
			Version = string.Empty;
			Author = string.Empty;
			Purpose = string.Empty;
		}

		public string Name { get; set; }

		/// <summary>
		/// The database object the file creates: its file name without extension.
		/// </summary>
		public string SQLObjectName
		{
			get { return Path.GetFileNameWithoutExtension(Name); }
		}

		public bool NeverDrop { get; set; }
		public string Version { get; set; }
		public DateTime Date { get; set; }
		public string Author { get; set; }
		public string Purpose { get; set; }
	}
}
