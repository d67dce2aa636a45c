/*
 * Contract for an editor that can be cleared and that holds the weekdays a loading applies to and
 * one range.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Workforce.LorlaTor.Core.Penalties;

namespace Workforce.Views.Interfaces
{
    public interface IAppliedShiftLoadingPenaltyEdit : IDisposable
    {
        void Clear();
        Collection<DayOfWeek> DaysToApply { get; set; }
        PenaltyLoadingRange Range1 { get; set; }
    }
}
