using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;

namespace WorkforceManagement.Views.PayrollExports
{
    /// <summary>
    /// The Payline export: a finalised week's pay elements (hours) and sundries (amounts) per
    /// employee and cost centre (the department, on asking), one XML timesheet per site, written in
    /// the folder of the file chosen.
    /// </summary>
    public class PaylinePayExportView : PayrollExportForm<PaylinePayExportPresenter>, IPaylinePayExportView
    {
        private readonly CheckBox costAccount = new CheckBox { Text = "Export departments as cost accounts", AutoSize = true, Checked = true };

        public PaylinePayExportView()
            : base("Payline Export", "File")
        {
            AddOption(costAccount);
            costAccount.CheckedChanged += (s, e) => { if (IsAttached) Presenter.UseCostAccount(costAccount.Checked); };
        }

        public string ExportFilename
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

        protected override void IncludeSentPeriods(bool value)
        {
            Presenter.IncludeSentPeriods(value);
        }

        /// <summary>
        /// The presenter writes its files in its export path, the folder of the file.
        /// </summary>
        protected override void ChooseFile(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                Presenter.SetExportPath(Path.GetDirectoryName(name));
            }

            Presenter.SetExportFileName(name);
        }

        /// <summary>
        /// Through the export of a given week, which refuses an export while no week is chosen.
        /// </summary>
        protected override bool Export(ref Collection<PayrollMessage> messages)
        {
            DateTime weekending = ChosenWeek == null ? DateTime.MinValue : ChosenWeek.Weekending;
            return Presenter.Export(ExportType.Payroll, weekending, IoC.Resolve<IConfiguration>().GetValue<Guid>(SiteSettingConfigSwitches.GroupId), ref messages);
        }
    }
}
