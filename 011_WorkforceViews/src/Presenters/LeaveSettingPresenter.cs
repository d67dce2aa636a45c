using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Transactions;
using Workforce.LorlaTor;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using RENDALOR.Security;
using RENDALOR.Database.Core;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Manages leave settings
    /// </summary>
    public class LeaveSettingPresenter : IDisposable
    {
        /// <summary>Views the current item</summary>
        private ILeaveSettingsView m_view;

        /// <summary>Manages day types stored in the database</summary>
        private IDayTypeManager m_mngr;

        /// <summary>Interacts with the payroll system, exposes information like pay components</summary>
        private IPayrollInterface m_payrollInterface;

        /// <summary>
        /// Manages what users can do
        /// </summary>
        private SecurityManager m_securityManager;

        /// <summary>Indicates whether to show deactivated leave with the full list</summary>
        private bool m_showAll;

        /// <summary>if any, last error </summary>
        private string m_error = string.Empty;

        /// <summary>Keeps track of modified day types which not yet saved</summary>
        private List<DayType> m_modifiedDayTypes = new List<DayType>();

        /// <summary>The list type to display</summary>
        private DayTypeListType m_listType = DayTypeListType.Leave;

        public LeaveSettingPresenter(ILeaveSettingsView view, IDayTypeManager manager, IPayrollInterface payrollInterface, SecurityManager securityManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (manager == null) throw new ArgumentNullException("manager");
            m_mngr = manager;

            if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;
        }

        public void DisplayDayTypes(DayTypeListType type)
        {
            m_view.AttachPresenter(this);
            try
            {
                RefreshList(type);

	            // Whether the user can add day types
                m_view.IsAddEnabled  = m_securityManager.HasAccessTo((int)SecuredFunctionName.AddDayType);
	            // and whether the user can edit day types
                m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)SecuredFunctionName.EditDayType);
                m_view.Display();
            }
            finally
            {
                m_modifiedDayTypes.Clear();
                m_view.DetachPresenter();
            }
        }

        private void RefreshList(DayTypeListType type)
        {
            RefreshList(type, null);
        }

        /// <summary>Refreshes the list of day types</summary>
        /// <param name="type">The type of list to display</param>
        /// <param name="selected">If specified, is highlighted after refresh</param>
        private void RefreshList(DayTypeListType type, DayType selected)
        {
            m_view.BeginUpdate();
            try
            {
                List<DayType> pending = new List<DayType>(m_modifiedDayTypes);
                m_modifiedDayTypes.Clear();
                // Clear the list
                m_view.Clear();
                m_listType = type;

                Collection<DayType> dayTypes = m_mngr.RetrieveList(type);

                bool isSelected;
                // Add day type list items
                foreach (DayType dayType in dayTypes)
                {
                    DayType modified = pending.Find(delegate(DayType d) { return d.Id == dayType.Id; });
                    if (modified != null)
                    {
                        dayType.IsLeavePaid = modified.IsLeavePaid;
                        m_modifiedDayTypes.Add(dayType);
                    }
                    isSelected = selected != null && dayType.Id == selected.Id;
                    m_view.AddDayType(dayType, isSelected);
                }

                m_view.Filter();
                RequiresSave = m_modifiedDayTypes.Count != 0;
            }
            finally
            {
                m_view.EndUpdate();
            }

            if (selected != null)
            {
                m_view.Select(selected);
            }
        }

        /// <summary>
        /// Indicates whether the specified DayType is visible.
        /// </summary>
        /// <returns>True if visible, otherwise false.</returns>
        public bool IsVisible(DayType dayType)
        {
            return m_showAll || (dayType != null && dayType.Active);
        }

        public void SetShowAll(bool showAll)
        {
            m_showAll = showAll;
            m_view.Filter();
        }

        /// <summary>
        /// Clears any errors
        /// </summary>
        private void ClearError()
        {
            m_error = string.Empty;
        }

        /// <summary>If any, last error</summary>
        public string LastError
        {
            get { return m_error; }
        }

        /// <summary>Updates the IsLeavePaid flag for the specified day type</summary>
        /// <param name="dayType">The day type to update</param>
        /// <param name="isLeavePaid">The new IsLeavePaid value</param>
        public void UpdateDayTypeIsLeavePaid(DayType dayType, bool isLeavePaid)
        {
            dayType.IsLeavePaid = isLeavePaid;
            if (!m_modifiedDayTypes.Contains(dayType))
            {
                m_modifiedDayTypes.Add(dayType);
                RequiresSave = true;
            }
        }

        /// <summary>Cancels the current changes</summary>
        public void Cancel()
        {
            m_modifiedDayTypes.Clear();
        }

        /// <summary>Saves any day type changes</summary>
        public void Save()
        {
            // Treat all modified day types as a single transaction
            using (TransactionScope transaction = TransactionScopeBuilder.CreateDefault())
            {
                foreach (DayType dayType in m_modifiedDayTypes)
                {
                    m_mngr.Update(dayType.Id, dayType);
                }

                m_modifiedDayTypes.Clear();

                transaction.Complete();
            }
            RequiresSave = false;
        }

        /// <summary>Gets or sets whether the view has pending changes that need to be saved</summary>
        public bool RequiresSave
        {
            get { return m_modifiedDayTypes.Count != 0; }
            set { m_view.RequiresSave = value; }
        }
       
        /// <summary>Edits the specified leave type</summary>
        /// <param name="dayType">The day type to edit</param>
        public void EditDayType(DayType dayType)
        {
            if (!m_securityManager.HasAccessToAny((int)SecuredFunctionName.EditDayType, (int)SecuredFunctionName.AddDayType))
                throw new AccessDeniedException("User does not have access to edit day types");

            using (LeaveEditorPresenter presenter = IoC.Resolve<LeaveEditorPresenter>())
            {
                presenter.Display(dayType);
            }

            RefreshList(m_listType, dayType);
        }

        /// <summary>Creates a new leave type</summary>
        public void CreateDayType()
        {
            if (!m_securityManager.HasAccessTo((int)SecuredFunctionName.AddDayType))
                throw new AccessDeniedException("User does not have access to add day types");

            DayType dayType = new DayType();
            dayType.IsLeave = m_listType == DayTypeListType.Leave || m_listType == DayTypeListType.AllDayTypes;
            EditDayType(dayType);
        }

        /// <summary>Keep things tidy</summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
    } // LeaveSettingsPresenter
}
