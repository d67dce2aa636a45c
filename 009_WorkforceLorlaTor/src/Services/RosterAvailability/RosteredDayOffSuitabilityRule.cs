/*
 * Rejects any day whose standard day type is the rostered-day-off category with ScheduledRDO;
 * every other day passes with null.
 */
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.RosterAvailability
{
	public class RosteredDayOffSuitabilityRule : ISuitabilityRule
	{
		public RosteredDayOffSuitabilityRule()
		{
		}

		#region ISuitabilityRule implementation
		public Suitability CheckSuitability(Roster roster, EmployeeTypeClassification classification, PayrollDate date)
		{
			Suitability s = null;
			// Only the Id is compared, so a different instance carrying the same Id still matches.
			if (date.StandardDayType.Id == WorkingHoursCategory.RDO.Id) {
				
				s = new Suitability();
				s.Code = EmployeeSuitability.ScheduledRDO;
			}

			return s;
		}
		#endregion
	}
}
