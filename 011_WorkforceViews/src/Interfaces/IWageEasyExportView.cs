/*
 * Declares a WageEasy payroll export view: it extends IPayrollExportView, so it carries those
 * members as well, and adds prompting, weekly statuses, clearing, the file name and the presenter
 * pair.
 */
using System;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IWageEasyExportView : IPayrollExportView, IDisposable
    {
        bool DisplayPrompt(string text, string title);
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void AttachPresenter(WageEasyExportPresenter presenter);
        void ClearPayPeriods();
        void ClearPayCycles();
        string ExportFileName { get; set; }
        void RemovePresenter();
    }
}
