using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface;
using Workforce.LorlaTor.Services.PayrollInterfaces.Validator;
using Workforce.LorlaTor.Services.PayrollInterfaces.WageEasyPayroll;
using Xunit;
using Workforce.Tests;

namespace PayrollInterfaces.Tests
{
    /// <summary>
    /// Payline, Talent2 and WageEasy: the week's pay worked out from the payroll activity (built
    /// here) into the product's own records, then written.
    /// </summary>
    public class ImporterTests : PayrollTest
    {
        private static readonly Guid SiteId = Guid.NewGuid();
        private static readonly Guid BarId = Guid.NewGuid();
        private static readonly Guid GroupId = Guid.NewGuid();

        private static PayrollActivity Activity(Guid employeeId, int payItemType, decimal units, decimal rate, Guid penaltyId)
        {
            return new PayrollActivity
            {
                Employee = new SimpleEmployee { Id = employeeId, WorkTypeId = (int)WorkTypeCode.Fulltime, PayrollReporting = PayrollReporting.Normal, PayrollCycle = PayrollCycle.Weekly },
                Area = new SimpleArea { Id = BarId, SiteId = SiteId },
                PayItemType = new PayItemType { Id = payItemType },
                PayItemUnits = units,
                PayItemRate = rate,
                PenaltyId = penaltyId,
                ProcessRecord = 1,
            };
        }

        [Fact]
        public void PaylineBuildsTheSiteTimesheetOfPayElementsAndSundries()
        {
            Guid employeeId = Guid.NewGuid();
            var meal = new Penalty(Guid.NewGuid(), "Meal") { PenaltyType = new PenaltyType { Classification = PenaltyClassification.GeneralAllowance } };
            var activities = new Collection<PayrollActivity>
            {
                Activity(employeeId, PayItemType.Normal, 7.6m, 25.5m, Guid.Empty),
                Activity(employeeId, PayItemType.Normal, 6m, 25.5m, Guid.Empty),
                Activity(employeeId, 4, 1m, 12.5m, meal.Id),
                Activity(Guid.NewGuid(), PayItemType.Normal, 8m, 25.5m, Guid.Empty),
            };
            activities[3].Area = new SimpleArea { Id = Guid.NewGuid(), SiteId = Guid.NewGuid() };
            var payrollInterface = PayrollInterface(id => id == employeeId ? "1001" : "9999", id => new DepartmentCode { Code = id == BarId ? "BAR" : "?" },
                id => id == SiteId ? "CL01" : "?", a => ((Penalty)a[2]).Id == meal.Id ? "MA" : "01");
            var activityManager = new Fake<IPayrollActivityManager>().On("RetrieveList", a => (Guid)a[2] == GroupId && (DateTime)a[0] == Monday && (DateTime)a[1] == Weekending ? activities : new Collection<PayrollActivity>());
            var penaltyManager = new Fake<IPenaltyManager>().On("RetrievePenalties", a => new Collection<Penalty> { meal });
            var employeeManager = new Fake<IEmployeeManager>().On("RetrieveActiveEmployeeList", a => new Collection<Employee>());
            var importer = new PaylinePayrollImporter(payrollInterface, WeeklyConfiguration(), activityManager.Object, penaltyManager.Object, employeeManager.Object);

            Timesheet timesheet = importer.Import(SiteId, GroupId, Weekending, true, PayrollCycle.Weekly);

            Assert.Equal("CL01", timesheet.ClientId);
            Assert.Equal(Weekending, timesheet.PeriodEnding);
            var employee = Assert.Single(timesheet.Employees);
            Assert.Equal("1001", employee.EmployeeId);
            var costCenter = Assert.Single(employee.CostCenters);
            Assert.Equal("BAR", costCenter.CostAccountCode);
            Assert.Equal(new[] { "01:7.6", "01:6" }, costCenter.PayElements.Select(o => o.PayElementCode + ":" + o.Hours));
            var sundry = Assert.Single(costCenter.Sundries);
            Assert.Equal("MA", sundry.SundryCode);
            Assert.Equal(SundryType.Addition, sundry.SundryType);
            Assert.Equal(12.5m, sundry.Amount);

            var output = new MemoryStream();
            new PaylinePayrollExporter().Export(output, timesheet);
            XElement written = XElement.Parse(System.Text.Encoding.UTF8.GetString(output.ToArray()));
            Assert.Equal("CL01", (string)written.Attribute("ClientId"));
            Assert.Equal(new[] { "7.60", "6.00" }, written.Descendants("PayElement").Select(o => (string)o.Attribute("Hours")));

            var validator = new PaylineCodeValidator();
            Assert.True(validator.IsValidItemCode("MA"));
            Assert.False(validator.IsValidItemCode("MEA"));
        }

