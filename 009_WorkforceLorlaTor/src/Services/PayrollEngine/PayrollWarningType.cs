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

        VisaExpired,

        // More hours scheduled in a week than the employee's visa allows.
        VisaHoursExceeded,

        // Names the roster screens use for the same warnings.
        Availability = Unavailable,
        BreakTime = MinimumBreakTime,
        BreakExceedsVariationThreshold = MinimumBreakTime,
        StandardWorkingWeek = StandardWorkingWeekNotSpecified,
        TooMuchLeave = LeaveExceedStandardHours,
        Visa = VisaHoursExceeded
    }
}
