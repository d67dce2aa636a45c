using System;

namespace Workforce.LorlaTor.Core
{
	/// <summary>
	/// One line of the employee availability list: an employee in one of their classifications,
	/// how suitable they are for the shift, and their hours for the week. WageRate is set only
	/// for users who may see wages.
	/// </summary>
	public class EmployeeAvailabilityRecord : IComparable<EmployeeAvailabilityRecord>
	{
		public EmployeeAvailabilityRecord()
		{
			AvailabilityString = String.Empty;
		}

		public SimpleEmployee Employee { get; set; }

		public EmployeeAvailability Availability { get; set; }

		public EmployeeTypeClassification Classification { get; set; }

		public EmployeeSuitability Suitability { get; set; }

		public string AvailabilityString { get; set; }

		public decimal ScheduledHours { get; set; }

		public decimal ActualHours { get; set; }

		public decimal WageRate { get; set; }

		#region IComparable<EmployeeAvailabilityRecord> Members

		public int CompareTo(EmployeeAvailabilityRecord otherRecord)
		{
			// A null other record compares as equal rather than throwing.
			if (otherRecord == null)
				return 0;

			if (Suitability > otherRecord.Suitability)
				return 1;
			else if (Suitability < otherRecord.Suitability)
				return -1;

			// Ties on suitability fall back to employee name, then employee type, wage rate and
			// wage classification; every one of these must be set or the comparison throws.
			int compareResult = Employee.ToString().CompareTo(otherRecord.Employee.ToString());
			if (compareResult != 0)
				return compareResult;

			compareResult = Classification.EmployeeType.Description.CompareTo(otherRecord.Classification.EmployeeType.Description);
			if (compareResult != 0)
				return compareResult;

			compareResult = Classification.EmployeeType.WageRate.Description.CompareTo(
				otherRecord.Classification.EmployeeType.WageRate.Description);
			if (compareResult != 0)
				return compareResult;

			compareResult = Classification.WageClassification.Description.CompareTo(
				otherRecord.Classification.WageClassification.Description);

			return compareResult;
		}

		#endregion
	}
}
