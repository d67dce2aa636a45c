/*
 * Declares the view contract for a payroll export: a TabsExportPresenter attaches itself, adds
 * payroll cycles and weekly statuses, sets the export file name, and can show warnings.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface ITabsExportView : IDisposable
    {
        string ExportFilename { get; set; }
        bool Display();
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
        void ClearPayPeriods();
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void DisplayWarning(string text, string caption);
        /// <summary>
        /// A one-argument method used in place of a settable property.
        /// </summary>
        void SetIsProcessedPayrollDisplayed(bool value);
        void AttachPresenter(TabsExportPresenter presenter);
        void RemovePresenter();
    }
}
