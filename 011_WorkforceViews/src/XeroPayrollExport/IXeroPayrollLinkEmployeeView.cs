/*
 * Declares the view contract for linking Workforce employees with Xero employees, coupled to
 * XeroPayrollLinkEmployeePresenter. Employee and XeroLinkedEmployeeContainer entries each have
 * their own add, reset and select-by-Guid members, and RequiresSave tracks pending changes.
 */
using System;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces.Xero;

namespace Workforce.Views.XeroPayrollExport
{
    public interface IXeroPayrollLinkEmployeeView : IDisposable
    {
        void AttachPresenter(XeroPayrollLinkEmployeePresenter presenter);
        void RemovePresenter();

        void BeginUpdate();
        void EndUpdate();

        /// <summary>
        /// This Display returns void, unlike the Boolean Display of the other Xero views, so
        /// callers get no result from it.
        /// </summary>
        void Display();

        void AddEmployee(Employee employee);
        void AddXeroEmployee(XeroLinkedEmployeeContainer employee);

        void DisplayWarning(String message, String caption);

        void ResetWorkforceEmployees();
        void ResetXeroEmployees();

        void SelectWorkforceEmployee(Guid id);
        void SelectXeroEmployee(Guid id);

        Boolean RequiresSave { get; set; }
    }
}
