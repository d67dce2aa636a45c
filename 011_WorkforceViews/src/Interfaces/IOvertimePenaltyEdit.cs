/*
 * Disposable editor contract in which most members are set-only, so the presenter pushes values
 * in. AllowWorkingNormalHours and DaysToApply are the read-write exceptions, and DaysToApply
 * exchanges a whole Collection of DayOfWeek values.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.Views.Interfaces
{
    public interface IOvertimePenaltyEdit : IDisposable
    {
        double MinimimumBreakTimeBetweenShifts { set; }
        double MinimimumBreakTimeBetweenShiftsNewRoster { set; }
        double Spread { set; }
        bool AllowWorkingNormalHours { get; set; }
        void Clear();
        System.Collections.ObjectModel.Collection<System.DayOfWeek> DaysToApply { get; set; }
        PenaltyDayType PenaltyDayType { set; }
        void Print();
        /// <summary>
        /// The three PenaltyRule slots are set separately, and none can be read back through this
        /// contract.
        /// </summary>
        PenaltyRule Rule1 { set; }
        PenaltyRule Rule2 { set; }
        PenaltyRule Rule3 { set; }
        bool IsFixedRateLoading { set; }
    }
}
