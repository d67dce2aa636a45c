/*
 * Declares the payroll-export view contract that extends IPayrollExportView. It adds presenter
 * attach and removal, clearable lists of pay periods and payroll cycles, weekly statuses, a yes/no
 * prompt, a warning and an editable export file name.
 */
namespace Workforce.Views.Interfaces
{
    public interface IAttacheExportView : IPayrollExportView
    {
        void AttachPresenter(Presenters.AttacheExportPresenter presenter);
        void RemovePresenter();
        void AddWeeklyStatus(LorlaTor.Core.WeeklyStatus weeklyStatus);
        void ClearPayCycles();
        void ClearPayPeriods();
        bool DisplayPrompt(string question, string caption);
        void DisplayWarning(string warning, string caption);
        string ExportFileName
        {
            get;
            set;
        }
        void SetIsProcessedPayrollDisplayed(bool isChecked);
        /// <summary>
        /// The isSelected flag lets the caller mark which added cycle starts out chosen.
        /// </summary>
        void AddPayrollCycle(LorlaTor.Core.PayrollCycle cycle, bool isSelected);
    }
}
