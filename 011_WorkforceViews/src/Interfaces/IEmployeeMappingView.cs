/*
 * Declares a disposable mapping view that lists employees and point-of-sale users side by side. It
 * has a remote-only flag, selection on each side and a clear for remote users.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IEmployeeMappingView : IDisposable
    {
        bool RemoteOnly
        {
            get;
            set;
        }
        void AddEmployee(Employee employee);
        void AddUser(PointOfSaleUser user);
        bool Display();
        void AttachPresenter(EmployeeMappingPresenter presenter);
        void RemovePresenter();
        /// <summary>
        /// Users are selected by int and employees by Guid, matching the different key types of the
        /// two lists.
        /// </summary>
        void SelectUser(int user);       
        void SelectEmployee(System.Guid id);
        void ClearRemoteUsers();
    }
}
