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
    public class PayGlobalPayrollExportView : PayrollExportForm, IPayGlobalPayrollExportView
    {
        private PayGlobalPayrollExportPresenter presenter;

        public PayGlobalPayrollExportView()
            : base("PayGlobal Payroll Export", "File", ExportType.PAYROLL)
        {
        }

        public string ExportFileName
        {
            get { return FileText; }
            set { FileText = value; }
        }

        public void AttachPresenter(PayGlobalPayrollExportPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        protected override bool IsAttached
        {
            get { return presenter != null; }
        }

        protected override void ChooseWeek(WeeklyStatus weeklyStatus)
        {
            presenter.SetWeeklyStatus(weeklyStatus);
        }

        protected override void ChooseCycle(PayrollCycle payCycle)
        {
            presenter.SetPaycycle(payCycle);
        }

        protected override void ChooseExportType(ExportType exportType)
        {
            presenter.SetExportType(exportType);
        }

        protected override void IncludeSentPeriods(bool value)
        {
            presenter.IncludeSentPeriods(value);
        }

        protected override void ChooseFile(string name)
        {
            presenter.SetExportFileName(name);
        }

        protected override bool Export(ref Collection<PayrollMessage> messages)
        {
            return presenter.Export(ref messages);
        }
    }
}
