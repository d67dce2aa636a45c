/*
 * Declares the Xero payroll export view contract, linked to XeroPayrollExportPresenter through
 * AttachPresenter and RemovePresenter. It has members to clear and add payroll cycles and weekly
 * statuses, and setters for the terminated-employee and update-existing options. A prompt returns
 * its answer as a Boolean.
 */
using System;

using Workforce.LorlaTor.Core;

namespace Workforce.Views.XeroPayrollExport
{
    public interface IXeroPayrollExportView : IDisposable
    {
        void AttachPresenter(XeroPayrollExportPresenter presenter);
        void RemovePresenter();

        Boolean Display();

        void ClearPayPeriods();
        void ClearPayCycles();
        void AddPayrollCycle(PayrollCycle cycle, Boolean isSelected);
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);

        void SetIsTerminatedEmployeeIncluded(Boolean value);
        void SetIsUpdatingExistingRecords(Boolean value);

        Boolean DisplayPrompt(String question, String caption);
        void DisplayWarning(String message, String caption);
    }
}
