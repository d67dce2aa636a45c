/*
 * Declares the Xero payroll import view contract, linked to XeroPayrollImportPresenter. It has the
 * same cycle and weekly status members as the export view, plus a CanRunImport flag and separate
 * calls to enable and disable the wait cursor.
 */
using System;

using Workforce.LorlaTor.Core;

namespace Workforce.Views.XeroPayrollExport
{
    public interface IXeroPayrollImportView : IDisposable
    {
        void AttachPresenter(XeroPayrollImportPresenter presenter);
        void RemovePresenter();

        bool Display();

        bool CanRunImport { get; set; }

        Boolean DisplayPrompt(String text, String caption);
        void DisplayWarning(String message, String caption);

        void EnableWaitCursor();
        void DisableWaitCursor();

        void ClearPayPeriods();
        void ClearPayCycles();
        void AddPayrollCycle(PayrollCycle cycle, Boolean isSelected);
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
    }
}
