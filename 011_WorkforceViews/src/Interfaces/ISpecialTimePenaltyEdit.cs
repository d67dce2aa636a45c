/*
 * Declares an editor contract for a special-time penalty: settable days, date range, allowance
 * amounts, roundup and BreakTimeBasedOnMethod payment method, with Clear and Print.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.Views.Interfaces
{
    public interface ISpecialTimePenaltyEdit : IDisposable
    {
        /// <summary>
        /// Has a setter, so the whole Collection of DayOfWeek values can be replaced, not just
        /// edited in place.
        /// </summary>
        Collection<DayOfWeek> DaysToApply { get; set; }
        bool AddsToOrdinaryTimes { get; set; }
        decimal AllowancePerHour { get; set; }
        DateTime AppliesFrom { get; set; }
        DateTime AppliesTo { get; set; }
        void Clear();
        bool IsRoundupEnabled { get; set; }
        /// <summary>
        /// Both minimum allowances are doubles, while AllowancePerHour is a decimal.
        /// </summary>
        double MinAllowanceIfEntireShiftNotWorked { get; set; }
        double MinAllowanceIfEntireShiftWorked { get; set; }
        BreakTimeBasedOnMethod PaymentMethod { get; set; }
        void Print();
    }
}
