/*
 * Weekly stages are numbered 0 to 6 explicitly. The enum is internal, so only this assembly can
 * use it.
 */
namespace Workforce.Views.WeeklyFinancials
{
    internal enum WeeklyIndicator
    {
        NoRosters = 0,
        Scheduling = 1,
        BeingWorked = 2,
        RostersComplete = 3,
        ProcessingPayroll = 4,
        PayrollFinalised = 5,
        SentToPayroll = 6
    }
}
