using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement.Views.EmployeeTypeEditor;
using WorkforceManagement.Views.NonStaticCodesEditor;
using WorkforceManagement.Views.RosterExporter;
using WorkforceManagement.Views.RosterSummaryView;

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
            setup.DropDownItems.Add("&Employee Types...", null, (s, e) => Open<EmployeeTypeListPresenter>(p => p.Display()));

            var employees = new ToolStripMenuItem("&Employees");
            employees.DropDownItems.Add("&Visas...", null, (s, e) => Open<VisaEditorPresenter>(p => p.Display()));

            var rosters = new ToolStripMenuItem("&Rosters");
            rosters.DropDownItems.Add("Roster by &Employee...", null, (s, e) => Open<RosterEditorEmployeePresenter>(p => p.Display(FirstSite(), ThisWeekending())));
            rosters.DropDownItems.Add("&Completed Rosters...", null, (s, e) => Open<RosterListPresenter>(p =>
            {
                Guid rosterId = p.DisplayCompleted(FirstSite());
                if (rosterId != Guid.Empty)
                {
                    Open<RosterCompletedPresenter>(o => o.Display(rosterId));
                }
            }));
            rosters.DropDownItems.Add("Roster &Summary...", null, (s, e) => Open<RosterSummaryPresenter>(p =>
            {
                p.view.Parent = this;
                p.DisplayRoster(FirstSite().Id, ThisWeekending());
                ((Form)p.view).ShowDialog(this);
            }));
            rosters.DropDownItems.Add("&Publish Rosters...", null, (s, e) => Open<RosterExportPresenter>(p => p.Display(FirstSite(), ThisWeekending())));

            var payroll = new ToolStripMenuItem("&Payroll");
            payroll.DropDownItems.Add("&Wage Awards...", null, (s, e) => Open<WageAwardEditorPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Wage &Categories...", null, (s, e) => Open<WageCategoryEditorListPresenter>(p => p.DisplayList()));
            payroll.DropDownItems.Add("Interface &Audit...", null, (s, e) => Open<AuditHubPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("&Penalties and Allowances...", null, (s, e) => Open<PenaltyPresenter>(p => p.Display()));

            var reports = new ToolStripMenuItem("&Reports");
            reports.DropDownItems.Add("&Reports...", null, (s, e) => Open<ReportEditorPresenter>(p =>
            {
                p.Display(DateUtilities.Weekending(DateTime.Today, IoC.Resolve<IConfiguration>().GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek)));
                ((Form)p.View).ShowDialog(this);
            }));

            var menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { file, setup, employees, rosters, payroll, reports });
            MainMenuStrip = menu;
            Controls.Add(menu);

            var status = new StatusStrip();
            status.Items.Add("Logged in as " + user.UserName);
            Controls.Add(status);
        }

        /// <summary>
        /// The first site of the logged-in group, where a screen of one site opens (it offers the
        /// others).
        /// </summary>
        private static Area FirstSite()
        {
            Guid groupId = IoC.Resolve<IConfiguration>().GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            return IoC.Resolve<IAreaManager>().RetrieveSiteList(groupId).FirstOrDefault() ?? new Area();
        }

        /// <summary>
        /// The week ending of today's week.
        /// </summary>
        private static DateTime ThisWeekending()
        {
            return DateUtilities.Weekending(DateTime.Today, IoC.Resolve<IConfiguration>().GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek));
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
