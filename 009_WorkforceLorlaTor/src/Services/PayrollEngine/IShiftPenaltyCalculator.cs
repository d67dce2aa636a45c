using System;
using System.Collections.Generic;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.LorlaTor.Services.PayrollEngine
{
    /// <summary>
    /// Calculates Appropriate classifications effected by a shift's penalties
    /// </summary>
    public interface IShiftPenaltyCalculator
    {
        /// <summary>
        /// Does this require the shift to be broken into chunks in units of a day
        /// </summary>
        bool IsSplitEachDay { get; }

        ShiftState PreviousShiftState { get; set; }

        IEnumerable<PenaltyClassification> RetrieveOveridingClassifications();

        IEnumerable<Guid> OverwrittenStandardWagesPenalties { get; }

        IEnumerable<Penalty> RetrievePenalties(CalendarPublic publicCalendar, RosterTimeSpan timespan, WorkingHoursCategory standardDayType, EmployeeTypeClassification classification);

        IEnumerable<PayrollActivity> Calculate(PayrollDetail detail, Penalty penalty);

        IEnumerable<PayrollActivity> Calculate(PayrollDate payrollDate, Penalty penalty);
    }
}
