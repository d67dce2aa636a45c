using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.InfoTelPayrollExport;
using Workforce.Views.Presenters;
using Workforce.Views.XeroPayrollExport;
using WorkforceManagement.Views.EmployeeTypeEditor;
using WorkforceManagement.Views.EmployeeWeeklyHours;
using WorkforceManagement.Views.NonStaticCodesEditor;
using WorkforceManagement.Views.TimeAttendanceRosterEditor;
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
        /// <summary>
        /// The export screen of each payroll product (the group's ifApplicationId) that has one;
        /// MYOB AccountRight Plus shares Premier's, which is titled with the product's name.
        /// </summary>
        private static readonly Dictionary<PayrollInterfaceType, Type> ExportPresenters = new Dictionary<PayrollInterfaceType, Type>
        {
            { PayrollInterfaceType.MyobPowerPay, typeof(MyobPowerPayExportPresenter) },
            { PayrollInterfaceType.WageEasy, typeof(WageEasyExportPresenter) },
            { PayrollInterfaceType.MyobAccountRightPremier, typeof(MyobPremierExportPresenter) },
            { PayrollInterfaceType.Payline, typeof(PaylinePayExportPresenter) },
            { PayrollInterfaceType.MyobAccountRightPlus, typeof(MyobPremierExportPresenter) },
            { PayrollInterfaceType.Tabs, typeof(TabsExportPresenter) },
            { PayrollInterfaceType.ADP, typeof(AdpPayrollExportPresenter) },
            { PayrollInterfaceType.Greentree, typeof(GreentreePayrollExportPresenter) },
            { PayrollInterfaceType.PayGlobal, typeof(PayGlobalPayrollExportPresenter) },
            { PayrollInterfaceType.Xero, typeof(XeroPayrollExportPresenter) },
            { PayrollInterfaceType.Attache, typeof(AttacheExportPresenter) },
            { PayrollInterfaceType.Meridian, typeof(MeridianExportPresenter) },
            { PayrollInterfaceType.Talent2, typeof(Talent2ExportPresenter) },
            { PayrollInterfaceType.Clubline, typeof(ClublineExportPresenter) },
            { PayrollInterfaceType.InfoTel, typeof(InfoTelPayrollExportPresenter) }
        };

        /// <summary>
        /// The import screen of each payroll product that has one.
        /// </summary>
        private static readonly Dictionary<PayrollInterfaceType, Type> ImportPresenters = new Dictionary<PayrollInterfaceType, Type>
        {
            { PayrollInterfaceType.MyobPowerPay, typeof(MyobPowerPayImportPresenter) },
            { PayrollInterfaceType.Xero, typeof(XeroPayrollImportPresenter) }
        };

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
            setup.DropDownItems.Add("&Settings...", null, (s, e) => Open<ConfigurationPresenter>(p => p.Display()));
            setup.DropDownItems.Add("&Users and Groups...", null, (s, e) => Open<SystemSecurityPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Change &Password...", null, (s, e) => Open<UserPasswordEditorPresenter>(p => p.Edit()));
            setup.DropDownItems.Add("System &Notes...", null, (s, e) => Open<SystemNotesPresenter>(p => p.Display(GroupId)));
            setup.DropDownItems.Add("&WFMC Settings...", null, (s, e) => Open<WFMCEditorPresenter>(p => p.Display()));
            setup.DropDownItems.Add("Database &Upgrade...", null, (s, e) => Open<DatabaseUpgradePresenter>(p => p.UpdateExistingDatabase(Group, new RENDALOR.Database.Comparator.Core.Database(), 0)));
            setup.DropDownItems.Add("Backup and Rest&ore...", null, (s, e) => Open<BackupPresenter>(p => p.DisplayView()));

            var employees = new ToolStripMenuItem("&Employees");
            employees.DropDownItems.Add("&Employees...", null, (s, e) => Open<EmployeeDetailsListPresenter>(p => p.Display()));
            employees.DropDownItems.Add("&Standard Working Week...", null, (s, e) => Open<EmployeeStandardWeekPresenter>(p => p.Display(DateTime.Today)));
            employees.DropDownItems.Add("&Visas...", null, (s, e) => Open<VisaEditorPresenter>(p => p.Display()));
            employees.DropDownItems.Add("&Import Employees...", null, (s, e) => Open<EmployeeImportPresenter>(p => p.Display()));
            employees.DropDownItems.Add("&Data Import...", null, (s, e) => Open<DataImportPresenter>(p => p.Display()));
            employees.DropDownItems.Add("&Point of Sale Users...", null, (s, e) => Open<EmployeeMappingPresenter>(p => p.Display()));
            employees.DropDownItems.Add("&Messages...", null, (s, e) => Open<SentMessageListPresenter>(p => p.Display()));

            var rosters = new ToolStripMenuItem("&Rosters");
            rosters.DropDownItems.Add("&New Roster...", null, (s, e) => EditRoster(Choose<RosterCreatePresenter>(p => p.Display(ThisWeekending()))));
            rosters.DropDownItems.Add("&Schedules...", null, (s, e) => EditRoster(Choose<RosterListPresenter>(p => p.DisplaySchedules(FirstSite()))));
            rosters.DropDownItems.Add("S&hifts...", null, (s, e) => EditRoster(Choose<RosterListPresenter>(p => p.DisplayShifts(FirstSite()))));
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
            rosters.DropDownItems.Add("Weekly &Revenue...", null, (s, e) => Open<RevenueEditorPresenter>(p => p.Display(new Area(), ThisWeekending())));
            rosters.DropDownItems.Add("Weekly &Hours...", null, (s, e) => Open<EmployeeWeeklyHoursPresenter>(p => p.Display(ThisWeekending())));

            var timeAttendance = new ToolStripMenuItem("&Time && Attendance");
            timeAttendance.DropDownItems.Add("&Timesheets...", null, (s, e) => Open<TimeAttendanceRosterPresenter>(p => p.Display(FirstSite(), DateTime.Today)));
            timeAttendance.DropDownItems.Add("&Kiosks...", null, (s, e) => Open<KioskListPresenter>(p => p.Display(FirstSite())));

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
            payroll.DropDownItems.Add("E&xport...", null, (s, e) => OpenPayrollScreen<IPayrollExportPresenter>(ExportPresenters, "export", p => p.Display()));
            payroll.DropDownItems.Add("&Import...", null, (s, e) => OpenPayrollScreen<IPayrollImportPresenter>(ImportPresenters, "import", p => p.Display()));
            payroll.DropDownItems.Add("Weekly &Financials...", null, (s, e) => Open<WeeklyFinancialPresenter>(p => p.Display(FirstSite(), ThisWeekending())));
            payroll.DropDownItems.Add("&Recurring Allowances and Deductions...", null, (s, e) => Open<RecurringAllowancesDeductionsPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Pay &Entitlements...", null, (s, e) => Open<EmployeeEntitlementPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("&Item Codes...", null, (s, e) => Open<ItemCodeItemEditorPresenter>(p => p.Display()));
            payroll.DropDownItems.Add("Item Code &Links...", null, (s, e) => Open<ItemCodeLinkEditorPresenter>(p => p.Display()));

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
                p.Display(ThisWeekending());
                ((Form)p.View).ShowDialog(this);
            }));

            var menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { file, setup, employees, rosters, timeAttendance, leave, payroll, reports });
            MainMenuStrip = menu;
            Controls.Add(menu);

            var status = new StatusStrip();
            status.Items.Add("Logged in as " + user.UserName);
            Controls.Add(status);
        }

        /// <summary>
        /// The week ending of today, by the group's first day of the week.
        /// </summary>
        private static DateTime ThisWeekending()
        {
            return DateUtilities.Weekending(DateTime.Today, IoC.Resolve<IConfiguration>().GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek));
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

        private Guid Choose<T>(Func<T, Guid> display)
        {
            Guid chosen = Guid.Empty;
            Open<T>(p => chosen = display(p));
            return chosen;
        }

        private void Open<T>(Action<T> display)
        {
            Open(IoC.Resolve<T>, display);
        }

        /// <summary>
        /// Opens the screen of the chosen payroll product among the screens given.
        /// </summary>
        private void OpenPayrollScreen<T>(Dictionary<PayrollInterfaceType, Type> screens, string name, Action<T> display) where T : IDisposable
        {
            var product = (PayrollInterfaceType)IoC.Resolve<IConfiguration>().GetInt(SiteSettingConfigSwitches.InterfaceApplicationId, 0);
            Type presenter;
            if (screens.TryGetValue(product, out presenter))
            {
                Open(() => (T)IoC.Container.Resolve(presenter), display);
            }
            else
            {
                string text = product == PayrollInterfaceType.None
                    ? ServicesConfigurator.NoPayrollProduct
                    : "The payroll product " + product + " has no " + name + ".";
                MessageBox.Show(this, text, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void Open<T>(Func<T> resolve, Action<T> display)
        {
            try
            {
                T presenter = resolve();
                using (presenter as IDisposable)
                {
                    display(presenter);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, Cause(ex), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// What a failed opening tells the user: the container's failure tells its whole chain, so
        /// of that only the exception that caused it.
        /// </summary>
        internal static string Cause(Exception ex)
        {
            return (ex is ResolutionFailedException && ex.InnerException != null ? ex.InnerException : ex).Message;
        }
    }
}
