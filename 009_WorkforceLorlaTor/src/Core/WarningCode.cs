/*
 * Enumerates warning codes as explicit integers, with None as zero; the values have gaps, so
 * callers should use members by name rather than computing codes.
 */
namespace Workforce.LorlaTor.Core
{
    public enum WarningCode
    {
        None = 0,

        ForecastRevenueNotAvailable = 1,

        RosterViolatesTargetSpecification = 13,

        EmployeeIsRosteredInPenaltySituation = 14,

        EmployeeIsRosteredWithoutMandatoryBreak = 15,

        RosterIsIncomplete = 16,

        ActualRevenueNotSpecifiedForPreviousWeeks = 17,

        EmployeeRosteredForMoreOfFewerHoursThanAllowed = 18,

        EmployeeOutOfSpecifiedAvailability = 138,
    }
}
