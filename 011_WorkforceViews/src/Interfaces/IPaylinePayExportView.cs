/*
 * Export contract extending IPayrollExportView. It carries the same cycle, weekly status and
 * prompt members as the other export contracts here, but has no warning method, and its file
 * property is named ExportFilename.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IPaylinePayExportView : IPayrollExportView, IDisposable
    {
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void AttachPresenter(PaylinePayExportPresenter presenter);
        void ClearPayPeriods();
        bool DisplayPrompt(string text, string title);
        string ExportFilename { get; set; }
        void RemovePresenter();
        void ClearPayCycles();
    }
}
