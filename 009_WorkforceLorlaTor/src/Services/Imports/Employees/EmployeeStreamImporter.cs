using System.IO;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.Imports.Employees
{
	/// <summary>
	/// Base class for importers producing a set of employee records.
	/// </summary>
	public abstract class EmployeeStreamImporter : GenericImporter<IEnumerable<EmployeeImportRecord>>
	{
		public EmployeeStreamImporter()
			: base(new GenericImportType(GenericImportRecordType.Employee))
		{
		}

		/// <summary>
		/// Perform an import
		/// </summary>
		/// <returns>Collection of records imported</returns>
		/// <param name="stream">Stream from upload</param>
		public abstract IEnumerable<EmployeeImportRecord> Import(Stream stream);
	}
}
