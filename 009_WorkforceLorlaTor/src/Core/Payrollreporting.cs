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

        // Names other screens use: the employees left out of payroll exports (whose pay imports
        // are generated on their own), and the default for a new employee.
        DoNotExport = Contractor,
        Do_Not_Report = Contractor,
        Excluded = Contractor,
        NoIntegration = Contractor,
        CannotBeReported = Contractor,
        SuperOnly = Contractor,
        Roster = Normal,
        Shifts = Normal,
    }
}
