/*
 * Flags an employee as already scheduled when any entry in the day's summary belongs to an area
 * other than the roster's. It returns null when there is no such conflict.
 */
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.RosterAvailability
{
	public class AlreadyRosteredSuitabilityRule : ISuitabilityRule
	{
		public Suitability CheckSuitability(Roster roster, EmployeeTypeClassification classification, PayrollDate date)
		{
			// already scheduled for an area?
			Suitability s = null;
			foreach (var detail in date.Summary) {
				if (detail.Area.Id != roster.Area.Id) {
					s = new Suitability();
					s.Code = EmployeeSuitability.AlreadyScheduled;
				}
			}
			return s;
		}
	}
}
