/*
 * Declares a disposable employee list view. Add, edit and delete switches can be read and written.
 * Employees are added, updated and removed one at a time inside BeginUpdate and EndUpdate. The
 * view also has export type options, a message box and integration flags.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IEmployeeDetailsListView : IDisposable
    {
        bool IsAddEnabled
        {
            get;
            set;
        }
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
        /// <summary>
        /// RemoveEmployee and Update each take an Employee, so rows are matched by employee rather
        /// than by position.
        /// </summary>
        void RemoveEmployee(Employee employee);
        void Display();
        void AttachPresenter(EmployeeDetailsListPresenter presenter);
        void RemovePresenter();
        void AddEmployee(Employee emp);
        void Clear();
        void Update(Employee e);
        void BeginUpdate();
        void EndUpdate();
        /// <summary>
        /// Gets/Sets whether the send employee details to kiosk option is visible
        /// </summary>
        bool IsSendToKioskCommandVisible
        {
            get;
            set;
        }
        /// <summary>
        /// Export types arrive as one array, unlike employees, which are added one at a time.
        /// </summary>
        void SetExportTypes(EmployeeExportType[] exports);
        /// <summary>
        /// The icon parameter uses the Windows Forms MessageBoxIcon type, which ties this contract
        /// to Windows Forms.
        /// </summary>
        void DisplayMessage(string message, string caption, System.Windows.Forms.MessageBoxIcon icon);
        bool IsIntegratedWithSolvevio { get; set; }

    }
}
