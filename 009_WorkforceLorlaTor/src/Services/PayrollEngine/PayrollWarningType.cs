namespace Workforce.LorlaTor.Services.PayrollEngine
{
    public enum PayrollWarningType
    {
        None,
        RosterOverlap,
        MinimumBreakTime,

        Unavailable,

        InvalidEmployeeType,
        StandardWorkingWeekNotSpecified,
        CompletionBeforeWeekending,

        LeaveExceedStandardHours,
        
        ShiftIsAuctioned,

        VisaExpired
    }
}
