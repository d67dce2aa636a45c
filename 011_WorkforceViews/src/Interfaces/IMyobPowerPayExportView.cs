/*
 * Export contract extending IPayrollExportView, which already derives from IDisposable, so listing
 * IDisposable again adds nothing. Its presenter fills payroll cycles and weekly statuses and sets
 * the export file name. It toggles the processed-payroll and terminated-employee display flags
 * through set methods and gets yes/no answers from DisplayPrompt.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IMyobPowerPayExportView : IPayrollExportView, IDisposable
    {
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void AttachPresenter(MyobPowerPayExportPresenter presenter);
        void RemovePresenter();
        void ClearPayPeriods();
        bool DisplayPrompt(string text, string caption);
        void DisplayWarning(string text, string caption);
        string ExportFileName { get; set; }
        void SetIsProcessedPayrollDisplayed(bool isChecked);
        void SetIsTerminatedEmployeeDisplayed(bool isChecked);
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
        void ClearPayCycles();
    }
}
