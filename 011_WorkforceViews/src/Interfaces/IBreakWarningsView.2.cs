using System;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// A view to display break warnings
    /// </summary>
    public interface IBreakWarningsView : IDisposable
    {
        /// <summary>
        /// Adds a warning to the view
        /// </summary>
        void AddBreakWarning(PayrollDetail detail, PayrollWarning warning);
        /// <summary>
        /// Attach the presenter
        /// </summary>
        void AttachPresenter(BreakWarningPresenter presenter);
        void Clear();
        void RemovePresenter();
        /// <summary>
        /// PRompt the display
        /// </summary>
        /// <returns>TRUE if to regenerate roster</returns>
        bool Display();
    }
}
