/*
 * Manages the screen for recurring allowances and deductions: Display fills the view with the
 * recurring penalties, the group's employees and the weekly or fortnightly repeatable penalties,
 * narrowed to one employee when one is given. Entries reach the presenter through the
 * RecurringPenalty setter and are held in a pending list until Save writes them through the
 * penalty manager, updating those that have an id and creating the rest. Delete skips the pending
 * list and removes a record at once. The group id is read from configuration on each load, and the
 * add, edit and delete rights come from the security manager.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Configuration;
using System.Collections.ObjectModel;
using RENDALOR.Security;
using System.Linq;
using System.Xml.Serialization;

namespace Workforce.Views.Presenters
{
    public class RecurringAllowancesDeductionsPresenter : IDisposable
    {
        private IRecurringAllowancesDeductionsView m_view;
        private IPenaltyManager m_penaltyManager;
        private IEmployeeManager m_empManager;
        private IConfiguration m_configuration;
        private SecurityManager m_securityManager;
        private Guid m_currentEmployee;

        /// <summary>
        /// Pending entries waiting for Save; Save empties the list whatever the outcome.
        /// </summary>
        private Collection<RecurringPenalty> penaltyList = new Collection<RecurringPenalty>();

        public RecurringAllowancesDeductionsPresenter(IRecurringAllowancesDeductionsView view, IPenaltyManager pMgr, IEmployeeManager empMgr, IConfiguration configuration, SecurityManager securityManager)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            if (pMgr == null)
            {
                throw new ArgumentNullException("pMgr");
            }
            if (empMgr == null)
            {
                throw new ArgumentNullException("empMgr");
            }
            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            m_view = view;
            m_penaltyManager = pMgr;
            m_empManager = empMgr;
            m_securityManager = securityManager;
            m_view.AttachPresenter(this);
        }

        /// <summary>
        /// Write-only: an assignment here queues the entry through SetRecurringPenalty, which
        /// checks rights and may throw AccessDeniedException.
        /// </summary>
        public RecurringPenalty RecurringPenalty
        {
            set
            {
                SetRecurringPenalty(value);
            }
        }

        /// <summary>
        /// Guid.Empty means LoadPenalties shows every employee's entries.
        /// </summary>
        public Guid CurrentEmployee
        {
            get
            {
                return m_currentEmployee;
            }
            set
            {
                m_currentEmployee = value;
            }
        }

        private void SetRecurringPenalty(RecurringPenalty rp)
        {
            // Either edit or create rights are enough to queue an entry.
            if (!m_securityManager.HasAccessToAny((int)Workforce.LorlaTor.Core.ApplicationAction.RecurSettingEdit, (int)Workforce.LorlaTor.Core.ApplicationAction.RecurSettingCreate))
                throw new AccessDeniedException("User does not have permissions to modify allowances and deductions");
            // The view is marked as needing a save before the entry is queued.
            m_view.RequiresSave = true;

            // look for duplicate enteries for UI screen
            var repeatRecord = penaltyList.FirstOrDefault(p => p == rp);

            // if this is a duplicate simply update the amount
            if (repeatRecord != null)
            {
                // An entry already queued is not added a second time; instead its Amount is reset
                // to its penalty's Field2, if a penalty is set.
                if (repeatRecord.Penalty != null)
                    repeatRecord.Amount = repeatRecord.Penalty.Field2; // reset to default amount
            }
            else
            {
                // add new recurring penalty
                penaltyList.Add(rp);
            }
        }

        public void Display(Guid employeeId)
        {
            m_view.IsAddEnabled = m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.RecurSettingCreate);
            m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.RecurSettingEdit);
            m_view.IsDeleteEnabled = m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.RecurSettingRemove);

            // go to this employee after pages loaded
            // default to this employee once the pages are loaded
            m_currentEmployee = employeeId;

            // load screen
            m_view.Clear();
            // m_currentEmployee is set above before this call, so LoadPenalties filters by it;
            // AddEmployee then marks the same employee in the list.
            LoadPenalties();
            AddEmployee(employeeId);
            AddPenalty();
            m_view.Display();
        }

        public void Display()
        {
            // Guid.Empty shows every employee's entries and preselects no employee.
            Display(Guid.Empty);
        }

        public void LoadPenalties()
        {
            var penalties = m_penaltyManager.RetrieveRecurringPenalties(
                    m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));

            // With an employee set, only that employee's entries are sent; otherwise all entries
            // are sent, sorted by last name and then first name.
            if (m_currentEmployee != Guid.Empty)
            {
                // only show penalties for selected employee
                var orderedPenalties =
                    penalties
                        .FindAll(p => p.Employee.Id == m_currentEmployee)
                        .OrderBy(o => o.Employee.LastName)
                        .ThenBy(o => o.Employee.FirstName);

                // sorted
                foreach (RecurringPenalty rp in orderedPenalties)
                {
                    m_view.AddRecurringPenalty(rp);
                }
            }
            else
            {
                // sort order lastname, firstname
                var orderedPenalties =
                    penalties
                        .OrderBy(o => o.Employee.LastName)
                        .ThenBy(o => o.Employee.FirstName);

                // show all penalties
                foreach (RecurringPenalty rp in orderedPenalties)
                {
                    m_view.AddRecurringPenalty(rp);
                }
            }
        }

        private void AddEmployee(Guid employeeId)
        {
            m_view.ClearEmployees();
            IEnumerable<Employee> employees = m_empManager.RetrieveSummaryList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId), false);
            foreach (Employee employee in employees)
            {
                m_view.AddEmployee(employee, employeeId == employee.Id);
            }

            // set the employee after making sure the employee is in the list
            if (employeeId != Guid.Empty)
            {
                m_view.EmployeeId = employeeId;
            }
        }

        private void AddPenalty()
        {
            m_view.ClearPenalties();
            // Only repeatable penalties whose Field1 equals Weekly or Fortnightly, compared as
            // doubles, are offered.
            List<Penalty> penalities = m_penaltyManager.RetrievePenalties(PenaltyClassification.Repeatable).Where(o => o.Field1 == (double)RepeatPeriod.Weekly || o.Field1 == (double)RepeatPeriod.Fortnightly).ToList();
            foreach (Penalty penalty in penalities)
            {
                m_view.AddPenalty(penalty);
            }
        }

        public bool Save()
        {
            bool success = true;
            foreach (RecurringPenalty rp in penaltyList)
            {
                // Entries missing an employee or a penalty are skipped and make the result false,
                // but the Clear below still discards them.
                if (rp.Employee != null && rp.Penalty != null)
                {
                    // A non-empty Id updates the existing record; Guid.Empty creates a new one.
                    if (rp.Id != Guid.Empty)
                    {
                        m_penaltyManager.UpdateRecurringPenalty(rp.Id, rp);
                    }
                    else
                    {
                        m_penaltyManager.CreateRecurringPenalty(rp);
                    }
                    m_view.RequiresSave = false;
                }
                else
                {
                    success = false;
                }
            }
            penaltyList.Clear();
            return success;
        }

        public void Delete(Guid id)
        {
            if (!m_securityManager.HasAccessTo((int)Workforce.LorlaTor.Core.ApplicationAction.RecurSettingRemove))
                throw new AccessDeniedException("User does not have permissions to remove allowances and deductions");
            // Deletes through the manager at once; neither the pending list nor the view is
            // changed here.
            m_penaltyManager.DeleteRecurringPenalty(id);
        }

        #region IDisposable Members

        /// <summary>
        /// Disposing the presenter disposes the view; the managers are left alone.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}
