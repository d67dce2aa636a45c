/*
 * Export contract extending IPayrollExportView, whose Display it inherits. Its presenter clears
 * and refills pay periods and pay cycles, adds weekly statuses and sets the export file name. It
 * toggles the processed-payroll display flag and gets yes/no answers from DisplayPrompt.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IPayGlobalPayrollExportView : IPayrollExportView, IDisposable
    {
        void AttachPresenter(PayGlobalPayrollExportPresenter presenter);
        void RemovePresenter();
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void ClearPayPeriods();
        void ClearPayCycles();
        bool DisplayPrompt(string text, string caption);
        void DisplayWarning(string text, string caption);
        string ExportFileName { get; set; }
        void SetIsProcessedPayrollDisplayed(bool isChecked);
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
    }
}
