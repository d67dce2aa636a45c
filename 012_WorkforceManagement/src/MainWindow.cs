using System;
using System.Drawing;
using System.Windows.Forms;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services;
using Workforce.Views.Presenters;
using Workforce.Views.XeroPayrollExport;
using WorkforceManagement.Views.EmployeeTypeEditor;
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
            setup.DropDownItems.Add("&Sites and Areas...", null, (s, e) => Open<SiteEditorPresenter>(p => p.DisplaySite()));
            setup.DropDownItems.Add("Revenue &Streams...", null, (s, e) => Open<RevenueStreamEditPresenter>(p => p.Display(new Area())));
            setup.DropDownItems.Add("&Break Time Setups...", null, (s, e) => Open<BreakTimeSetupListPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Revenue &Forecast Templates...", null, (s, e) => Open<RevenueForecastConfigEditorPresenter>(p => p.Display()));
            setup.DropDownItems.Add("&Kibana Sync...", null, (s, e) => Open<KibanaSyncEditorPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Working &Hours...", null, (s, e) => Open<WorkingHoursPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Working Hours &Categories...", null, (s, e) => Open<WorkingHoursCategoriesPresenter>(p => p.Display()));
            setup.DropDownItems.Add("&Lookup Codes...", null, (s, e) => Open<NonStaticCodesPresenter>(p => p.Display()));
            setup.DropDownItems.Add("&Employee Types...", null, (s, e) => Open<EmployeeTypeListPresenter>(p => p.Display()));
            setup.DropDownItems.Add("&Calendars...", null, (s, e) => Open<CalendarEditorPresenter>(p => p.Display()));

            var employees = new ToolStripMenuItem("&Employees");
            employees.DropDownItems.Add("&Visas...", null, (s, e) => Open<VisaEditorPresenter>(p => p.Display()));

            var rosters = new ToolStripMenuItem("&Rosters");
            rosters.DropDownItems.Add("Weekly &Revenue...", null, (s, e) => Open<RevenueEditorPresenter>(p => p.Display(new Area(),
                DateUtilities.Weekending(DateTime.Today, IoC.Resolve<IConfiguration>().GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek)))));

            var leave = new ToolStripMenuItem("&Leave");
            leave.DropDownItems.Add("Leave &Planner...", null, (s, e) => Open<LeavePlannerPresenter>(p => p.Display()));
            leave.DropDownItems.Add("Leave &Requests...", null, (s, e) => Open<LeaveRequestListPresenter>(p => p.Display()));
            leave.DropDownItems.Add("Leave &Entitlements...", null, (s, e) => Open<LeaveEntitlementListPresenter>(p => p.Display()));
            leave.DropDownItems.Add("&Day and Leave Types...", null, (s, e) => Open<LeaveSettingPresenter>(p => p.DisplayDayTypes(DayTypeListType.AllDayTypes)));

            var payroll = new ToolStripMenuItem("&Payroll");
            payroll.DropDownItems.Add("&Wage Awards...", null, (s, e) => Open<WageAwardEditorPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Wage &Categories...", null, (s, e) => Open<WageCategoryEditorListPresenter>(p => p.DisplayList()));
            payroll.DropDownItems.Add("Interface &Audit...", null, (s, e) => Open<AuditHubPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("&Penalties and Allowances...", null, (s, e) => Open<PenaltyPresenter>(p => p.Display()));

            // The chosen payroll product's own screens, shown for that product only.
            var xeroEmployees = new ToolStripMenuItem("&Xero Employee Links...", null, (s, e) => Open<XeroPayrollLinkEmployeePresenter>(p => p.Display()));
            var wageEasyPayRates = new ToolStripMenuItem("WageEasy Pay &Rates...", null, (s, e) => Open<WageEasyPayRateImportPresenter>(p => p.Display()));
            var wageEasyAwards = new ToolStripMenuItem("WageEasy &Award Mapping...", null, (s, e) => Open<WageEasyAwardMappingPresenter>(p => p.Display()));
            var wageEasyDatabase = new ToolStripMenuItem("WageEasy &Database...", null, (s, e) => Open<WageEasyEditorPresenter>(p => p.Display()));
            payroll.DropDownItems.AddRange(new ToolStripItem[] { xeroEmployees, wageEasyPayRates, wageEasyAwards, wageEasyDatabase });
            payroll.DropDownOpening += (s, e) =>
            {
                var product = (PayrollInterfaceType)IoC.Resolve<IConfiguration>().GetInt(SiteSettingConfigSwitches.InterfaceApplicationId, 0);
                xeroEmployees.Visible = product == PayrollInterfaceType.Xero;
                wageEasyPayRates.Visible = wageEasyAwards.Visible = wageEasyDatabase.Visible = product == PayrollInterfaceType.WageEasy;
            };

            var reports = new ToolStripMenuItem("&Reports");
            reports.DropDownItems.Add("&Reports...", null, (s, e) => Open<ReportEditorPresenter>(p =>
            {
                p.Display(DateUtilities.Weekending(DateTime.Today, IoC.Resolve<IConfiguration>().GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek)));
                ((Form)p.View).ShowDialog(this);
            }));

            var menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { file, setup, employees, rosters, leave, payroll, reports });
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
