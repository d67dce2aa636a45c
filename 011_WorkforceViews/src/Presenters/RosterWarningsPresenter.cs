using System.Collections.Generic;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Displays issues of a Rostering or Payslip run in a table
    /// </summary>
    public class RosterWarningsPresenter : IRosterWarningsPresenter
    {
        private readonly IRosterWarningsView m_view;

        /// <summary>
        /// Creates
        /// </summary>
        public RosterWarningsPresenter(IRosterWarningsView view)
        {
            m_view = view;
        }

        /// <summary>
        /// Remove all issues from the table
        /// </summary>
        public void Clear()
        {
            m_view.Clear();
        }

        /// <summary>
        /// Begins an issue adding cycle
        /// </summary>
        public void BeginUpdate()
        {
            m_view.BeginUpdate();
        }

        /// <summary>
        /// ends an issue adding cycle
        /// </summary>
        public void EndUpdate()
        {
            m_view.EndUpdate();
        }

        /// <summary>
        /// Adds a single issue to the display
        /// </summary>
        public void AddWarning(PayrollWarning warning)
        {
            m_view.AddWarning(warning);
        }

        /// <summary>
        /// Adds an entire collection of issues to the display
        /// </summary>
        public void AddWarningRange(IEnumerable<PayrollWarning> warnings)
        {
            foreach (PayrollWarning warning in warnings)
            {
                m_view.AddWarning(warning);
            }
        }

        /// <summary>
        /// Displays the warnings window
        /// </summary>
        public void Display()
        {
            m_view.Display();
        }

        /// <summary>
        /// Disposes
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
