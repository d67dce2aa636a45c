using System;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;

namespace Workforce.Views.InfoTelPayrollExport
{
    /// <summary>
    /// Defines the view to be used for displaying information relevant to
    /// exporting timesheet details out to InfoTel EmployeeImport.
    /// </summary>
    public interface IInfoTelPayrollExportView : IDisposable
    {
        #region Public Methods

        void AttachPresenter(InfoTelPayrollExportPresenter presenter);
        void RemovePresenter();
        
        
        bool Display();
        void ClearPayPeriods();
        void ClearPayCycles();
        void AddPayrollCycle(PayrollCycle cycle, bool isSelected);
        void AddWeeklyStatus(WeeklyStatus weeklyStatus);
        bool DisplayPrompt(string question, string caption);
        void DisplayWarning(string message, string caption);
        string ExportPath { get; set; }
        #endregion
    }
}
