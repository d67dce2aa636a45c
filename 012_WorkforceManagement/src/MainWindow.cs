using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement.Views.NonStaticCodesEditor;

namespace WorkforceManagement
{
    /// <summary>
    /// The main window: its menu opens the top-level screens the way the presenters open each
    /// other; each presenter checks the user's access itself.
    /// </summary>
    public class MainWindow : Form
    {
        public MainWindow()
        {
            var user = IoC.Resolve<SecurityUser>();
            Text = "Workforce Management - " + user.UserName;
            ClientSize = new Size(900, 600);
            StartPosition = FormStartPosition.CenterScreen;

            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());

            var setup = new ToolStripMenuItem("&Setup");
            setup.DropDownItems.Add("&Registration...", null, (s, e) => Open<RegistrationPresenter>(p => p.Display()));
            setup.DropDownItems.Add("&Break Time Setups...", null, (s, e) => Open<BreakTimeSetupListPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Revenue &Forecast Templates...", null, (s, e) => Open<RevenueForecastConfigEditorPresenter>(p => p.Display()));
            setup.DropDownItems.Add("&Kibana Sync...", null, (s, e) => Open<KibanaSyncEditorPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Working &Hours...", null, (s, e) => Open<WorkingHoursPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Working Hours &Categories...", null, (s, e) => Open<WorkingHoursCategoriesPresenter>(p => p.Display()));
            setup.DropDownItems.Add("&Lookup Codes...", null, (s, e) => Open<NonStaticCodesPresenter>(p => p.Display()));

            var employees = new ToolStripMenuItem("&Employees");
            employees.DropDownItems.Add("&Visas...", null, (s, e) => Open<VisaEditorPresenter>(p => p.Display()));

            var payroll = new ToolStripMenuItem("&Payroll");
            payroll.DropDownItems.Add("&Wage Awards...", null, (s, e) => Open<WageAwardEditorPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Wage &Categories...", null, (s, e) => Open<WageCategoryEditorListPresenter>(p => p.DisplayList()));
            payroll.DropDownItems.Add("Interface &Audit...", null, (s, e) => Open<AuditHubPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Weekly &Financials...", null, (s, e) => Open<WeeklyFinancialPresenter>(p =>
            {
                var configuration = IoC.Resolve<IConfiguration>();
                Area site = IoC.Resolve<IAreaManager>().RetrieveSiteList(configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId)).FirstOrDefault();
                p.Display(site, DateUtilities.Weekending(DateTime.Today, configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek)));
            }));
            payroll.DropDownItems.Add("&Recurring Allowances and Deductions...", null, (s, e) => Open<RecurringAllowancesDeductionsPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Pay &Entitlements...", null, (s, e) => Open<EmployeeEntitlementPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("&Item Codes...", null, (s, e) => Open<ItemCodeItemEditorPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Item Code &Links...", null, (s, e) => Open<ItemCodeLinkEditorPresenter>(p => p.Display()));

            var reports = new ToolStripMenuItem("&Reports");
            reports.DropDownItems.Add("&Reports...", null, (s, e) => Open<ReportEditorPresenter>(p =>
            {
                p.Display(DateUtilities.Weekending(DateTime.Today, IoC.Resolve<IConfiguration>().GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek)));
                ((Form)p.View).ShowDialog(this);
            }));

            var menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { file, setup, employees, payroll, reports });
            MainMenuStrip = menu;
            Controls.Add(menu);

            var status = new StatusStrip();
            status.Items.Add("Logged in as " + user.UserName);
            Controls.Add(status);
        }

        private void Open<T>(Action<T> display) where T : IDisposable
        {
            try
            {
                using (var presenter = IoC.Resolve<T>())
                {
                    display(presenter);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
