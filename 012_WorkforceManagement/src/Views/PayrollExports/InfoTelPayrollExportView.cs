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
    public class InfoTelPayrollExportView : PayrollExportForm<InfoTelPayrollExportPresenter>, IInfoTelPayrollExportView
    {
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

        protected override string ExportedFile
        {
            get { return Presenter.Filename; }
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
            Presenter.ExportPath = name;
        }

        protected override bool Export(ref Collection<PayrollMessage> messages)
        {
            return Presenter.Export(ref messages);
        }
    }
}
