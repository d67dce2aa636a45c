using System.Collections.ObjectModel;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.PayrollExports
{
    /// <summary>
    /// The MYOB PowerPay export: a finalised week's payroll (quantity, rate and amount per employee,
    /// department and item code), or the employees (the terminated ones too on asking), the
    /// locations or the departments, each as a tab-separated file.
    /// </summary>
    public class MyobPowerPayExportView : PayrollExportForm, IMyobPowerPayExportView
    {
        private readonly CheckBox terminated = new CheckBox { Text = "Include terminated employees", AutoSize = true };
        private MyobPowerPayExportPresenter presenter;

        public MyobPowerPayExportView()
            : base("MYOB PowerPay Export", "File", ExportType.Payroll, ExportType.Employee, ExportType.Location, ExportType.Department)
        {
            AddOption(terminated);
            terminated.CheckedChanged += (s, e) => { if (IsAttached) presenter.IsExportingTerminatedEmployees(terminated.Checked); };
        }

        public string ExportFileName
        {
            get { return FileText; }
            set { FileText = value; }
        }

        public void AttachPresenter(MyobPowerPayExportPresenter presenter)
        {
            this.presenter = presenter;
        }

        public void RemovePresenter()
        {
            presenter = null;
        }

        public void SetIsTerminatedEmployeeDisplayed(bool isChecked)
        {
            terminated.Checked = isChecked;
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
