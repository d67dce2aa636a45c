/*
 * Contract for a screen that lists payroll break warnings. BreakWarningPresenter attaches itself,
 * adds detail and warning pairs, shows the screen and then clears it.
 */
using System;
using Workforce.Views.Core;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.Views.Interfaces
{
    public interface IBreakWarningsView : IDisposable
    {
        void AttachPresenter(BreakWarningPresenter presenter);

        void RemovePresenter();

        void Display();

        void AddBreakWarning(
            PayrollDetail detail,
            PayrollWarning warning);

        void Clear();

        void Dispose();
    }
}
