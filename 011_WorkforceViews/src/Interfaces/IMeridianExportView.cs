/*
 * Export contract that extends IPayrollExportView, so it inherits Display and IDisposable from
 * there. Its presenter fills pay cycles, each with an isSelected flag, adds weekly statuses and
 * sets the export file name. It gets yes/no answers from DisplayPrompt's bool.
 */
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IMeridianExportView : IPayrollExportView
    {
        void AttachPresenter(MeridianExportPresenter presenter);
        void RemovePresenter();

        string ExportFileName { get; set; }
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void ClearPayCycles();
        void ClearPayPeriods();
        bool DisplayPrompt(string question, string caption);
        void DisplayWarning(string warning, string caption);
        void SetIsProcessedPayrollDisplayed(bool display);
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
    }
}
