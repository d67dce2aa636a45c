/*
 * Declares a view for weekly allowances that a WageAdjustmentsPresenter fills with Penalty items,
 * sorts, and detaches from through DetachPresenter.
 */
using System;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWeeklyAllowancesView : IDisposable
    {
        void AddPenalty(Penalty penalty);
        void AttachPresenter(WageAdjustmentsPresenter presenter);
        string Description { get; set; }
        void DetachPresenter();
        void SortGrid();
        bool Display();
    }
}
