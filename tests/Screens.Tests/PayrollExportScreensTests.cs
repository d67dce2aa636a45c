using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.Views.InfoTelPayrollExport;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The payroll export screens, each through IPayrollExportPresenter in a session whose group has
    /// the screen's payroll product, driven as its form does: the week chosen among those offered,
    /// the file, the export.
    /// </summary>
    [Collection("Program")]
    public class PayrollExportScreensTests
    {
        private static readonly DateTime Weekending = new DateTime(2024, 8, 4);
        private readonly ProgramFixture m_program;

        public PayrollExportScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        /// <summary>
        /// Per screen: its presenter and view, a product that reaches it (Chris21 and Reckon have none
        /// of their own: they are tried on ADP's codes), the week's status after the export, and what
        /// the file holds for Ann Lee (ANN01, 7.5 hours at $24, $180) and Bob Ray (BOB02, 6 hours at
        /// $25, $150).
        /// </summary>
        public static IEnumerable<object[]> Screens
        {
            get
            {
                const WeeklyStatusCode sent = WeeklyStatusCode.SentToPayroll;
                yield return Screen<AdpPayrollExportPresenter, IAdpPayrollExportView>(PayrollInterfaceType.ADP, sent, "ORD,ANN01,7.5000,,BAR,x", "ORD,BOB02,6.0000,,BAR,x");
                yield return Screen<AttacheExportPresenter, IAttacheExportView>(PayrollInterfaceType.Attache, sent, "T5,BONDI,ANN01,,N,ORD,7.5,,,,04/08/2024,BAR,", "T5,BONDI,BOB02,,N,ORD,6,,,,04/08/2024,BAR,");
                yield return Screen<Chris21PayrollExportPresenter, IChris21PayrollExportView>(PayrollInterfaceType.ADP, sent, "ANN01,04082024,ORD,750,BONDI,BAR,,", "BOB02,04082024,ORD,600,BONDI,BAR,,");
                yield return Screen<ClublineExportPresenter, IClublineExportView>(PayrollInterfaceType.Clubline, sent, "29/07/2024,09:00,0,105,In Entry,ANN01,1,0\n29/07/2024,12:00,0,105,Break Entry,ANN01,1,0\n29/07/2024,12:30,0,105,Break Entry,ANN01,1,0\n29/07/2024,17:00,0,105,Out Entry,ANN01,1,0",
                    "30/07/2024,10:00,0,105,In Entry,BOB02,1,0\n30/07/2024,16:00,0,105,Out Entry,BOB02,1,0");
                yield return Screen<GreentreePayrollExportPresenter, IGreentreePayrollExportView>(PayrollInterfaceType.Greentree, sent, "GL,ANN01,ORD,29-Jul-24,7.5000,WEEK 4 Aug 2024,,BONDIBAR,", "GL,BOB02,ORD,30-Jul-24,6.0000,WEEK 4 Aug 2024,,BONDIBAR,");
                yield return Screen<InfoTelPayrollExportPresenter, IInfoTelPayrollExportView>(PayrollInterfaceType.InfoTel, sent, "ANN01,ORD,7.5000,BAR,,", "BOB02,ORD,6.0000,BAR,,");
                yield return Screen<MeridianExportPresenter, IMeridianExportView>(PayrollInterfaceType.Meridian, WeeklyStatusCode.Processed, @"ANN01\BONDI\\\\\" + "\n" + @"\TH\24.0000\BAR\450.0000\0\0\0\0\0\29072024\", @"BOB02\BONDI\\\\\" + "\n" + @"\TH\25.0000\BAR\360.0000\0\0\0\0\0\30072024\");
                yield return Screen<MyobPowerPayExportPresenter, IMyobPowerPayExportView>(PayrollInterfaceType.MyobPowerPay, sent, "ANN01\t04/08/2024\tBONDI\tBAR\tORD\t7.50\t24.0000\t180.00", "BOB02\t04/08/2024\tBONDI\tBAR\tORD\t6.00\t25.0000\t150.00");
                yield return Screen<MyobPremierExportPresenter, IMyobPremierExportView>(PayrollInterfaceType.MyobAccountRightPremier, sent, "Lee\tAnn\tORD\t\t\t29/07/2024\t7.50\tANN01", "Ray\tBob\tORD\t\t\t30/07/2024\t6.00\tBOB02");
                yield return Screen<PayGlobalPayrollExportPresenter, IPayGlobalPayrollExportView>(PayrollInterfaceType.PayGlobal, sent, "ANN01,29/07/2024,09:00,17:00,7.50,BAR,BONDI", "BOB02,30/07/2024,10:00,16:00,6.00,BAR,BONDI");
                yield return Screen<PaylinePayExportPresenter, IPaylinePayExportView>(PayrollInterfaceType.Payline, sent, "<Employee EmployeeId=\"ANN01\">\n    <CostCenter CostAccountCode=\"BAR\">\n      <PayElement PayElementCode=\"ORD\" Hours=\"7.50\" />", "<Employee EmployeeId=\"BOB02\">\n    <CostCenter CostAccountCode=\"BAR\">\n      <PayElement PayElementCode=\"ORD\" Hours=\"6.00\" />");
                yield return Screen<ReckonExportPresenter, IReckonExportView>(PayrollInterfaceType.ADP, sent, "TIMEACT\t29/07/2024\t\t\"Lee, Ann\"\t\tORD\t7:30\tBAR", "TIMEACT\t30/07/2024\t\t\"Ray, Bob\"\t\tORD\t6:00\tBAR");
                yield return Screen<TabsExportPresenter, ITabsExportView>(PayrollInterfaceType.Tabs, sent, "<EmployeeCode>ANN01</EmployeeCode><LocationId>BAR</LocationId><PayItemCode>ORD</PayItemCode><Hours>7.50</Hours><HourlyRate>24.0000</HourlyRate><TotalAmount>180.0000</TotalAmount>", "<EmployeeCode>BOB02</EmployeeCode><LocationId>BAR</LocationId><PayItemCode>ORD</PayItemCode><Hours>6.00</Hours><HourlyRate>25.0000</HourlyRate><TotalAmount>150.0000</TotalAmount>");
                yield return Screen<Talent2ExportPresenter, ITalent2PayrollExportView>(PayrollInterfaceType.Talent2, sent, "BONDI,,ANN01,1,ORD,7.50,24.00,,0.00,BAR,0.00,0.00,1.00,,,", "BONDI,,BOB02,1,ORD,6.00,25.00,,0.00,BAR,0.00,0.00,1.00,,,");
            }
        }

        public static IEnumerable<object[]> Presenters
        {
            get { return Screens.Select(o => new[] { o[0], o[1], o[2] }); }
        }

        private static object[] Screen<TPresenter, TView>(PayrollInterfaceType product, WeeklyStatusCode statusAfter, string ann, string bob)
        {
            return new object[] { typeof(TPresenter), typeof(TView), product, statusAfter, ann, bob };
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void FinalisedWeekIsExportedWithBothEmployeesHoursAndPay(Type presenterType, Type viewType, PayrollInterfaceType product, WeeklyStatusCode statusAfter, string ann, string bob)
        {
            var week = new PayrollWeekRows(product, WeeklyStatusCode.Finalised);
            string folder = NewFolder();
            var offered = new List<WeeklyStatus>();

            bool displayed = Display(week, presenterType, viewType, offered, folder, () => offered.Single(o => o.Weekending == Weekending));

            Assert.True(displayed);
            string text = File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "*", SearchOption.AllDirectories))).Replace("\r\n", "\n");
            Assert.Contains(ann, text);
            Assert.Contains(bob, text);
            Assert.Equal(statusAfter, IoCManager<IWeeklyStatusManager>().Retrieve(Weekending, week.GroupId).WeeklyStatusCode);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A week that is processed but not finalised is not offered; with no week chosen the export
        /// writes nothing.
        /// </summary>
        [Theory]
        [MemberData(nameof(Presenters))]
        public void WeekNotFinalisedIsNotOfferedAndNothingIsExported(Type presenterType, Type viewType, PayrollInterfaceType product)
        {
            var week = new PayrollWeekRows(product, WeeklyStatusCode.BeingProcessed);
            string folder = NewFolder();
            var offered = new List<WeeklyStatus>();

            bool displayed = Display(week, presenterType, viewType, offered, folder, () => null);

            Assert.False(displayed);
            Assert.Empty(offered);
            Assert.Empty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            Assert.Equal(WeeklyStatusCode.BeingProcessed, IoCManager<IWeeklyStatusManager>().Retrieve(Weekending, week.GroupId).WeeklyStatusCode);
        }

        [Fact]
        public void ExportOverTheMaximumPayrollTargetIsRefused()
        {
            var week = new PayrollWeekRows(PayrollInterfaceType.ADP, WeeklyStatusCode.Finalised, 300m);
            string folder = NewFolder();
            var offered = new List<WeeklyStatus>();
            var warnings = new List<string>();

            bool displayed = Display(week, typeof(AdpPayrollExportPresenter), typeof(IAdpPayrollExportView), offered, folder, () => offered.Single(), warnings);

            Assert.False(displayed);
            Assert.Equal("WARNING: Maximum Payroll Target exceeded.\n\nVerified Total: " + 330m.ToString("c"), Assert.Single(warnings));
            Assert.Empty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            Assert.Equal(WeeklyStatusCode.Finalised, IoCManager<IWeeklyStatusManager>().Retrieve(Weekending, week.GroupId).WeeklyStatusCode);
        }

        /// <summary>
        /// An hourly employee's ordinary lines at two rates are both written, not only the first.
        /// </summary>
        [Fact]
        public void Talent2ExportsEveryOrdinaryLineOfAnHourlyEmployee()
        {
            var week = new PayrollWeekRows(PayrollInterfaceType.Talent2, WeeklyStatusCode.Finalised);
            week.Shift(week.Ann, Weekending.AddDays(-4), 18, 22, 30m, false);
            string folder = NewFolder();
            var offered = new List<WeeklyStatus>();

            Assert.True(Display(week, typeof(Talent2ExportPresenter), typeof(ITalent2PayrollExportView), offered, folder, () => offered.Single()));

            string text = File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "*", SearchOption.AllDirectories)));
            Assert.Contains("BONDI,,ANN01,1,ORD,7.50,24.00,", text);
            Assert.Contains("BONDI,,ANN01,1,ORD,4.00,30.00,", text);
            Directory.Delete(folder, true);
        }

        private T IoCManager<T>()
        {
            return m_program.Container.Resolve<T>();
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "payroll-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "exports"));
            return folder;
        }

        /// <summary>
        /// Opens the screen through IPayrollExportPresenter in the week's session, with a test view
        /// whose Display does what the form does: the export type set, the week chosen (choose
        /// picks it among those offered), the file chosen in folder/exports and Export pressed.
        /// Answers what Display answered: whether the export was made.
        /// </summary>
        private bool Display(PayrollWeekRows week, Type presenterType, Type viewType, List<WeeklyStatus> offered, string folder, Func<WeeklyStatus> choose, List<string> warnings = null)
        {
            IUnityContainer session = week.Session(m_program);
            IUnityContainer program = IoC.Container;
            IoC.Container = session;
            try
            {
                object presenter = null;
                Func<bool> export = () =>
                {
                    var form = new FormActions(presenter);
                    form.Call("SetExportType", ExportType.Payroll);
                    WeeklyStatus chosen = choose();
                    if (chosen != null)
                    {
                        form.Call("SetWeeklyStatus", chosen);
                    }

                    form.ChooseFile(Path.Combine(folder, "exports", "payroll.txt"));
                    return form.Export(chosen);
                };
                object view = typeof(PayrollExportScreensTests).GetMethod(nameof(View), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .MakeGenericMethod(viewType)
                    .Invoke(null, new object[] { (Action<object>)(p => presenter = p), offered, warnings ?? new List<string>(), export });
                session.RegisterInstance(viewType, view);

                using (var screen = (IPayrollExportPresenter)session.Resolve(presenterType))
                {
                    return screen.Display();
                }
            }
            finally
            {
                IoC.Container = program;
            }
        }

        private static TView View<TView>(Action<object> attach, List<WeeklyStatus> offered, List<string> warnings, Func<bool> display)
        {
            return TestViews.Quiet<TView>()
                .On("AttachPresenter", a => { attach(a[0]); return null; })
                .On("ClearPayPeriods", a => { offered.Clear(); return null; })
                .On("AddWeeklyStatus", a => { offered.Add((WeeklyStatus)a[0]); return null; })
                .On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; })
                .On("DisplayPrompt", a => true)
                .On("Display", a => display())
                .Object;
        }

        /// <summary>
        /// What the export forms call on their presenter (the presenters share no interface for it).
        /// </summary>
        private sealed class FormActions
        {
            private readonly object m_presenter;

            public FormActions(object presenter)
            {
                m_presenter = presenter;
            }

            public void Call(string method, object value)
            {
                var info = m_presenter.GetType().GetMethod(method, new[] { value.GetType() });
                if (info != null)
                {
                    info.Invoke(m_presenter, new[] { value });
                }
            }

            /// <summary>
            /// As the forms: InfoTel takes a folder, Payline writes in the folder of the file.
            /// </summary>
            public void ChooseFile(string file)
            {
                var infoTel = m_presenter as InfoTelPayrollExportPresenter;
                if (infoTel != null)
                {
                    infoTel.ExportPath = Path.GetDirectoryName(file);
                    return;
                }

                var payline = m_presenter as PaylinePayExportPresenter;
                if (payline != null)
                {
                    payline.SetExportPath(Path.GetDirectoryName(file));
                }

                ((IPayrollExportPresenter)m_presenter).Filename = file;
            }

            /// <summary>
            /// As the forms: Payline through the export of the chosen week, the others through their own.
            /// </summary>
            public bool Export(WeeklyStatus chosen)
            {
                var messages = new Collection<PayrollMessage>();
                if (m_presenter is PaylinePayExportPresenter)
                {
                    return ((IPayrollExportPresenter)m_presenter).Export(ExportType.Payroll, chosen == null ? DateTime.MinValue : chosen.Weekending, Guid.Empty, ref messages);
                }

                var arguments = new object[] { messages };
                bool done = (bool)m_presenter.GetType().GetMethod("Export", new[] { typeof(Collection<PayrollMessage>).MakeByRefType() }).Invoke(m_presenter, arguments);
                Assert.Empty((Collection<PayrollMessage>)arguments[0]);
                return done;
            }
        }

        /// <summary>
        /// A processed week of one group, as finalising leaves it: Ann Lee worked Monday 9:00 to 17:00
        /// less a half hour break (7.5 hours at $24), Bob Ray Tuesday 10:00 to 16:00 (6 hours at $25),
        /// both part time in the Bar of the site Bondi, paid as the product's item code ORD; the
        /// product's employee codes ANN01 and BOB02 and its location and department codes.
        /// </summary>
        private sealed class PayrollWeekRows
        {
            public readonly Guid GroupId = Guid.NewGuid();
            private readonly Guid m_siteId = Guid.NewGuid();
            private readonly Guid m_barId = Guid.NewGuid();
            private readonly Guid m_rosterId = Guid.NewGuid();
            private readonly Guid m_wageRateId = Guid.NewGuid();
            private readonly Guid m_classificationId = Guid.NewGuid();
            private readonly Guid m_ann;
            private readonly Guid m_bob;

            public Guid Ann { get { return m_ann; } }

            public PayrollWeekRows(PayrollInterfaceType product, WeeklyStatusCode status, decimal? maxTargetPayAmount = null)
            {
                var settings = new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, GroupId);
                settings.SetProperty(SiteSettingConfigSwitches.InterfaceApplicationId, (int)product);
                if (maxTargetPayAmount.HasValue)
                {
                    settings.SetProperty(SiteSettingConfigSwitches.MaxTargetPayAmount, maxTargetPayAmount.Value);
                }
                settings.Save();

                int applicationId = (int)product;
                Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Bondi')", m_siteId, GroupId);
                Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p1, @p2, 'Bar')", m_barId, m_siteId, GroupId);
                Sql.Execute("INSERT INTO WageRate (Id, Description, WorkTypeId) VALUES (@p0, 'Bar Staff', 2)", m_wageRateId);
                Sql.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Rate, Description) VALUES (@p0, @p1, 24, 'Level 1')", m_classificationId, m_wageRateId);
                Guid itemCodeId = Guid.NewGuid();
                Sql.Execute("INSERT INTO ItemCode (Id, ItemCode, CategoryId, ApplicationId) VALUES (@p0, 'ORD', 1, @p1)", itemCodeId, applicationId);
                Sql.Execute("INSERT INTO ItemCodeLink (ItemCodeId, WageRateId, WageRateDetailId, PenaltyId, DayTypeId, SubTargetId, ApplicationId) VALUES (@p0, @p1, @p2, @p2, 0, 0, @p3)",
                    itemCodeId, m_wageRateId, Guid.Empty, applicationId);
                Sql.Execute("INSERT INTO PayItemType (Id, PayItemSubTargetId, Description, PayItemCode) SELECT 0, 0, 'Normal Wages', 0 WHERE NOT EXISTS (SELECT 1 FROM PayItemType WHERE Id=0 AND PayItemSubTargetId=0)");
                Sql.Execute("INSERT INTO Roster (Id, AreaId, WeekendingDate) VALUES (@p0, @p1, @p2)", m_rosterId, m_barId, Weekending);
                m_ann = Employee("Ann", "Lee");
                m_bob = Employee("Bob", "Ray");
                Shift(m_ann, Weekending.AddDays(-6), 9, 17, 24m, true);
                Shift(m_bob, Weekending.AddDays(-5), 10, 16, 25m, false);
                Sql.Execute("INSERT INTO WeeklyStatus (WeekendingDate, GroupId, WeeklyStatusId) VALUES (@p0, @p1, @p2)", Weekending, GroupId, (int)status);
            }

            /// <summary>
            /// A session of the group, with the codes that finalising the week gives (the employee
            /// codes as the payroll product has them).
            /// </summary>
            public IUnityContainer Session(ProgramFixture program)
            {
                IUnityContainer session = program.Container.CreateChildContainer();
                Program.StartSession(session, GroupId, program.User);
                IPayrollInterface payrollInterface = session.Resolve<IPayrollInterface>();
                IAreaManager areas = session.Resolve<IAreaManager>();
                payrollInterface.GenerateAreaCodes(areas.RetrieveSiteList(GroupId).Single(), areas.RetrieveAreaList(m_siteId));
                payrollInterface.EmployeeCodeManager.UpdateCode(m_ann, "ANN01");
                payrollInterface.EmployeeCodeManager.UpdateCode(m_bob, "BOB02");
                return session;
            }

            private Guid Employee(string firstName, string lastName)
            {
                Guid id = Guid.NewGuid();
                Sql.Execute("INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId, PayrollReportingId, WorkTypeId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 2)",
                    id, GroupId, firstName, lastName, m_barId, (int)PayrollReporting.Normal);
                return id;
            }

            public void Shift(Guid employeeId, DateTime day, int start, int end, decimal rate, bool halfHourBreak)
            {
                Guid detailId = Guid.NewGuid();
                DateTime from = day.AddHours(start);
                DateTime to = day.AddHours(end);
                decimal hours = end - start - (halfHourBreak ? 0.5m : 0m);
                Sql.Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, IsApproved, ActualStartTime, ActualEndTime, ActualBreakStart1, ActualBreakEnd1)
                          VALUES (@p0, @p1, @p2, @p3, 1, @p4, @p5, @p6, @p7)",
                    detailId, m_rosterId, employeeId, day, from, to, halfHourBreak ? (object)day.AddHours(12) : null, halfHourBreak ? (object)day.AddHours(12.5) : null);
                Sql.Execute(@"INSERT INTO PayrollActivity (Id, AreaId, RosterId, RosterDetailId, EmployeeId, PayItemTypeId, ActualsInd, ApplicableFrom, ApplicableTo,
                          PayItemUnits, PayItemRate, PayItemAmount, ProcessRecord, WeekendingDate, BaseHourlyRate, GroupId, ClassificationId, EmployeeTypeWageRateId)
                          VALUES (@p0, @p1, @p2, @p3, @p4, 0, 1, @p5, @p6, @p7, @p8, @p9, 1, @p10, @p8, @p11, @p12, @p13)",
                    Guid.NewGuid(), m_barId, m_rosterId, detailId, employeeId, from, to, hours, rate, hours * rate, Weekending, GroupId, m_classificationId, m_wageRateId);
            }
        }
    }
}
