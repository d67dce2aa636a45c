using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.InfoTelPayrollExport;

namespace WorkforceManagement.Views.PayrollExports
{
    /// <summary>
    /// The InfoTel payroll export: a finalised week's hours per employee, time key and department as
    /// a CSV file named after the week in the folder chosen.
    /// </summary>
    public class InfoTelPayrollExportView : PayrollExportForm, IInfoTelPayrollExportView
    {
        private InfoTelPayrollExportPresenter presenter;

        public InfoTelPayrollExportView()
            : base("InfoTel Payroll Export", "Folder", ExportType.Export)
        {
            IsFolder = true;
        }

        public string ExportPath
        {
            get { return FileText; }
            set { FileText = value; }
        }

        public void AttachPresenter(InfoTelPayrollExportPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        protected override string ExportedFile
        {
            get { return presenter.Filename; }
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
            presenter.ExportPath = name;
        }

        protected override bool Export(ref Collection<PayrollMessage> messages)
        {
            return presenter.Export(ref messages);
        }
    }
}
