/*
 * Declares the payroll-export view contract that extends IPayrollExportView. It adds presenter
 * attach and removal, weekly statuses, clearable pay periods and payroll cycles, a yes/no prompt,
 * warnings and an export file name. The processed-payroll display can be switched by a bool.
 */
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces 
{
    /// <summary>
    /// Provides the view interface for greentree payroll exporting
    /// </summary>
    public interface IGreentreePayrollExportView : IPayrollExportView
    {
        void AttachPresenter(GreentreePayrollExportPresenter presenter);
        void RemovePresenter();
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        void ClearPayPeriods();
        void ClearPayCycles();
        bool DisplayPrompt(string text, string caption);
        void DisplayWarning(string text, string caption);
        /// <summary>
        /// Gets/Sets the export filename
        /// </summary>
        string ExportFileName
        {
            get;
            set;
        }
        /// <summary>
        /// This is a void setter with no getter, so whether processed payroll is shown can't be
        /// read back through this interface.
        /// </summary>
        void SetIsProcessedPayrollDisplayed(bool isChecked);
        /// <summary>
        /// Each cycle comes with an isSelected flag, so the caller can pick the starting cycle
        /// while the list is filled.
        /// </summary>
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
    }

}
