/*
 * Describes a mapping window that lists employee types, working hours and WageEasy awards. The
 * presenter adds to and clears each list and selects entries, by Guid for the first two and by
 * string key for awards.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWageEasyAwardMappingView : IDisposable
    {
        void AddEmployeeType(EmployeeType employeeType);
        void AddWorkingHours(WorkingHours workingHours);
        void AddWageEasyAward(WageEasyAward wageEasyAward);

        bool Display();

        void ClearWageEasyAwards();
        void ClearEmployeeTypes();
        void ClearWorkingHours();

        void SelectWorkingHours(Guid id);
        void SelectEmployeeType(Guid id);
        void SelectWageEasyAward(string key);

        void AttachPresenter(WageEasyAwardMappingPresenter presenter);
        void RemovePresenter();
    }
}
