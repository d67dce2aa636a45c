using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Imports;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;
using ViewRecord = Workforce.Views.EmployeeImporter.EmployeeImportRecord;
using ImportRecord = Workforce.LorlaTor.Services.Imports.Employees.EmployeeImportRecord;

namespace Screens.Tests
{
    /// <summary>
    /// The employee imports: new employees from the CSV file of the employee import screen, and
    /// employees from a delimited file or a database query of the data import screen, through their
    /// presenters, into a new group with its own site, area, employee type, award, working hours and
    /// calendar, logged in with a payroll product chosen.
    /// </summary>
    [Collection("Program")]
    public sealed class EmployeeImportScreensTests : IDisposable
    {
        private const PayrollInterfaceType Product = PayrollInterfaceType.Xero;

        private readonly ProgramFixture m_program;
        private readonly IUnityContainer m_session;
        private readonly Guid m_groupId = Guid.NewGuid();
        private readonly string m_unique = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly Guid m_areaId = Guid.NewGuid();
        private readonly Guid m_calendarId = Guid.NewGuid();
        private readonly Guid m_workingHoursId = Guid.NewGuid();
        private readonly Guid m_employeeTypeId = Guid.NewGuid();
        private readonly List<string> m_files = new List<string>();

        public EmployeeImportScreensTests(ProgramFixture program)
        {
            m_program = program;
            m_session = program.SessionWithProduct(Product, m_groupId);
            m_session.RegisterInstance<IDirectDataImportSQLView>(TestViews.Quiet<IDirectDataImportSQLView>().Object);
            IoC.Container = m_session;

            // The group's site with its bar (a cost centre), known to the payroll product by the site's code.
            Guid siteId = Guid.NewGuid();
            Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, AreaType, IsActive) VALUES (@p0, @p0, @p1, @p2, 1, 1)", siteId, m_groupId, Site);
            Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, AreaType, IsActive) VALUES (@p0, @p1, @p1, @p2, 'Bar', 3, 1)", m_areaId, siteId, m_groupId);
            Sql.Execute("INSERT INTO ifLocation (Id, AreaId, Code, Label, ApplicationId) VALUES (@p0, @p1, @p2, @p3, @p4)", Guid.NewGuid(), siteId, SiteCode, Site, (int)Product);

