/*
 * Maintains the list of employee types in an editor view. Display loads every employee type with
 * its employee count, sets add, edit and delete availability from security flags, and shows the
 * view. The other public members work on that loaded state: the cached counts drive both filtering
 * and the rule that a type with employees cannot be deleted.
 */
using System;
using System.Collections.Generic;
using Workforce.Views.Interfaces;
using RENDALOR.Security;
using Workforce.LorlaTor.Services.Interfaces;
using System.Collections.ObjectModel;
using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;
using System.Transactions;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Core.Penalties;
using System.Windows.Forms;
using System.Globalization;

namespace WorkforceManagement.Views.EmployeeTypeEditor
{
    public class EmployeeTypeListPresenter : IDisposable
    {
        private bool m_displayAll = false;
        private IEmployeeTypeListView m_view = null;
        private IEmployeeTypeManager m_employeeTypeManager = null;
        private IPenaltyManager m_penaltyManager = null;
        private IWorkingHoursManager m_workingHoursManager = null;
        private SecurityManager m_securityManager = null;
        /// <summary>
        /// Employee count per employee type Id, replaced on each Display; an Id missing from it
        /// counts as zero.
        /// </summary>
        private Dictionary<Guid, int> m_employeeTypeCounts = new Dictionary<Guid, int>();

        public EmployeeTypeListPresenter(IEmployeeTypeListView view,
            IEmployeeTypeManager employeeTypeManager,
            IPenaltyManager penaltyManager,
            IWorkingHoursManager workingHoursManager,
            SecurityManager securityManager)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            m_view = view;

            if (employeeTypeManager == null)
            {
                throw new ArgumentNullException("employeeTypeManager");
            }
            m_employeeTypeManager = employeeTypeManager;

            if (penaltyManager == null)
            {
                throw new ArgumentNullException("penaltyManager");
            }
            m_penaltyManager = penaltyManager;

            if (workingHoursManager == null)
            {
                throw new ArgumentNullException("workingHoursManager");
            }
            m_workingHoursManager = workingHoursManager;

            if (securityManager == null)
            {
                throw new ArgumentNullException("securityManager");
            }
            m_securityManager = securityManager;
        }

        
        /// <summary>
        /// Null and inactive types are always hidden; an active type shows when DisplayAll is on or
        /// it has at least one employee.
        /// </summary>
        public bool IsEmployeeTypeVisible(EmployeeType employeeType)
        {
            return ((employeeType != null) && employeeType.IsActive &&
                    (m_displayAll || (GetCount(employeeType.Id) != 0)));
        }

        public Boolean DisplayAll
        {
            get
            {
                return m_displayAll;
            }
            // Refilters only when the value changes, and EndUpdate runs even if Filter throws.
            set
            {
                if (m_displayAll != value)
                {
                    m_displayAll = value;
                    m_view.BeginUpdate();
                    try
                    {
                        m_view.Filter();    
                    }
                    finally
                    {
                        m_view.EndUpdate();
                    }
                }    
            }
        }

        /// <summary>
        /// An Id that is not cached returns zero rather than throwing.
        /// </summary>
        private Int32 GetCount(Guid employeeType)
        {
            if (m_employeeTypeCounts.ContainsKey(employeeType))
            {
                return m_employeeTypeCounts[employeeType];
            }
            else
            {
                return 0;
            }
        }

        public Int32 GetEmployeeCount(EmployeeType employeeType)
        {
            if (employeeType == null)
                return 0;
            return GetCount(employeeType.Id);
        }

        public void Update(EmployeeType employeeType)
        {
            if (employeeType != null)
            {
                m_view.UpdateEmployeeType(employeeType);
            }
        }

        /// <summary>
        /// Copies a stored employee type and its allowance penalties under a prefixed description.
        /// Penalties are read with the source Id before the copy's Id and UpdateNumber are reset.
        /// If the new description is already used, a warning is shown and null returned with
        /// nothing created.
        /// </summary>
        public EmployeeType Clone(EmployeeType employeeType)
        {
            if (employeeType != null)
            {
                EmployeeType copyType = m_employeeTypeManager.Retrieve(employeeType.Id);
                Collection<Penalty> penalties = m_penaltyManager.RetrieveEmployeeTypeAllowances(copyType.Id);
                copyType.Id = Guid.Empty;
                copyType.Description = String.Format(CultureInfo.InvariantCulture, "Copy of {0}", copyType.Description.Left(42));
                copyType.UpdateNumber = 0;
                if (m_employeeTypeManager.IsDescriptionUsed(copyType.Description))
                {
                    MessageBox.Show(string.Format("Employee type description {0} is already used", copyType.Description), "Description Used", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }
                // Create and every AddPenalty run in one scope, so they commit together only when
                // Complete is reached.
                using (TransactionScope transactions = TransactionScopeBuilder.CreateDefault())
                {
                    m_employeeTypeManager.Create(copyType);
                    //copy all the penalties
                    foreach (Penalty penalty in penalties)
                    {
                        m_employeeTypeManager.AddPenalty(copyType, penalty);
                    }
                    transactions.Complete();
                }
                // The new type has no employees yet, so it is added with a count of zero.
                m_view.AddEmployeeType(copyType, 0);
                MessageBox.Show("Employee Type Successfully Cloned", "Sucesfully Cloned", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return copyType;
            }
            return null;
        }

        /// <summary>
        /// Deletes only when the cached count is zero and the type is not used in a roster;
        /// otherwise an information box explains why.
        /// </summary>
        public void Remove(EmployeeType employeeType)
        {
            if (employeeType != null)
            {
                int empCount = GetEmployeeCount(employeeType);
                if (empCount != 0)
                {
                    MessageBox.Show("You cannot delete this employee type because employees are assigned!", "Please Note...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (m_employeeTypeManager.IsUsedInRoster(employeeType))
                {
                    MessageBox.Show("You cannot delete this employee type because it is used in a roster", "Please Note...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                    m_employeeTypeManager.Delete(employeeType.Id);
            }    
        }

        /// <summary>
        /// The presenter stays attached while the view is shown and is detached in finally.
        /// </summary>
        public void Display()
        {
            //display the list view
            m_view.AttachPresenter(this);
            try
            {
                m_view.BeginUpdate();
                try
                {
                    // The cache is emptied before reloading and is then replaced by the manager's
                    // counts, which GetCount reads for each row.
                    m_employeeTypeCounts.Clear();
                    m_view.Clear();
                    m_view.IsDeleteEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeTypesDelete);
                    m_view.IsAddEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeTypesAdd);
                    m_view.IsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeTypesEdit);
                    Collection<EmployeeType> list = m_employeeTypeManager.RetrieveList();
                    m_employeeTypeCounts = m_employeeTypeManager.RetrieveEmployeeCounts();
                    foreach (EmployeeType employeeType in list)
                    {
                        m_view.AddEmployeeType(employeeType, GetCount(employeeType.Id));                       
                    }
                }
                finally
                {
                    m_view.EndUpdate();
                }
                // Shown only after EndUpdate has run for the filled list.
                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
