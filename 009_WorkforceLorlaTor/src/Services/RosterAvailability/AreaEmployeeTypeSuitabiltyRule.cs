using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.RosterAvailability
{
	/// <summary>
	/// Check if employee type needed for area
	/// </summary>
	public class AreaEmployeeTypeSuitabiltyRule : ISuitabilityRule
	{
		#region ISuitabilityRule implementation
		public Suitability CheckSuitability(Roster roster, EmployeeTypeClassification classification, PayrollDate date)
		{
			Suitability s = null;
			// don't pass this rule if the area requires a specific employee type
			if (roster.Area.IsSpecificEmployeeType) {
				if (!roster.Area.EmployeeTypes.Any(o => o.Id == classification.EmployeeType.Id)) {
					s = new Suitability();
					s.Code = EmployeeSuitability.InvalidAreaEmployeeType;
				}
			}

			return s;
		}
		#endregion
	}
}
