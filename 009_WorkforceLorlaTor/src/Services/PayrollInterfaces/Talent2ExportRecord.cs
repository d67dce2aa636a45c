using System;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
	/// <summary>
	/// One line of a Talent2 pay file: a pay component of an employee for a client (site) and cost
	/// centre, as hours at a rate, an override amount (DollInd "D") or leave between two dates.
	/// </summary>
	public class Talent2ExportRecord
	{
		public Talent2ExportRecord()
		{
			ClientId = string.Empty;
			PayProcessNumber = string.Empty;
			EmployeeId = string.Empty;
			PayNumber = string.Empty;
			PayComponentNumber = string.Empty;
			DollInd = string.Empty;
			CostCentre = string.Empty;
			RateSet = string.Empty;
		}

		public string ClientId { get; set; }
		public string PayProcessNumber { get; set; }
		public string EmployeeId { get; set; }
		public string PayNumber { get; set; }
		public string PayComponentNumber { get; set; }
		public decimal CurrentHours { get; set; }
		public decimal RateAmount { get; set; }
		public string DollInd { get; set; }
		public decimal AllowanceDeductionValue { get; set; }
		public string CostCentre { get; set; }
		public decimal CostHours { get; set; }
		public decimal CostValue { get; set; }
		public decimal TaxPeriods { get; set; }
		public string RateSet { get; set; }
		public DateTime LeaveDateFrom { get; set; }
		public DateTime LeaveDateTo { get; set; }
	}
}