        /// <summary>
        /// The generator's weekly grouping, as ImportPayrollActivity applies it to what it reads.
        /// </summary>
        private class Talent2Grouping : Talent2PayrollGenerator
        {
            public Talent2Grouping() : base(new Fake<IPayrollInterface>().Object, new BaseConfiguration())
            {
            }

            public IEnumerable<PayrollExportRecord> Group(IEnumerable<PayrollExportRecord> records)
            {
                return GroupWeekly(records, Weekending);
            }
        }

        [Fact]
        public void Talent2SumsTheWeekKeepingEachLeaveAndWritesPayComponents()
        {
            var tuesday = Record("2002", "ORD", 7.6m);
            tuesday.ApplicableFrom = Monday.AddDays(1).AddHours(9);
            var annual = Record("1001", "AL", 7.6m);
            annual.IsLeave = true;
            annual.ApplicableFrom = Monday.AddDays(2);
            annual.ApplicableTo = Monday.AddDays(3);
            var sick = Record("1001", "AL", 7.6m);
            sick.IsLeave = true;
            sick.ApplicableFrom = Monday;
            sick.ApplicableTo = Monday.AddDays(1);

            var grouped = new Talent2Grouping().Group(new[] { Record("2002", "ORD", 7.6m), tuesday, annual, sick, Record("1001", "ORD", 22.8m) }).ToList();

            Assert.Equal(new[] { "1001 ORD 22.8", "1001 AL 7.6 06/05/2024", "1001 AL 7.6 08/05/2024", "2002 ORD 15.2" },
                grouped.Select(o => string.Join(" ", o.EmployeeCode, o.ItemCode, o.Quantity) + (o.IsLeave ? " " + o.ApplicableFrom.ToString("dd/MM/yyyy") : "")));
            Assert.All(grouped, o => Assert.Equal(Weekending, o.PeriodEnding));

            var exporter = new Talent2PayrollExporter();
            var lines = Lines(o => Assert.True(exporter.ExportPayroll(o, new[]
            {
                new Talent2ExportRecord { ClientId = "01", EmployeeId = "1001", PayNumber = "1", PayComponentNumber = "AL", CurrentHours = 7.6m, RateAmount = 25.5m, CostCentre = "BAR", TaxPeriods = 1m, LeaveDateFrom = Monday, LeaveDateTo = Monday.AddDays(1) },
                new Talent2ExportRecord { ClientId = "01", EmployeeId = "1001", PayNumber = "1", PayComponentNumber = "MA", DollInd = "D", AllowanceDeductionValue = 12.5m, CostCentre = "BAR", TaxPeriods = 1m },
            })));
            Assert.Equal(new[] { "01,,1001,1,AL,7.60,25.50,,0.00,BAR,0.00,0.00,1.00,,06/05/2024,07/05/2024", "01,,1001,1,MA,0.00,0.00,D,12.50,BAR,0.00,0.00,1.00,,," }, lines);
            Assert.False(exporter.ExportPayroll(new MemoryStream(), new[] { new Talent2ExportRecord { EmployeeId = "1001" } }));

            var validator = new Talent2CodeValidator();
            Assert.True(validator.IsValidItemCode("ORD"));
            Assert.False(validator.IsValidItemCode("ORDY"));
        }

