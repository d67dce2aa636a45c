using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Presenters;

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
            setup.DropDownItems.Add("&Settings...", null, (s, e) => Open<ConfigurationPresenter>(p => p.Display()));
            setup.DropDownItems.Add("&Users and Groups...", null, (s, e) => Open<SystemSecurityPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Change &Password...", null, (s, e) => Open<UserPasswordEditorPresenter>(p => p.Edit()));
            setup.DropDownItems.Add("System &Notes...", null, (s, e) => Open<SystemNotesPresenter>(p => p.Display(GroupId)));
            setup.DropDownItems.Add("&WFMC Settings...", null, (s, e) => Open<WFMCEditorPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Database &Upgrade...", null, (s, e) => Open<DatabaseUpgradePresenter>(p => p.UpdateExistingDatabase(Group, new RENDALOR.Database.Comparator.Core.Database(), 0)));
            setup.DropDownItems.Add("Backup and Rest&ore...", null, (s, e) => Open<BackupPresenter>(p => p.DisplayView()));

            var employees = new ToolStripMenuItem("&Employees");
            employees.DropDownItems.Add("&Visas...", null, (s, e) => Open<VisaEditorPresenter>(p => p.Display()));

            var payroll = new ToolStripMenuItem("&Payroll");
            payroll.DropDownItems.Add("&Wage Awards...", null, (s, e) => Open<WageAwardEditorPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Interface &Audit...", null, (s, e) => Open<AuditHubPresenter>(p => p.Display()));

            var menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { file, setup, employees, payroll });
            MainMenuStrip = menu;
            Controls.Add(menu);

            var status = new StatusStrip();
            status.Items.Add("Logged in as " + user.UserName);
            Controls.Add(status);
        }

        /// <summary>
        /// The logged-in group's id.
        /// </summary>
        private static Guid GroupId
        {
            get { return IoC.Resolve<IConfiguration>().GetValue<Guid>(SiteSettingConfigSwitches.GroupId); }
        }

        /// <summary>
        /// The logged-in group, as the login lists it.
        /// </summary>
        private static Area Group
        {
            get { return IoC.Resolve<IAreaManager>().RetrieveGroupList().First(o => o.Id == GroupId); }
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