            // A part-time bar attendant of the award, at $25 (category 1), on 20 hours a week.
            Guid awardId = Guid.NewGuid(), wageRateId = Guid.NewGuid();
            Sql.Execute("INSERT INTO WageAward (Id, Description) VALUES (@p0, @p1)", awardId, Award);
            Sql.Execute("INSERT INTO WageRate (Id, Description, WorkTypeId, WageAwardId) VALUES (@p0, 'Bar', 2, @p1)", wageRateId, awardId);
            Sql.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, Description) VALUES (@p0, @p1, 1, 25, 'Level 1')", Guid.NewGuid(), wageRateId);
            Sql.Execute("INSERT INTO EmployeeType (Id, Description, IsActive, WorkTypeId, WageRateId) VALUES (@p0, @p1, 1, 2, @p2)", m_employeeTypeId, EmployeeType, wageRateId);
            Sql.Execute("INSERT INTO WorkingHours (Id, Description, WorkTypeId, DefaultHoursPerWeek) VALUES (@p0, @p1, 2, 20)", m_workingHoursId, WorkingHours);
            Sql.Execute("INSERT INTO Calendar (Id, Description) VALUES (@p0, @p1)", m_calendarId, Calendar);

            // The lookup codes and the tax scale of employees set up in the payroll product, as the
            // lookup codes screen and the payroll product's import make them.
            Sql.Execute("INSERT INTO Code (Id, CodesMasterID, Description, Sequence) SELECT @p0, @p1, 'Mr', 0 WHERE NOT EXISTS (SELECT 1 FROM Code WHERE CodesMasterID=@p1 AND Description='Mr')", Guid.NewGuid(), NonStaticCode.Salutation);
            Sql.Execute("INSERT INTO Code (Id, CodesMasterID, Description, Sequence) SELECT @p0, @p1, 'SA', 0 WHERE NOT EXISTS (SELECT 1 FROM Code WHERE CodesMasterID=@p1 AND Description='SA')", Guid.NewGuid(), NonStaticCode.State);
            Sql.Execute("INSERT INTO TaxScale (Id, Description) SELECT @p0, 'Setup in Payroll (do not interface)' WHERE NOT EXISTS (SELECT 1 FROM TaxScale WHERE Description='Setup in Payroll (do not interface)')", Guid.NewGuid());
        }

        public void Dispose()
        {
            IoC.Container = m_program.Container;
            foreach (string file in m_files)
            {
                File.Delete(file);
            }
        }

        private string Site { get { return "Harbour " + m_unique; } }
        private string SiteCode { get { return "S" + m_unique; } }
        private string Award { get { return "Hospitality " + m_unique; } }
        private string EmployeeType { get { return "Bar attendant " + m_unique; } }
        private string WorkingHours { get { return "Part time " + m_unique; } }
        private string Calendar { get { return "Holidays " + m_unique; } }

        private string Code(string name)
        {
            return name + m_unique;
        }

        private string CsvFile(params string[] lines)
        {
            string file = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(file, lines);
            m_files.Add(file);
            return file;
        }

        /// <summary>
        /// A line of the employee import's CSV file: the employee's code, first and last name,
        /// date of birth, salutation, work type and weekly salary, the rest of the group's setup.
        /// </summary>
        private string CsvLine(string code, string firstName, string lastName, string dateOfBirth = "1990-05-01", string salutation = "Mr",
            string workType = "Part Time", string weeklySalary = "0")
        {
            return string.Join(",", code, salutation, firstName, lastName, "Male", dateOfBirth, workType, weeklySalary, WorkingHours, "2024-01-08", "20",
                "Normal", "Current", EmployeeType, Award, "1", Site, "Bar", "1 Main St", "", "Adelaide", "5000", "SA", "", "0400 000 000",
                "", "", "", "false", "", "", "", "", "", "", "", Calendar);
        }

        private Employee Imported(string code)
        {
            var codes = m_session.Resolve<IPayrollInterface>().EmployeeCodeManager;
            Guid id = codes.EmployeeId(code);
            return id == Guid.Empty ? null : m_session.Resolve<IEmployeeManager>().Retrieve(id);
        }

        /// <summary>
        /// Imports the file on the employee import screen and saves; gives the rows shown and the messages.
        /// </summary>
        private List<ViewRecord[]> ImportCsv(string file, List<string> messages)
        {
            var rows = new List<ViewRecord[]>();
            EmployeeImportPresenter attached = null;
            var view = TestViews.Quiet<IEmployeeImportView>().Keeping("RequiresSave")
                .On("AttachPresenter", a => { attached = (EmployeeImportPresenter)a[0]; return null; })
                .On("AddEmployeeRecord", a => { rows.Add((ViewRecord[])a[0]); return null; })
                .On("DisplayMessage", a => { messages.Add((string)a[0]); return null; })
                .On("DisplayError", a => { messages.Add((string)a[0]); return null; })
                .On("Display", a =>
                {
                    attached.ImportFile(file);
                    if (m_session.Resolve<IEmployeeImportView>().RequiresSave)
                    {
                        attached.Save();
                    }
                    return null;
                });
            m_session.RegisterInstance<IEmployeeImportView>(view.Object);
            m_session.Resolve<EmployeeImportPresenter>().Display();
            return rows;
        }

        [Fact]
        public void CsvOfThreeEmployeesCreatesTheTwoCompleteOnes()
        {
            var messages = new List<string>();
            List<ViewRecord[]> rows = ImportCsv(CsvFile("PayrollCode,Salutation,FirstName,LastName,...",
                CsvLine(Code("A"), "Ann", "Lee").Replace(",5000,", ",0800,"), "", CsvLine(Code("B"), "Bob", ""), CsvLine(Code("C"), "Cat", "Stone")), messages);

            Assert.Equal(new[] { "Created 2 new employee records" }, messages);
            Assert.Equal(new[] { string.Empty, "Lastname is a required field", string.Empty },
                rows.Select(o => string.Join("|", o.Where(r => !string.IsNullOrEmpty(r.ErrorMessage)).Select(r => r.ErrorMessage))));
            Employee ann = Imported(Code("A"));
            Assert.Equal("LEE", ann.LastName);
            Assert.Equal("0800", ann.Postcode);
            Assert.Equal(m_groupId, ann.GroupId);
            Assert.Equal(m_areaId, ann.DefaultArea.Id);
            Assert.Equal(m_calendarId, ann.CalendarId);
            Assert.Equal(m_workingHoursId, ann.WorkingHours.Id);
            Assert.Equal(m_employeeTypeId, m_session.Resolve<IEmployeeManager>().RetrieveEmployeeClassifications(ann.Id).Single().EmployeeType.Id);
            Assert.Null(Imported(Code("B")));
            Assert.NotNull(Imported(Code("C")));
        }

        [Fact]
        public void CsvRowsAreCheckedAgainstTheGroupsSetupAndAnEmployeeOfAKnownCodeIsNotCreatedAgain()
        {
            var messages = new List<string>();
            ImportCsv(CsvFile("header", CsvLine(Code("K"), "Kim", "Known")), messages);
            List<ViewRecord[]> rows = ImportCsv(CsvFile("header",
                CsvLine(Code("K"), "Kim", "Known"),
                CsvLine(Code("L"), "Lou", "Late", dateOfBirth: "1850-01-01", salutation: "Sir"),
                CsvLine(Code("M"), "Max", "Salaried", workType: "Salary")), messages);

            Assert.Equal(new[] { "Created 1 new employee records", "Created 0 new employee records" }, messages);
            Assert.Equal(new[]
            {
                string.Empty,
                "Invalid Salutation|Employee Date of Birth outside valid range",
                // An employee type of another work type is not taken, so neither are its award and classification.
                "Salary employees require a weekly pay amount|WorkType does not match employee work type|Wage Award does not match Employee Type Wage Award|Invalid Wage Classification for Employee Type"
            }, rows.Select(o => string.Join("|", o.Where(r => !string.IsNullOrEmpty(r.ErrorMessage)).Select(r => r.ErrorMessage.Trim()))));
        }

        /// <summary>
        /// The data import screen reading the records of the given format and source, with what its
        /// user does after loading them; gives the records shown (each Load anew) and the messages.
        /// </summary>
        private List<ImportRecord> DataImport(GenericImportTypeCode code, string source, Action<DataImportPresenter> user, List<string> messages)
        {
            var records = new List<ImportRecord>();
            DataImportPresenter attached = null;
            var view = TestViews.Quiet<IDataImportView>().Keeping("RequiresSave")
                .On("AttachPresenter", a => { attached = (DataImportPresenter)a[0]; return null; })
                .On("InitialiseEmployeeImportGrid", a => { records.Clear(); return null; })
                .On("AddEmployeeImportRecord", a => { records.Add((ImportRecord)a[0]); return null; })
                .On("DisplayMessage", a => { messages.Add((string)a[0]); return null; })
                .On("DisplayError", a => { messages.Add((string)a[0]); return null; })
                .On("Display", a =>
                {
                    attached.SetRecordType(GenericImportRecordType.Employee);
                    attached.SetImportTypeCode(code);
                    attached.SetFilename(source);
                    user(attached);
                    return null;
                });
            m_session.RegisterInstance<IDataImportView>(view.Object);
            using (var presenter = m_session.Resolve<DataImportPresenter>())
            {
                presenter.Display();
            }

            return records;
        }

        private string DelimitedLine(string code, string siteCode, string lastName, string suburb)
        {
            return string.Join(",", code, siteCode, "Bar", "Mr", "Dan", lastName, "M", "1988-02-03", "2 High St", suburb, "5000", "SA", "2024-01-08",
                EmployeeType, "25", WorkingHours, Calendar);
        }

        [Fact]
        public void FileIsImportedAndImportedAgainAsAnUpdate()
        {
            const string header = "EMPLOYEECODE,SITECODE,DEFAULTAREA,SALUTATION,FIRSTNAME,LASTNAME,GENDER,DOB,ADDRESS1,SUBURB,POSTCODE,STATE,STARTDATE,EMPLOYEETYPE,WAGERATES,WORKINGHOURS,CALENDAR";
            var messages = new List<string>();
            List<ImportRecord> failed = DataImport(GenericImportTypeCode.CSV, CsvFile(header,
                DelimitedLine(Code("D"), SiteCode, "Dunn", "Adelaide"), DelimitedLine(Code("E"), SiteCode, "Eve", "Adelaide"), DelimitedLine(Code("F"), "", "Fox", "Adelaide")),
                presenter => { presenter.Load(); presenter.Save(); }, messages);
            DataImport(GenericImportTypeCode.CSV, CsvFile(header, DelimitedLine(Code("D"), SiteCode, "Dunn", "Glenelg")),
                presenter => { presenter.Load(); presenter.Save(); }, messages);

            Assert.Equal(new[]
            {
                "Inserted 2 new employee records and updated 0 existing employee records.\r\n\r\nPlease note that 1 record failed to import due to an error.",
                "Inserted 0 new employee records and updated 1 existing employee record."
            }, messages);
            Assert.Equal(new[] { Code("F") + " Missing Site Payroll Code" }, failed.Select(o => o.EmployeeCode + " " + o.ErrorMessage));
            Employee dunn = Imported(Code("D"));
            Assert.Equal("Glenelg", dunn.Suburb);
            Assert.Equal(m_areaId, dunn.DefaultArea.Id);
            Assert.Equal(25m, m_session.Resolve<IEmployeeManager>().RetrieveEmployeeClassifications(dunn.Id).Single().WageClassification.Rate);
            Assert.NotNull(Imported(Code("E")));
            Assert.Null(Imported(Code("F")));
        }

        [Fact]
        public void DatabaseImportRunsTheQueryOfItsSqlScreenOnTheConnectionGiven()
        {
            string sql = "SELECT '" + Code("Q") + "' AS EMPLOYEECODE, 'Quinn' AS LASTNAME, 'Pat' AS FIRSTNAME UNION ALL " +
                "SELECT '" + Code("Q") + "', 'Quade', 'Pat' UNION ALL SELECT '" + Code("R") + "', 'Reid', 'Pat'";
            var aliases = new List<string>();
            m_session.RegisterInstance<IDirectDataImportSQLView>(TestViews.Quiet<IDirectDataImportSQLView>()
                .On("AddColumnAlias", a => { aliases.Add((string)a[0]); return null; })
                .On("Display", a => null).Object);
            var messages = new List<string>();
            List<ImportRecord> records = DataImport(GenericImportTypeCode.DirectDatabase, BaseDBManager.GlobalConnectionString, presenter =>
            {
                presenter.PromptForSql();
                presenter.SQL = sql;
                presenter.SaveSQL();
                presenter.Load();
            }, messages);

            Assert.Empty(messages);
            Assert.Contains("EMPLOYEECODE", aliases);
            Assert.Equal(sql, new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, m_groupId).GetString(SiteSettingConfigSwitches.GenericImportDatabaseSQL));
            Assert.Equal(new[] { "Quinn: Duplicate record", "Quade: Duplicate record", "Reid: " }, records.Select(o => o.LastName + ": " + o.ErrorMessage));
        }
    }
}
