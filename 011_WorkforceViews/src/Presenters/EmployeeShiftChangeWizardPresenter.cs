/*
 * Lets a user review one employee's shifts on one roster and mark each shift as removed,
 * reassigned to another employee, or reset, collecting these outcomes in Changes. Display stores
 * the payroll container, loads the roster, fills the view with the matching details and returns
 * the view's result. ChangeShift relies on the container and roster that Display stores. It opens
 * an availability list, and a selected record leads ReplacePayroll to build a cloned detail for
 * the chosen employee. Changes is keyed by the original detail, where a null value means removed
 * and any other value is the replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Presenters
{
    public class EmployeeShiftChangeWizardPresenter : IDisposable
    {
        private IEmployeeShiftChangeWizardView m_view;
        private IRosterManager mRosterManager;
        private IRosterDetailManager m_rosterDetailManager;
        private IEmployeeManager m_employeeManager;
        private PayrollContainer m_container;
        /// <summary>
        /// Holds the shift passed to the current ChangeShift, because the selection handler
        /// receives only the chosen availability record.
        /// </summary>
        private PayrollDetail m_replacedShift;
        /// <summary>
        /// Maps each original detail to its outcome: null means removed, non-null is the
        /// replacement detail. Each original has at most one entry.
        /// </summary>
        private Dictionary<PayrollDetail, PayrollDetail> m_changes = new Dictionary<PayrollDetail, PayrollDetail>();
        private Roster mRoster;

        public EmployeeShiftChangeWizardPresenter(IEmployeeShiftChangeWizardView view, IRosterDetailManager rosterDetailManager, IEmployeeManager employeeManager, IRosterManager rosterManager)
        {
            if (view == null) throw new ArgumentNullException("view");

            m_view = view;

            if (rosterDetailManager == null) throw new ArgumentNullException("rosterDetailManager");
            m_rosterDetailManager = rosterDetailManager;

            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            m_employeeManager = employeeManager;

            if (rosterManager == null) throw new ArgumentNullException("rosterManager");
            mRosterManager = rosterManager;
        }

        public bool Display(PayrollContainer container, Guid rosterId, Guid employeeId)
        {
            m_container = container;
            m_view.AttachPresenter(this);

            try
            {
                mRoster = mRosterManager.Retrieve(rosterId);

                // Only details for the requested employee on the requested roster are shown. For
                // example, two payroll dates that each hold one detail for this roster give two
                // rows.
                foreach (var employee in container.Employees.Where(o => o.Employee.Id == employeeId))
                {
                    foreach (var payrollDate in employee.PayrollDates)
                    {
                        foreach (var detail in payrollDate.Summary.Where(o => o.RosterId == rosterId))
                        {
                            m_view.AddRosterDetail(detail);
                        }
                    }
                }

                return m_view.Display();
            }
            finally
            {
                // Runs even if loading or display throws, so the view is always detached from this
                // presenter when Display returns.
                m_view.RemovePresenter();
            }
        }

        public Dictionary<PayrollDetail, PayrollDetail> Changes { get { return m_changes; } }

        public void ResetShift(PayrollDetail payrollDetail)
        {
            // Dropping the entry returns the shift to unchanged. For a shift that has no entry,
            // only the view call has any effect.
            if (m_changes.ContainsKey(payrollDetail)) m_changes.Remove(payrollDetail);
            m_view.ResetShift(payrollDetail);
        }

        public void RemoveShift(PayrollDetail payrollDetail)
        {
            // Overwrites any earlier replacement, so a shift that is changed and then removed ends
            // up mapped to null.
            if (m_changes.ContainsKey(payrollDetail))
                m_changes[payrollDetail] = null;
            else
                m_changes.Add(payrollDetail, null);

            m_view.AddChangedRosterDetail(payrollDetail, null);
        }

        public void ChangeShift(PayrollDetail payrollDetail)
        {
            // Read later by pres_OnSelection, so a selection applies to the shift passed to this
            // call.
            m_replacedShift = payrollDetail;
            using (var pres = IoC.Resolve<EmployeeAvailabilityListPresenter>())
            {
                pres.OnSelection += new SelectionChangedEvent(pres_OnSelection);
                try
                {
                    pres.Display(m_container.GroupId, 
                        payrollDetail.RosterDetailDate, 
                        mRoster, m_container, true, payrollDetail);
                }
                finally
                {
                    // Unsubscribing before disposal stops the availability presenter from keeping
                    // a reference to this handler.
                    pres.OnSelection -= new SelectionChangedEvent(pres_OnSelection);
                }
            }
        }

        void pres_OnSelection(object sender, EmployeeAvailabilityRecord record)
        {
            ReplacePayroll(record.Employee.Id, record.Classification, m_replacedShift);
        }

        private void ReplacePayroll(Guid employeeId, EmployeeTypeClassification classification, PayrollDetail replacedShift)
        {
            PayrollDetail detail = (PayrollDetail)replacedShift.Clone();
            // A new PayrollDate with the same calendar date and a new PayrollEmployee are attached
            // to the clone, so the employee assignments below go to these new objects and not to
            // replacedShift.PayrollDate.
            detail.PayrollDate = new PayrollDate(replacedShift.PayrollDate.CalendarDate);
            detail.EmployeeTypeId = classification.EmployeeType.Id;
            detail.WageClassificationId = classification.WageClassification.Id;
            detail.PayrollDate.PayrollEmployee = new PayrollEmployee(employeeId);
            detail.PayrollDate.PayrollEmployee.Employee = m_employeeManager.Retrieve(employeeId);

            m_view.AddChangedRosterDetail(replacedShift, detail);

            // Remove followed by Add replaces any earlier outcome, for example a shift that was
            // removed and is now reassigned.
            if (m_changes.ContainsKey(replacedShift)) m_changes.Remove(replacedShift);
            m_changes.Add(replacedShift, detail);
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
