using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.PayrollExports
{
    /// <summary>
    /// The PayGlobal payroll export: the worked shifts of a finalised week (start, finish and hours) as a CSV timesheet.
    /// </summary>
    public class PayGlobalPayrollExportView : PayrollExportForm<PayGlobalPayrollExportPresenter>, IPayGlobalPayrollExportView
    {
        public PayGlobalPayrollExportView()
            : base("PayGlobal Payroll Export", "File", ExportType.PAYROLL)
        {
        }

        public string ExportFileName
        {
            get { return FileText; }
            set { FileText = value; }
        }

        protected override void ChooseWeek(WeeklyStatus weeklyStatus)
        {
            Presenter.SetWeeklyStatus(weeklyStatus);
        }

        protected override void ChooseCycle(PayrollCycle payCycle)
        {
            Presenter.SetPaycycle(payCycle);
        }

        protected override void ChooseExportType(ExportType exportType)
        {
            Presenter.SetExportType(exportType);
        }

        protected override void IncludeSentPeriods(bool value)
        {
            Presenter.IncludeSentPeriods(value);
        }

        protected override void ChooseFile(string name)
        {
            Presenter.SetExportFileName(name);
        }

        protected override bool Export(ref Collection<PayrollMessage> messages)
        {
            return Presenter.Export(ref messages);
        }
    }
}
