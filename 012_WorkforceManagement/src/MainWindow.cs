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

            var rosters = new ToolStripMenuItem("&Rosters");
            rosters.DropDownItems.Add("&New Roster...", null, (s, e) => EditRoster(Choose<RosterCreatePresenter>(p => p.Display(CurrentWeekending))));
            rosters.DropDownItems.Add("&Schedules...", null, (s, e) => EditRoster(Choose<RosterListPresenter>(p => p.DisplaySchedules(FirstSite))));
            rosters.DropDownItems.Add("S&hifts...", null, (s, e) => EditRoster(Choose<RosterListPresenter>(p => p.DisplayShifts(FirstSite))));
            rosters.DropDownItems.Add("&Completed Rosters...", null, (s, e) => EditRoster(Choose<RosterListPresenter>(p => p.DisplayCompleted(FirstSite))));

            var payroll = new ToolStripMenuItem("&Payroll");
            payroll.DropDownItems.Add("&Wage Awards...", null, (s, e) => Open<WageAwardEditorPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Wage &Categories...", null, (s, e) => Open<WageCategoryEditorListPresenter>(p => p.DisplayList()));
            payroll.DropDownItems.Add("Interface &Audit...", null, (s, e) => Open<AuditHubPresenter>(p => p.Display()));

            var menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { file, setup, employees, rosters, payroll });
            MainMenuStrip = menu;
            Controls.Add(menu);

            var status = new StatusStrip();
            status.Items.Add("Logged in as " + user.UserName);
            Controls.Add(status);
        }

        /// <summary>
        /// The week ending of today's week.
        /// </summary>
        private static DateTime CurrentWeekending
        {
            get { return DateUtilities.Weekending(DateTime.Today, IoC.Resolve<IConfiguration>().GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek)); }
        }

        /// <summary>
        /// The first site of the logged-in group, where the roster list starts.
        /// </summary>
        private static Area FirstSite
        {
            get { return IoC.Resolve<IAreaManager>().RetrieveSiteList(IoC.Resolve<IConfiguration>().GetValue<Guid>(SiteSettingConfigSwitches.GroupId)).FirstOrDefault() ?? new Area(); }
        }

        /// <summary>
        /// The roster chosen or made on a screen, opened in the roster editor.
        /// </summary>
        private void EditRoster(Guid rosterId)
        {
            if (rosterId != Guid.Empty)
            {
                Open<RosterEditorPresenter>(p => p.Display(rosterId));
            }
        }

        private Guid Choose<T>(Func<T, Guid> display) where T : IDisposable
        {
            Guid chosen = Guid.Empty;
            Open<T>(p => chosen = display(p));
            return chosen;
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
