using System;
namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the interface for the employee type list view (displays a list of employee types)
    /// </summary>
    public interface IEmployeeTypeListView : IDisposable
    {
        bool IsEditEnabled
        {
            get;
            set;
        }
        bool IsDeleteEnabled
        {
            get;
            set;
        }
        bool IsAddEnabled
        {
            get;
            set;
        }
        void AddEmployeeType(LorlaTor.Core.EmployeeType employeeType, int employeeCount);
        void AttachPresenter(WorkforceManagement.Views.EmployeeTypeEditor.EmployeeTypeListPresenter presenter);
        void BeginUpdate();
        void Clear();
        void EndUpdate();
        void Filter();
        void RemovePresenter();
        void UpdateEmployeeType(LorlaTor.Core.EmployeeType employeeType);
        bool Display();
    }

}
