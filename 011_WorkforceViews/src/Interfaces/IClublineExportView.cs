/*
 * Declares the payroll-export view contract that extends IPayrollExportView. It adds an export
 * filename, clearable payroll cycles and pay periods, weekly statuses, warnings and presenter
 * attach and removal.
 */
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IClublineExportView : IPayrollExportView
    {
        /// <summary>
        /// This property is spelled ExportFilename, while the other export views here use
        /// ExportFileName, so shared code can't reach both through one property name.
        /// </summary>
        string ExportFilename
        {
            get;
            set;
        }
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
        void ClearPayPeriods();
        void ClearPayCycles();
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void DisplayWarning(string text,string caption);
        void SetIsProcessedPayrollDisplayed(bool value);
        void AttachPresenter(ClublineExportPresenter presenter);
        void RemovePresenter();
    }

}
