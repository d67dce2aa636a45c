/*
 * Lets the user choose one of an employee's employee type classifications. Display attaches to the
 * view, fills it from the employee manager and returns the view's result. The choice is exposed
 * through SelectedClassification, which also supplies the initial selection.
 */
using System;
using System.Linq;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services.Interfaces;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Presenters
{
    public class EmployeeTypeClassificationSelectPresenter : IDisposable
    {
        private IEmployeeManager m_employeeManager = null;
        private IEmployeeTypeClassificationSelectView m_view = null;

        public EmployeeTypeClassificationSelectPresenter(IEmployeeManager employeeManager, IEmployeeTypeClassificationSelectView view)
        {
            if (employeeManager == null)
            {
                throw new ArgumentNullException("employeeManager");
            }
            m_employeeManager = employeeManager;

            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            m_view = view;
        }

        public EmployeeTypeClassification SelectedClassification { get; set; }

        /// <summary>
        /// The presenter is detached in finally, even when loading or the view throws.
        /// </summary>
        public bool Display(Guid employeeId)
        {
            m_view.AttachPresenter(this);
            try
            {
                SetupView(employeeId);
                return m_view.Display();
            }
            finally
            {
                m_view.DetachPresenter();
            }
        }

        public void Dispose()
        {
            m_view.Dispose();
        }

        private void SetupView(Guid employeeId)
        {
            Collection<EmployeeTypeClassification> list = m_employeeManager.RetrieveEmployeeClassifications(employeeId);
            foreach (EmployeeTypeClassification employeeTypeClassification in list)
            {
                m_view.AddClassification(employeeTypeClassification);
            }
            // A selection set beforehand is kept; otherwise it defaults to the first
            // classification, or stays null for an employee with none.
            if (SelectedClassification == null)
                SelectedClassification = list.FirstOrDefault();
        }
    }
}
