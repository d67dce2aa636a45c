/*
 * Maintains the list of override pay entitlement codes through the payroll interface, with add,
 * edit and remove each gated by its own permission. Display clears the view and sets the add,
 * delete and edit enabled flags from those same permissions, then loads the override entitlements
 * and shows the view. Each change is written through the payroll entitlement manager first and
 * then mirrored in the view. ValidateEntitlementCode lets the view check a code before it calls
 * the add or update methods.
 */
using System;
using RENDALOR.Security;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class EmployeeEntitlementPresenter : IDisposable 
	{
        private IEmployeeEntitlementView m_view;
        private IPayrollInterface m_payrollInterface;
		private SecurityManager m_securityManager;

        public EmployeeEntitlementPresenter(SecurityManager securityManager, IEmployeeEntitlementView view, IPayrollInterface payrollInterface)
		{
            if (view == null)
			    throw new ArgumentNullException("view");
		    m_view = view;
            view.AttachPresenter(this);
            if (payrollInterface == null)
                throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;
            if (securityManager == null)
				throw new ArgumentNullException("securityManager");
			m_securityManager = securityManager;
		}

        /// <summary>
        /// Returns an empty string for a valid code and otherwise the validator's LastError text,
        /// so callers test for emptiness rather than a flag.
        /// </summary>
        public string ValidateEntitlementCode(string entitlementCode)
        {
            if (!m_payrollInterface.Validator.IsValidEntitlementCode(entitlementCode))
            {
                return m_payrollInterface.Validator.LastError;
            }
            return string.Empty;
        }

		public void AddPayEntitlement(string entitlementCode)
		{
			// Throws AccessDeniedException before anything is created, leaving both the store and
			// the view unchanged.
			if (!m_securityManager.HasAccessTo((int)UserPermissionId.WorkforceAddEntitlements))
				throw new AccessDeniedException("No permissions to add new pay entitlements");

			OverridePayEntitlement entitlement = new OverridePayEntitlement() { EntitlementCode = entitlementCode };
            m_payrollInterface.EntitlementManager.Create(entitlement);
            m_view.AddEntitlement(entitlement);
		}

        public void UpdatePayEntitlement(PayEntitlement entitlement, string newCode)
		{
			if (!m_securityManager.HasAccessTo((int)UserPermissionId.WorkforceEditEntitlements))
				throw new AccessDeniedException("No permissions to update existing pay entitlements");

            // The permission check runs first, so a user without rights still gets the exception
            // even when the entitlement is null. A null entitlement with permission does nothing.
            if (entitlement != null)
            {
				entitlement.EntitlementCode = newCode;
				// The edited entitlement is written through EntitlementManager.Create, the same
				// call AddPayEntitlement uses for new ones.
				m_payrollInterface.EntitlementManager.Create(entitlement);
                m_view.UpdateEntitlement(entitlement);
            }
        }

        public void Delete(PayEntitlement entitlement)
        {
			if (!m_securityManager.HasAccessTo((int)UserPermissionId.WorkforceRemoveEntitlements))
				throw new AccessDeniedException("No permissions to remove existing pay entitlements");

            if (entitlement != null)
            {
                // Removed from the store by its Id, then from the view by object.
                m_payrollInterface.EntitlementManager.Remove(entitlement.Id);
                m_view.Remove(entitlement);
            }
        }

        public void Display()
        {
            m_view.Clear();
			// These flags use the same permission ids the add, remove and update methods check, so
			// the enabled buttons match what those methods allow.
			m_view.IsAddEnabled = m_securityManager.HasAccessTo((int)UserPermissionId.WorkforceAddEntitlements);
			m_view.IsDeleteEnabled = m_securityManager.HasAccessTo((int)UserPermissionId.WorkforceRemoveEntitlements);
			m_view.IsEditEnabled = m_securityManager.HasAccessTo((int)UserPermissionId.WorkforceEditEntitlements);
			// Only override entitlements are listed, which matches the OverridePayEntitlement type
			// that AddPayEntitlement creates.
			var entitlements = m_payrollInterface.EntitlementManager.RetrieveOverrideList();
            foreach (PayEntitlement entitlement in entitlements)
            {
                m_view.AddEntitlement(entitlement);
            }
            m_view.Display();
        }


		#region IDisposable implementation
		/// <summary>
		/// Disposes the view owned by this presenter.
		/// </summary>
		public void Dispose()
		{
			m_view.Dispose();
		}
		#endregion
	}
}
