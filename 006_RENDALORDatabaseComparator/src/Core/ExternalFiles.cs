using System.Collections.ObjectModel;

namespace RENDALOR.Database.Comparator.Core
{
	public class ExternalFiles : Collection<SQLFileList>
	{
		public void AddList(SQLFileList fileList)
		{
			Add(fileList);
		}
	}
}
