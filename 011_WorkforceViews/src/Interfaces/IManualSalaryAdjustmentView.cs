/*
 * Disposable dialog contract paired with a WageAdjustmentsPresenter. Display returns a bool
 * outcome to the caller.
 */
using System;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IManualSalaryAdjustmentView : IDisposable
    {
        void AttachPresenter(WageAdjustmentsPresenter presenter);
        void DetachPresenter();
        bool Display();
    }
}
