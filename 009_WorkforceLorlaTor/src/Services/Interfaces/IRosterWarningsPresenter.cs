/*
 * Declares a disposable presenter that gathers PayrollWarning items, with BeginUpdate and
 * EndUpdate around batches of changes, plus Clear and Display.
 */
using System;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IRosterWarningsPresenter : IDisposable
    {
        void AddWarning(PayrollWarning warning);
        void BeginUpdate();
        void Clear();
        void Display();
        void EndUpdate();
    }
}
