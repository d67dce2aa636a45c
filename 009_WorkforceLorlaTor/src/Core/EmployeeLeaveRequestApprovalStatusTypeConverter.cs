using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Converts a leave request approval status to its display text.
    /// </summary>
    public class EmployeeLeaveRequestApprovalStatusTypeConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch ((EmployeeLeaveRequestApprovalStatus)value)
                {
                    case EmployeeLeaveRequestApprovalStatus.Unapproved:
                        return "Unapproved";
                    case EmployeeLeaveRequestApprovalStatus.Cancelled:
                        return "Cancelled";
                    case EmployeeLeaveRequestApprovalStatus.Approved:
                        return "Approved";
                    case EmployeeLeaveRequestApprovalStatus.Denied:
                        return "Denied";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
