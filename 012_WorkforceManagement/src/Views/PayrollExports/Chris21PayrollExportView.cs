using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.PayrollExports
{
    /// <summary>
    /// The Chris21 payroll export: a finalised week's hours per employee and adjustment code as a time card batch.
    /// </summary>
    public class Chris21PayrollExportView : PayrollExportForm, IChris21PayrollExportView
    {
        private Chris21PayrollExportPresenter presenter;

        public Chris21PayrollExportView()
            : base("Chris21 Payroll Export", "File", ExportType.Payroll)
        {
        }

        public string ExportFilename
        {
            get { return FileText; }
            set { FileText = value; }
        }

        public void AttachPresenter(Chris21PayrollExportPresenter presenter)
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
