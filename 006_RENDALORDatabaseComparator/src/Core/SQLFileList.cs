using System.Collections.ObjectModel;

namespace RENDALOR.Database.Comparator.Core
{
	public class SQLFileList : Collection<SQLFile>
	{
		public SQLFileList()
		{
			BaseDirectory = string.Empty;
		}

		public SQLFileType FileType { get; set; }
		public string BaseDirectory { get; set; }

		public SQLFile AddFile()
		{
			var file = new SQLFile();
			Add(file);
			return file;
		}

		public SQLFile File(int index)
		{
			return Items[index];
		}
	}
}
