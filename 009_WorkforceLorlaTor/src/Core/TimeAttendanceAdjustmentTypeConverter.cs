using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Converts a time and attendance adjustment type to its display text.
    /// </summary>
    public class TimeAttendanceAdjustmentTypeConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((TimeAttendanceAdjustmentType)value)
                {
                    case TimeAttendanceAdjustmentType.ChangedActuals:
                        return "Changed Actuals";
                    case TimeAttendanceAdjustmentType.ApprovedRecord:
                        return "Approved Record";
                    case TimeAttendanceAdjustmentType.UnapprovedRecord:
                        return "Unapproved Record";
                    case TimeAttendanceAdjustmentType.DeletedRecord:
                        return "Deleted Record";
                    case TimeAttendanceAdjustmentType.ChangedArea:
                        return "Changed Area";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
