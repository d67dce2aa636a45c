/*
 * Drives a break-warnings view. Callers first add payroll detail and warning pairs through the
 * presenter. Display then attaches the presenter, shows the view, clears it and detaches it. It
 * returns whatever SetBreakWarningResult last stored, or None if nothing was stored.
 */
using System;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.Views.BreakWarnings;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;

namespace Workforce.Views.Presenters
{
    public class BreakWarningPresenter: IDisposable
    {
        public BreakWarningPresenter(IBreakWarningsView view)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            m_view = view;
        }

        public BreakWarningResult Display()
        {
            // The presenter is attached only for the duration of the call. RemovePresenter sits in
            // the finally block, so it runs even if showing the view throws.
            m_view.AttachPresenter(this);
            try
            {
                m_view.Display();

                // Clear runs only when the view's Display returns normally, so warnings stay in
                // the view if showing it throws.
                Clear();
            }
            finally
            {
                m_view.RemovePresenter();
            }
            return m_breakWarningResult;
        }       
        
        public void SetBreakWarningResult(BreakWarningResult result)
        {
            m_breakWarningResult = result;
        }

        public void Clear()
        {
            m_view.Clear();
        }

        public void AddWarning(
            PayrollDetail detail,
            PayrollWarning warning)
        {
            m_view.AddBreakWarning(
                detail,
                warning);
        }

        public void Dispose()
        {
            m_view.Dispose();
        }

        private IBreakWarningsView m_view;
       
        /// <summary>
        /// Starts as None so that Display always has a defined value to return.
        /// </summary>
        private BreakWarningResult m_breakWarningResult = BreakWarningResult.None;

    }
}
