/*
 * Declares a disposable list view of pay entitlements. Add, edit and delete switches can be read
 * and written. Entries are added, updated and removed one at a time, and Display returns a bool.
 */
using System;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Core;
namespace Workforce.Views.Interfaces
{
    public interface IEmployeeEntitlementView : IDisposable
    {
        bool IsDeleteEnabled
        {
            get;
            set;
        }
        bool IsEditEnabled
        {
            get;
            set;
        }
        bool IsAddEnabled
        {
            get;
            set;
        }
        void AddEntitlement(PayEntitlement entitlement);
        void AttachPresenter(EmployeeEntitlementPresenter presenter);
        void Clear();
        void Remove(PayEntitlement entitlement);
        /// <summary>
        /// The view updates an entry by passing the same PayEntitlement, so rows are matched by
        /// entitlement object, not by index.
        /// </summary>
        void UpdateEntitlement(PayEntitlement entitlement);
        bool Display();
    }

}
