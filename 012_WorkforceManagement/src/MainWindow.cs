using System;
using System.Drawing;
using System.Windows.Forms;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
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

            var employees = new ToolStripMenuItem("&Employees");
            employees.DropDownItems.Add("&Employees...", null, (s, e) => Open<EmployeeDetailsListPresenter>(p => p.Display()));
            employees.DropDownItems.Add("&Standard Working Week...", null, (s, e) => Open<EmployeeStandardWeekPresenter>(p => p.Display(DateTime.Today)));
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
