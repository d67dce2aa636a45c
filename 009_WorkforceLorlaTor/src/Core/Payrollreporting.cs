/*
 * Payroll reporting classes with explicit values 47–49 and None at 0, converted by
 * PayrollReportingStringConverter.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Core
{
    [TypeConverter(typeof(PayrollReportingStringConverter))]
    public enum PayrollReporting
    {
        None = 0,

        Normal = 47,
        SpecialWorkingConditions = 48,
        Contractor = 49,
    }
}
