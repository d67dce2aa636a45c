using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Converts the time and attendance status of a roster detail to its display text.
    /// </summary>
    public class TimeAttendanceRosterDetailStatusStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((TimeAttendanceRosterDetailStatus)value)
                {
                    case TimeAttendanceRosterDetailStatus.None:
                        return string.Empty;
                    case TimeAttendanceRosterDetailStatus.GracePeriodError:
                        return "Grace Period Error";
                    case TimeAttendanceRosterDetailStatus.Locked:
                        return "Locked";
                    case TimeAttendanceRosterDetailStatus.NotUpdated:
                        return "Not Updated";
                    case TimeAttendanceRosterDetailStatus.MissingData:
                        return "Missing Data";
                    case TimeAttendanceRosterDetailStatus.NoActualData:
                        return "No Actual Data";
                    case TimeAttendanceRosterDetailStatus.Changed:
                        return "Modified";
                    case TimeAttendanceRosterDetailStatus.CalendarConflict:
                        return "Calendar Conflict";
                    case TimeAttendanceRosterDetailStatus.RosterDetailUpdateFailed:
                        return "Roster Detail Update Failed";
                    case TimeAttendanceRosterDetailStatus.CalendarEmployeeUpdateFailed:
                        return "Calendar Update Failed";
                    case TimeAttendanceRosterDetailStatus.Scheduled:
                        return "Scheduled";
                    case TimeAttendanceRosterDetailStatus.Approved:
                        return "Approved";
                    case TimeAttendanceRosterDetailStatus.Cancelled:
                        return "Cancelled";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
