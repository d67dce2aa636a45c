/*
 * Holds one imported text value together with an optional error message; ToString returns the raw
 * value, so the record displays as its text.
 */
namespace Workforce.Views.EmployeeImporter
{
	public class EmployeeImportRecord
	{
		public EmployeeImportRecord(string value)
		{
			this.Value = value;
		}

		public EmployeeImportRecord(string value, string errorMessage)
		{
			this.Value = value;
			this.ErrorMessage = errorMessage;
		}

		#region Properties
		public string Value { get; set; }

		public string ErrorMessage { get; set; }
		#endregion

		public override string ToString()
		{
			return this.Value;
		}
	}
}
