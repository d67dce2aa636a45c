using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.PayrollExports
{
    /// <summary>
    /// The Attache export: a finalised week's hours per employee, line type and item code (PAYTSHT.INP), or the
    /// employees (EMPLOYEE.KFI), the terminated ones too when the sent periods are included.
    /// </summary>
    public class AttacheExportView : PayrollExportForm<AttacheExportPresenter>, IAttacheExportView
    {
        public AttacheExportView()
            : base("Attache Export", "File", ExportType.PayrollProcess, ExportType.Employee)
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
            Presenter.Filename = name;
        }

        protected override bool Export(ref Collection<PayrollMessage> messages)
        {
            return Presenter.Export(ref messages);
        }
    }
}
