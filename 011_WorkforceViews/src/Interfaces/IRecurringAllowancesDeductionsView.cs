/*
 * Disposable grid contract for recurring penalties, driven by an attached
 * RecurringAllowancesDeductionsPresenter. Recurring penalties, penalty choices and employees are
 * added separately, employees with an isSelected flag. EmployeeId is set-only, so the presenter
 * can push the current id but not read it back.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IRecurringAllowancesDeductionsView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        void AddRecurringPenalty(RecurringPenalty p);
        void AttachPresenter(RecurringAllowancesDeductionsPresenter presenter);
        void Display();
        void SetupGrid();
        void Clear();
        void ClearPenalties();
        void ClearEmployees();
        void AddPenalty(Penalty p);
        void AddEmployee(Employee e, bool isSelected);
        bool RequiresSave { get; set; }
        Guid EmployeeId { set; }
    }
}
