/*
 * Estimated revenue sources numbered 41–44, plus ManualEntry at 46, the same number ManualEntry
 * has in RevenueActualInputMethod.
 */
namespace Workforce.LorlaTor.Core
{
    public enum RevenueEstimatedInputMethod
    {
        None = 0,
        LastYearCorrespondingWeek = 41,
        LastMonthCorrespondingWeek = 42,
        WeekSpecified = 43,
        PosImport = 44,
        ManualEntry = 46,

        Unknown = None,
    }
}
