/*
 * Reports a calendar conflict when a leave shift falls on a day already marked as leave. The
 * description covers either the whole day or the shift's start and end times. Null means no
 * conflict.
 */
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.RosterAvailability
{
	public class LeaveSuitabilityRule : IShiftSuitabilityRule
	{
		#region IShiftSuitabilityRule Members
		
		/// <summary>
		/// Hours and minutes on a 24-hour clock, so a shift starting at half past one in the
		/// afternoon shows as 13:30.
		/// </summary>
		private static readonly string TimeFormat = "HH:mm";
		
		public Suitability CheckSuitability(Roster roster, EmployeeTypeClassification classification, PayrollDate date, PayrollDetail detail, PayrollDetail replaceShift)
		{
			Suitability s = null;
			if (detail.IsLeave) {
				// check if there's a leave record for this day
				if (date.LeaveDayType != null && date.LeaveDayType.IsLeave) {
					s = new Suitability();
					s.Code = EmployeeSuitability.ConflictsWithCalendar;
					if (date.IsFullDayLeave) {
						s.Description = string.Format("{0} for day", date.LeaveDayType.Description);
					}
					else {
						// convert time to shift start and finish
						s.Description = string.Format("{0} {1} - {2}", date.LeaveDayType.Description, detail.StartTime.ToString(TimeFormat), detail.EndTime.ToString(TimeFormat));
					}
				}
			}

			return s;
		}
		#endregion
	}
}
