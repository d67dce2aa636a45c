using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IRosterEditorEmployeeView: IDisposable
    {
        void BeginUpdate();
        void EndUpdate();

        void AttachPresenter(RosterEditorEmployeePresenter presenter);
        void RemovePresenter();

        void SetEmployees(IEnumerable<Employee> employees);
        void ReSetEmployeesDropdown(IEnumerable<Employee> employees);
        void SetSites(IEnumerable<Area> sites,Area selected);
        void SetDepartments(IEnumerable<Area> areas);
        void SetAreas(IEnumerable<Area> areas);
        
        void SetNavigationDate(DateTime toDate);
            
        void Display();
         
        void Filter();
        void AddDetail(RosterDetail rosterDetail);

        void ResetEmployee(Employee employee);
        void InitView(DateTime weekending);
    }
}
