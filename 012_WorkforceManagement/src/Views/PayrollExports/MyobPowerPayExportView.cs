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
    public class MyobPowerPayExportView : PayrollExportForm<MyobPowerPayExportPresenter>, IMyobPowerPayExportView
    {
        private readonly CheckBox terminated = new CheckBox { Text = "Include terminated employees", AutoSize = true };

        public MyobPowerPayExportView()
            : base("MYOB PowerPay Export", "File", ExportType.Payroll, ExportType.Employee, ExportType.Location, ExportType.Department)
        {
            AddOption(terminated);
            terminated.CheckedChanged += (s, e) => { if (IsAttached) Presenter.IsExportingTerminatedEmployees(terminated.Checked); };
        }

        public string ExportFileName
        {
            get { return FileText; }
            set { FileText = value; }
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
