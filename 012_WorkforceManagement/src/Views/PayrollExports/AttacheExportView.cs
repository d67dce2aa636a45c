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
    public class AttacheExportView : PayrollExportForm, IAttacheExportView
    {
        private AttacheExportPresenter presenter;

        public AttacheExportView()
            : base("Attache Export", "File", ExportType.PayrollProcess, ExportType.Employee)
        {
        }

        public string ExportFileName
        {
            get { return FileText; }
            set { FileText = value; }
        }

        public void AttachPresenter(AttacheExportPresenter presenter)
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
            presenter.Filename = name;
        }

        protected override bool Export(ref Collection<PayrollMessage> messages)
        {
            return presenter.Export(ref messages);
        }
    }
}
