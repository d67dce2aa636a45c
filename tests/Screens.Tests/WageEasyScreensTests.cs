using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Database;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The WageEasy screens that run without WageEasy's own database: the export of a finalised
    /// week's time cards and of the employees to files, and the settings of WageEasy's database,
    /// which the screens that read it (pay rates, award mapping) connect with.
    /// </summary>
    [Collection("Program")]
    public class WageEasyScreensTests : IDisposable
    {
        private static readonly DateTime Weekending = new DateTime(2024, 9, 15);
        private readonly ProgramFixture m_program;
        private readonly Guid m_groupId = Guid.NewGuid();
        private readonly IUnityContainer m_session;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "wageeasy-" + Guid.NewGuid().ToString("N"));

        public WageEasyScreensTests(ProgramFixture program)
        {
            m_program = program;
            m_session = m_program.SessionWithProduct(PayrollInterfaceType.WageEasy, m_groupId);
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Opens the export and does there what the form does.
        /// </summary>
        private void Export(Action<WageEasyExportPresenter, List<WeeklyStatus>> export, Func<object[], object> prompt = null)
        {
            WageEasyExportPresenter presenter = null;
            var weeks = new List<WeeklyStatus>();
            m_session.RegisterInstance(TestViews.Quiet<IWageEasyExportView>()
                .On("AttachPresenter", a => { presenter = (WageEasyExportPresenter)a[0]; return null; })
                .On("ClearPayPeriods", a => { weeks.Clear(); return null; })
                .On("AddWeeklyStatus", a => { weeks.Add((WeeklyStatus)a[0]); return null; })
                .On("DisplayPrompt", prompt ?? (a => false))
                .On("Display", a => { export(presenter, weeks); return true; }).Object);
            using (IPayrollExportPresenter exportPresenter = m_session.Resolve<WageEasyExportPresenter>())
            {
                Assert.True(exportPresenter.Display());
            }
        }

        [Fact]
        public void WeekExportedIsSentAndListedAgainOnlyWithTheSentWeeks()
        {
            var statuses = m_session.Resolve<IWeeklyStatusManager>();
            statuses.Create(new WeeklyStatus(m_groupId, Weekending) { WeeklyStatusCode = WeeklyStatusCode.Finalised });
            string file = Path.Combine(m_folder, "Payroll_20240915.wtc");

            Export((presenter, weeks) =>
            {
                presenter.SetExportPath(m_folder);
                presenter.SetWeeklyStatus(weeks.Single(o => o.Weekending == Weekending));
                Assert.Equal(file, presenter.Filename);
                var messages = new Collection<PayrollMessage>();
                Assert.True(presenter.Export(ref messages));
                Assert.True(File.Exists(file));
                Assert.Equal(WeeklyStatusCode.Sent, statuses.Retrieve(Weekending, m_groupId).WeeklyStatusCode);

                presenter.IncludeSentPeriods(true);
                Assert.Contains(weeks, o => o.Weekending == Weekending);
            });

            // Exported again, the file is kept unless the user chooses to overwrite it.
            var prompts = new List<string>();
            Export((presenter, weeks) =>
            {
                Assert.DoesNotContain(weeks, o => o.Weekending == Weekending);
                presenter.SetExportPath(m_folder);
                var messages = new Collection<PayrollMessage>();
                Assert.False(presenter.Export(ExportType.WageEasyPayroll, Weekending, m_groupId, ref messages));
            }, a => { prompts.Add((string)a[0]); return false; });
            Assert.Equal("Export file exists. Do you wish to overwrite?", prompts.Single());
        }

        [Fact]
        public void EmployeesExportedAreTheCurrentOnesWithTheirCodes()
        {
            var area = new Area { GroupId = m_groupId, SiteId = Guid.NewGuid(), Description = LeaveScreensTests.Unique("Bar"), IsActive = true };
            m_session.Resolve<IAreaManager>().Create(area);
            IPayrollInterface payroll = m_session.Resolve<IPayrollInterface>();
            var employees = m_session.Resolve<IEmployeeManager>();
            var ann = new Employee { GroupId = m_groupId, FirstName = "Ann", LastName = LeaveScreensTests.Unique("Lee"), EmployeeStatusCode = EmploymentStatus.Current, DefaultArea = area, Suburb = "Manly", Postcode = "2095", StartDate = new DateTime(2023, 2, 1) };
            var les = new Employee { GroupId = m_groupId, FirstName = "Les", LastName = LeaveScreensTests.Unique("Lee"), EmployeeStatusCode = EmploymentStatus.Terminated, DefaultArea = area };
            employees.Create(ann);
            employees.Create(les);
            payroll.EmployeeCodeManager.Create(ann.Id, "WE" + ann.LastName.Substring(4));
            payroll.EmployeeCodeManager.Create(les.Id, "WE" + les.LastName.Substring(4));
            string file = null;

            Export((presenter, weeks) =>
            {
                presenter.SetExportPath(m_folder);
                presenter.SetExportType(ExportType.EmployeeLoad);
                presenter.IsExportingTerminatedEmployees(false);
                file = presenter.Filename;
                var messages = new Collection<PayrollMessage>();
                Assert.True(presenter.Export(ref messages));
            });

            Assert.Equal(Path.Combine(m_folder, "Employees_00010101.txt"), file);
            Assert.Equal(new[] { string.Join(",", "WE" + ann.LastName.Substring(4), ann.LastName, "Ann", "", "", "Manly", "2095", "", "", "01/02/2023", "", "", "") }, File.ReadAllLines(file));
        }

        [Fact]
        public void DatabaseSettingsAreWhatTheWageEasyDatabaseIsOpenedWith()
        {
            WageEasyEditorPresenter presenter = null;
            var shown = new List<string>();
            m_session.RegisterInstance(TestViews.Quiet<IWageEasyEditorView>()
                .On("AttachPresenter", a => { presenter = (WageEasyEditorPresenter)a[0]; return null; })
                .On("set_DatabasePassword", a => { shown.Add((string)a[0]); return null; })
                .On("set_DataProvider", a => { shown.Add((string)a[0]); return null; })
                .On("Display", a =>
                {
                    presenter.SetDatabasePath("/srv/wageeasy/WageEasy.mdb");
                    presenter.SetDatabasePassword("s3cret");
                    presenter.SetDataProvider("Microsoft.Jet.OLEDB.4.0");
                    return true;
                }).Object);

            using (var editor = m_session.Resolve<WageEasyEditorPresenter>())
            {
                editor.Display();
            }

            // Until set, WageEasy's default password and the ACE provider.
            Assert.Equal(new[] { "<wageeasy-default-password>", "Microsoft.ACE.OLEDB.12.0", "s3cret", "Microsoft.Jet.OLEDB.4.0" }, shown);
            var manager = (WageEasyDbManager)m_session.Resolve<IWageEasyManager>();
            Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/srv/wageeasy/WageEasy.mdb;Persist Security Info=False;Jet OLEDB:Database Password=s3cret;", manager.ConnectionString());
        }
    }
}
