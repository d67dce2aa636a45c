/*
 * Disposable editor contract holding two double hour minimums and a public holiday flag. All three
 * are read-write alongside Clear and Print.
 */
using System;

namespace Workforce.Views.Interfaces
{
    public interface IMinHoursPerShiftPenaltyEdit : IDisposable
    {
        void Clear();
        bool IsPaidAsLeaveOnPublicHoliday { get; set; }
        double MinimumHoursInFirstEngagement { get; set; }
        double MinimumHoursInSubsequentEngagement { get; set; }
        void Print();
    }
}
