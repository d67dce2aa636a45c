using System.Collections.ObjectModel;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.PayrollExports
{
    /// <summary>
    /// The MYOB AccountRight (Premier or Plus) export: a finalised week's timesheets (units per
    /// employee, payroll category and day, the departments as jobs on asking), or the employees
    /// (the terminated ones too on asking), each as a tab-separated MYOB import file.
    /// </summary>
    public class MyobPremierExportView : PayrollExportForm<MyobPremierExportPresenter>, IMyobPremierExportView
    {
        private readonly CheckBox terminated = new CheckBox { Text = "Include terminated employees", AutoSize = true };
        private readonly CheckBox jobCodes = new CheckBox { Text = "Export departments as jobs", AutoSize = true };

        public MyobPremierExportView()
            : base("MYOB AccountRight Export", "File", ExportType.PAYROLL, ExportType.EMPLOYEES)
        {
            AddOption(terminated);
            AddOption(jobCodes);
            terminated.CheckedChanged += (s, e) => { if (IsAttached) Presenter.IsExportingTerminatedEmployees(terminated.Checked); };
            jobCodes.CheckedChanged += (s, e) => { if (IsAttached) Presenter.IncludeDepartmentCodes = jobCodes.Checked; };
        }

        public string ExportFileName
        {
            get { return FileText; }
            set { FileText = value; }
        }

        public bool IsJobCodeExported
        {
            get { return jobCodes.Checked; }
            set { jobCodes.Checked = value; }
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public void SetIsTerminatedEmployeeDisplayed(bool isChecked)
        {
            terminated.Checked = isChecked;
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
