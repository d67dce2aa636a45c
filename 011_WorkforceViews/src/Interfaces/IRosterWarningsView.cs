/*
 * Declares a view that receives PayrollWarning items one by one between BeginUpdate and EndUpdate
 * and is shown through Display.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.LorlaTor.Services.PayrollEngine;

    public interface IRosterWarningsView : IDisposable
    {
        void AddWarning(PayrollWarning warning);

        void BeginUpdate();
        void Clear();
        void EndUpdate();
        bool Display();
    }
}
