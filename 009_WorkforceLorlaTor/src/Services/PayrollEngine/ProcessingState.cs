using System;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// The counters of OvertimeCalculator's state machine while it walks the ranges of an overtime
    /// penalty over one shift. Hours are decimal hours from the start of the shift.
    /// </summary>
    public class ProcessingState
    {
        public PenaltyRangeCounter CurrentState { get; set; }
        public PenaltyRuleProcessingInstruction ProcessingInstruction { get; set; }
        public PenaltyPaymentType PenaltyType { get; set; }

        public decimal HourlyRate { get; set; }
        public decimal TotalHours { get; set; }
        public decimal EmployeeStdHours { get; set; }
        public decimal HoursWorkedSoFar { get; set; }
        public decimal AccruedHours { get; set; }
        public decimal WorkHours { get; set; }
        public decimal OvertimeHours { get; set; }
        public decimal PaidStartHours { get; set; }
        public decimal PaidEndHours { get; set; }
        public decimal WeeklyOvertimeStartHours { get; set; }
        public decimal StartShiftBreakMinutes { get; set; }

        public DateTime WorkStart { get; set; }
        public DateTime OvertimeStart { get; set; }
        public DateTime OvertimeEnd { get; set; }

        public bool ExtraIndicator { get; set; }
        public bool IsSpreadStartedBeforeShift { get; set; }

        public int PayItemSubTargetId { get; set; }
        public int NextSubTargetId { get; set; }
    }
}
