/*
 * Export contract extending IPayrollExportView, so Display and disposal come from there. It has
 * the same pay cycle, weekly status, file name and prompt members as the other export contracts in
 * this namespace. It adds a read-write job code export flag and a read-write Title.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IMyobPremierExportView : IPayrollExportView, IDisposable
    {
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void AttachPresenter(MyobPremierExportPresenter presenter);
        void RemovePresenter();
        void ClearPayPeriods();
        void ClearPayCycles();
        bool DisplayPrompt(string text, string caption);
        void DisplayWarning(string text, string caption);
        string ExportFileName { get; set; }
        void SetIsProcessedPayrollDisplayed(bool isChecked);
        void SetIsTerminatedEmployeeDisplayed(bool isChecked);
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
        bool IsJobCodeExported { get; set; }
        string Title { get; set; }
    }
}