        [Fact]
        public void WageEasyFillsASalariedEmployeesTimeCardFromStandardHoursAllowancesAndHolidays()
        {
            Guid classificationId = Guid.NewGuid();
            Guid calendarId = Guid.NewGuid();
            var employee = new Employee { Id = Guid.NewGuid(), FirstName = "John", LastName = "Smith", PayrollReporting = PayrollReporting.Normal, PayrollCycle = PayrollCycle.Weekly, CalendarId = calendarId };
            employee.WorkType = new WorkType(WorkTypeCode.Salary);
            employee.WorkingHours = new WorkingHours { Id = Guid.NewGuid(), WeekCycleCount = 1 };
            employee.DefaultArea = new Area(BarId, "Bar");
            employee.EmployeeTypeClassification.Add(new EmployeeTypeClassification(Guid.NewGuid(), classificationId, true));
            var standardWeek = new Collection<WorkingHoursDetail>();
            foreach (DayOfWeek day in new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday })
            {
                standardWeek.Add(new WorkingHoursDetail { DayOfWeek = day, RosterCycleId = 1, NormalHours = 7.6m, Category = WorkingHoursCategory.Normal });
            }

            var container = new PayrollContainer { WeekendingDate = Weekending, GroupId = GroupId };
            container.AddPayrollEmployee(new PayrollEmployee(employee.Id) { Employee = employee });
            container.AddCalendar(calendarId, new[] { new CalendarPublic(Monday.AddDays(2), PublicDayType.GeneralPublicHoliday), new CalendarPublic(Monday.AddDays(3), PublicDayType.NormalDay) });

            var meal = new Penalty(Guid.NewGuid(), "Meal");
            var allowance = Activity(employee.Id, 2, 1m, 15m, meal.Id);
            allowance.WageClassification = classificationId;
            var payrollInterface = PayrollInterface(id => id == employee.Id ? "1001" : null, id => new DepartmentCode { Code = id == BarId ? "BAR" : "?" },
                itemCode: a => ((Penalty)a[2]).Id == meal.Id ? "MEAL" : "ORD");
            var activityManager = new Fake<IPayrollActivityManager>().On("RetrieveList", a => ((WeeklyStatus)a[0]).GroupId == GroupId ? new Collection<PayrollActivity> { allowance } : new Collection<PayrollActivity>());
            var penaltyManager = new Fake<IPenaltyManager>().On("RetrievePenalties", a => new Collection<Penalty> { meal });
            var wageRates = new Fake<IWageRateManager>().On("RetrieveWageClassificationList", a => new Collection<WageClassification> { new WageClassification(classificationId) });
            var workingHours = new Fake<IWorkingHoursManager>().On("RetrieveWorkingHoursLookup", a => new Dictionary<Guid, Collection<WorkingHoursDetail>> { { employee.WorkingHours.Id, standardWeek } });
            var importer = new WageEasyImporter(payrollInterface, WeeklyConfiguration(), activityManager.Object, new Fake<ICalendarManager>().Object, wageRates.Object, workingHours.Object, penaltyManager.Object);
            var timeCards = new Collection<TimeCard>();

            importer.Import(timeCards, container, false, true, PayrollCycle.Weekly);

            TimeCard card = Assert.Single(timeCards);
            Assert.Equal("1001", card.TimeCardNumber);
            Assert.Equal("John Smith", card.EmployeeName);
            Assert.Equal(38m, card.TotalHours);
            var hours = card.Shifts.Select(o => Assert.Single(o.Hours)).ToList();
            Assert.Equal(Enumerable.Range(0, 5).Select(o => Monday.AddDays(o).AddHours(9)), hours.Select(o => o.StartTime));
            Assert.All(hours, o => Assert.Equal("16:36 BAR ORD", o.EndTime.ToString("HH:mm") + " " + o.Department + " " + o.PayRateCode));
            var paid = Assert.Single(card.Allowances);
            Assert.Equal("MEAL", paid.AllowanceNumber);
            Assert.Equal(15m, paid.Value);
            Assert.False(paid.IsUnit);
            Assert.Equal(new[] { Monday.AddDays(2) }, card.PublicHolidays);

            var validator = new WageEasyCodeValidator();
            Assert.True(validator.IsValidEmployeeCode(new string('1', 19)));
            Assert.False(validator.IsValidEmployeeCode(new string('1', 20)));
        }
    }
}
