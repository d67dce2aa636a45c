/*
 * Declares the view contract for a payroll export driven by Talent2ExportPresenter, covering pay
 * cycles, weekly statuses, the export file name, warnings and a yes-or-no prompt.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface ITalent2PayrollExportView : IDisposable
    {
        string ExportFilename { get; set; }
        bool Display();
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
        void ClearPayPeriods();
        /// <summary>
        /// ClearPayCycles and ClearPayPeriods are separate, so the cycle list and the period list
        /// can be cleared independently.
        /// </summary>
        void ClearPayCycles();
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void DisplayWarning(string text, string caption);
        bool DisplayPrompt(string text, string caption);
        void SetIsProcessedPayrollDisplayed(bool value);
        void AttachPresenter(Talent2ExportPresenter presenter);
        void RemovePresenter();
    }
}
