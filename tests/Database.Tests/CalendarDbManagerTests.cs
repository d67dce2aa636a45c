using System;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;
using Calendar = Workforce.LorlaTor.Core.Calendar;

namespace Database.Tests
{
    /// <summary>
    /// Public holiday calendars, employee calendars and standard working weeks through the
    /// ICalendarManager that the program's container gives, on the SQL Server stand-in.
    /// </summary>
    [Collection("Database")]
    public class CalendarDbManagerTests
    {
        private static readonly DateTime Weekending = new DateTime(2024, 3, 10);
        private static readonly DateTime Monday = Weekending.AddDays(-6);

        private static ICalendarManager Manager()
        {
            var container = new UnityContainer();
            new ServicesConfigurator().Configure(container);
            return container.Resolve<ICalendarManager>();
        }

        private static int NewNumber()
        {
            return 1000000 + Math.Abs(Guid.NewGuid().GetHashCode() % 1000000000);
        }

        /// <summary>
        /// A current employee of the group in a new department (an Area row), of a new work type.
        /// </summary>
        private static Guid NewEmployee(Guid groupId, Guid areaId, bool requiresStandardWeek, EmploymentStatus status = EmploymentStatus.Current, Guid calendarId = default(Guid))
        {
            Guid employeeId = Guid.NewGuid();
            int workTypeId = NewNumber();
            DatabaseFixture.Execute("INSERT INTO WorkType (Id, Code, Description, RequiresStandardWorkingWeek) VALUES (@p0, 'T', 'Test work type', @p1)",
                workTypeId, requiresStandardWeek ? 1 : 0);
            DatabaseFixture.Execute(@"INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId, CalendarId, WorkTypeId, EmployStatusCodeId)
                VALUES (@p0, @p1, 'Ada', 'Lovelace', @p2, @p3, @p4, @p5)", employeeId, groupId, areaId, calendarId == Guid.Empty ? (object)null : calendarId,
                workTypeId, (int)status);
            return employeeId;
        }

        private static Guid NewArea(string description)
        {
            Guid areaId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, Description, ADesc, AreaType, IsActive) VALUES (@p0, @p1, 'T', 2, 1)", areaId, description);
            return areaId;
        }

        private static DayType NewLeaveType(string description)
        {
            // Day type descriptions are unique: each test's own.
            int id = NewNumber();
            var dayType = new DayType(id, description + " " + id) { IsLeave = true, IsLeavePaid = true };
            DatabaseFixture.Execute("INSERT INTO DayType (Id, Description, IsActive, IsLeave, IsLeavePaid) VALUES (@p0, @p1, 1, 1, 1)", dayType.Id, dayType.Description);
            return dayType;
        }

        private static CalendarEmployee LeaveDay(Guid employeeId, DateTime date, DayType dayType, EmployeeLeaveRequestApprovalStatus status)
        {
            var day = new CalendarEmployee { CalendarDate = date, Status = status, ProcessedInWeekending = Weekending, UserComments = "Family visit" };
            day.EmployeeId = employeeId;
            day.NotAvailable.DayType = dayType;
            day.NotAvailable.IsFullDay = true;
            day.NotAvailable.IsPaid = true;
            return day;
        }

        [Fact]
        public void PublicHolidayAndLeaveDayAreReadBackThroughTheCalendar()
        {
            ICalendarManager manager = Manager();
            var calendar = new Calendar(Guid.Empty, "Holidays " + Guid.NewGuid().ToString("N").Substring(0, 8), Guid.Empty);
            manager.CreateCalendar(calendar);
            manager.CreatePublicCalendar(calendar, new CalendarPublic(Monday, PublicDayType.GeneralPublicHoliday) { Description = "Labour Day" });

            CalendarPublic holiday = manager.RetrievePublicCalendar(calendar, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)).Single();
            Assert.Equal(new object[] { Monday, PublicDayType.GeneralPublicHoliday, "Labour Day" }, new object[] { holiday.CalendarDate, holiday.DayTypeCode, holiday.Description });

            Guid areaId = NewArea("Front bar");
            Guid employeeId = NewEmployee(Guid.NewGuid(), areaId, false, calendarId: calendar.Id);
            Assert.True(manager.IsCalendarLinked(calendar));
            DayType annual = NewLeaveType("Annual leave");
            CalendarEmployee leave = LeaveDay(employeeId, Monday.AddDays(1), annual, EmployeeLeaveRequestApprovalStatus.Approved);
            leave.NotAvailable.Area = new Area(areaId);
            leave.ApprovedBy = SecurityUser.SupportUser;
            leave.ApprovedDate = new DateTime(2024, 2, 20, 9, 30, 0);
            manager.UpdateInsertEmployeeCalendar(leave);

            CalendarEmployee read = manager.RetrieveEmployeeCalendar(employeeId, Monday.AddDays(1));
            Assert.True(read.IsApproved && read.NotAvailable.IsFullDay && read.NotAvailable.IsPaid && read.NotAvailable.DayType.IsLeave);
            Assert.Equal(new[] { annual.Description, "Front bar", "Family visit", "Lovelace, Ada" },
                new[] { read.NotAvailable.DayType.Description, read.NotAvailable.Area.Description, read.UserComments, read.Employee.ToString() });
            Assert.Equal(SecurityUser.SupportUser.Id, read.ApprovedBy.Id);
            Assert.Equal(new[] { Weekending, leave.ApprovedDate }, new[] { read.ProcessedInWeekending, read.ApprovedDate });
            Assert.Equal(read.Id, manager.RetrieveEmployeeCalendar(new Employee(employeeId), 3, 2024).Single().Id);
            Assert.Empty(manager.RetrieveEmployeeCalendar(new Employee(employeeId), 4, 2024));

            manager.DeleteEmployeeCalendar(Monday.AddDays(1), employeeId);
            manager.DeletePublicCalendar(calendar, Monday);
            Assert.Null(manager.RetrieveEmployeeCalendar(employeeId, Monday.AddDays(1)));
            Assert.Null(manager.RetrievePublicCalendar(calendar, Monday));
        }

        [Fact]
        public void CalendarsFormATreeAndAPublicDayIsReplacedOnItsDate()
        {
            ICalendarManager manager = Manager();
            string name = Guid.NewGuid().ToString("N").Substring(0, 8);
            var national = new Calendar(Guid.Empty, "National " + name, Guid.Empty);
            manager.CreateCalendar(national);
            var state = new Calendar(Guid.NewGuid(), "State " + name, national.Id);
            manager.CreateCalendar(state);
            var region = new Calendar(Guid.Empty, "Region " + name, Guid.Empty);
            manager.CreateCalendar(region);
            region.SuperCalendarId = state.Id;
            manager.UpdateCalendar(region.Id, region);

            Assert.Contains(manager.RetrieveBaseCalendarList(), o => o.Id == national.Id);
            Assert.DoesNotContain(manager.RetrieveBaseCalendarList(), o => o.Id == state.Id || o.Id == region.Id);
            Assert.Equal(3, manager.RetrieveCalendarList().Count(o => o.Description.EndsWith(name)));
            Calendar tree = manager.RetrieveCalendarHierarchy(national.Id);
            Assert.Equal(region.Id, tree.Children.Single().Children.Single().Id);
            Assert.Equal(state.Id, manager.RetrieveCalendar("State " + name).Id);
            Assert.Equal("Region " + name, manager.RetrieveCalendar(region.Id).Description);
            Assert.False(manager.IsCalendarLinked(state));

            // A day given again on its date replaces the one there.
            manager.CreatePublicCalendar(state, new CalendarPublic(Monday, PublicDayType.GeneralPublicHoliday) { Description = "Show day" });
            manager.CreatePublicCalendar(state, new CalendarPublic(Monday, PublicDayType.LimitedPublicHoliday) { Description = "Show day (afternoon)", StartTime = 1200 });
            CalendarPublic day = manager.RetrievePublicCalendar(state, Monday);
            Assert.Equal(new object[] { PublicDayType.LimitedPublicHoliday, "Show day (afternoon)", 1200, 1 },
                new object[] { day.DayTypeCode, day.Description, day.StartTime, day.UpdateNumber });
            Assert.Empty(manager.RetrievePublicCalendar(national, Monday, Weekending));

            // A calendar goes with its days.
            manager.DeleteCalendar(state.Id);
            Assert.Null(manager.RetrieveCalendar(state.Id));
            Assert.Equal(0L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM CalendarPublic WHERE CalendarId = @p0", state.Id)));
        }

        [Fact]
        public void LeaveAndTheStandardDayOfADateShareOneCalendarDay()
        {
            ICalendarManager manager = Manager();
            Guid groupId = Guid.NewGuid(), areaId = NewArea("Kitchen");
            Guid employeeId = NewEmployee(groupId, areaId, true);
            var rdo = new WorkingHoursCategory(Guid.NewGuid(), "RDO");

            var standardDay = new CalendarEmployee { CalendarDate = Monday, ProcessedInWeekending = Weekending };
            standardDay.EmployeeId = employeeId;
            standardDay.Category.Id = rdo.Id;
            manager.SynchoniseStandardDay(standardDay);

            // Leave without a category keeps the day's category; a standard day keeps the day's leave.
            DayType sick = NewLeaveType("Sick leave");
            manager.UpdateInsertEmployeeCalendar(LeaveDay(employeeId, Monday, sick, EmployeeLeaveRequestApprovalStatus.Approved));
            CalendarEmployee read = manager.RetrieveEmployeeCalendar(employeeId, Monday);
            Assert.Equal(new[] { rdo.Id.ToString(), sick.Description }, new[] { read.Category.Id.ToString(), read.NotAvailable.DayType.Description });
            standardDay.Category.Id = WorkingHoursCategory.Normal.Id;
            manager.SynchoniseStandardDay(standardDay);
            read = manager.RetrieveEmployeeCalendars(groupId, Monday, Weekending).Single();
            Assert.Equal(new[] { WorkingHoursCategory.Normal.Id.ToString(), sick.Description }, new[] { read.Category.Id.ToString(), read.NotAvailable.DayType.Description });
        }

        [Fact]
        public void EmployeesWithoutTheirStandardWeekInTheCalendarAreFound()
        {
            ICalendarManager manager = Manager();
            Guid groupId = Guid.NewGuid(), areaId = NewArea("Cellar");
            Guid applied = NewEmployee(groupId, areaId, true);
            Guid missing = NewEmployee(groupId, areaId, true);
            NewEmployee(groupId, areaId, true, EmploymentStatus.Terminated);
            NewEmployee(groupId, areaId, false);
            Guid lastWeek = NewEmployee(groupId, areaId, true);
            foreach (var day in new[] { new { Id = applied, Date = Weekending }, new { Id = lastWeek, Date = Monday.AddDays(-1) } })
            {
                var standardDay = new CalendarEmployee { CalendarDate = day.Date };
                standardDay.EmployeeId = day.Id;
                standardDay.Category.Id = WorkingHoursCategory.Normal.Id;
                manager.SynchoniseStandardDay(standardDay);
            }

            Assert.Equal(new[] { applied }, manager.RetrieveValidCalendarEmployees(groupId, Weekending));
            Assert.Equal(new[] { missing, lastWeek }.OrderBy(o => o),
                manager.EmployeeRequiringStandardWorkingWeek(SecurityUser.SupportUser.Id, groupId, Weekending, 1).OrderBy(o => o));
        }

        [Fact]
        public void LeaveIsPaidInTheWeekItIsProcessedInAndPendingUntilApproved()
        {
            ICalendarManager manager = Manager();
            Guid groupId = Guid.NewGuid(), areaId = NewArea("Terrace"), userId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO SecUser (Id, UserName, AreaSecurity, IsActive) VALUES (@p0, 'terrace.manager', 1, 1)", userId);
            DatabaseFixture.Execute("INSERT INTO SecUserDepartment (SecUserId, AreaId) VALUES (@p0, @p1)", userId, areaId);
            Guid employeeId = NewEmployee(groupId, areaId, false);
            DayType annual = NewLeaveType("Annual leave");

            // Leave of next week paid in advance in this week.
            manager.UpdateInsertEmployeeCalendar(LeaveDay(employeeId, Weekending.AddDays(3), annual, EmployeeLeaveRequestApprovalStatus.Approved));
            Assert.Equal(Weekending.AddDays(3), manager.RetrieveEmployeeCalendarProcessedInCycle(groupId, Monday, Weekending).Single().CalendarDate);
            Assert.Empty(manager.RetrieveEmployeeCalendars(groupId, Monday, Weekending));
            Assert.Empty(manager.RetrieveEmployeeCalendarProcessedInCycle(Guid.NewGuid(), Monday, Weekending));

            Assert.False(manager.IsPendingLeave(userId));
            manager.UpdateInsertEmployeeCalendar(LeaveDay(employeeId, Monday, annual, EmployeeLeaveRequestApprovalStatus.Unapproved));
            Assert.True(manager.IsPendingLeave(userId));
            manager.UpdateInsertEmployeeCalendar(LeaveDay(employeeId, Monday, annual, EmployeeLeaveRequestApprovalStatus.Approved));
            Assert.False(manager.IsPendingLeave(userId));
        }

        [Fact]
        public void StandardWorkingWeekIsInitialisedChangedAndFitToTheCycle()
        {
            ICalendarManager manager = Manager();
            Guid groupId = Guid.NewGuid(), areaId = NewArea("Office");
            var employee = new Employee(NewEmployee(groupId, areaId, true)) { WorkType = new WorkType { RequiresStandardWorkingWeek = true } };
            var casual = new Employee(NewEmployee(groupId, areaId, false));

            manager.InitialiseStandardWorkingWeek(employee, 2);
            manager.InitialiseStandardWorkingWeek(casual, 2);
            Assert.Equal(14, manager.RetrieveEmployeeStandardWeek(groupId, Weekending).Count(o => o.EmployeeId == employee.Id && o.Category.Id == WorkingHoursCategory.Normal.Id));
            Assert.DoesNotContain(manager.RetrieveEmployeeStandardWeek(groupId, Weekending), o => o.EmployeeId == casual.Id);

            // Week 1's Sunday becomes a rostered day off; initialising again keeps it and drops week 2.
            var week = manager.RetrieveEmployeeStandardWeek(groupId, Weekending).ToList();
            week.Single(o => o.WeekNumber == 1 && o.DayOfWeek == DayOfWeek.Sunday).Category.Id = WorkingHoursCategory.RDO.Id;
            manager.CreateStandardWeek(employee.Id, week);
            manager.InitialiseStandardWorkingWeek(employee, 1);
            Assert.Equal(WorkingHoursCategory.RDO.Id, manager.RetrieveEmployeeStandardWeek(employee.Id, Weekending, 1).Category.Id);
            Assert.Null(manager.RetrieveEmployeeStandardWeek(employee.Id, Weekending, 2));

            // A longer cycle repeats the weeks there were.
            manager.ChangeStandardWorkingWeeks(1, 2);
            Assert.Equal(WorkingHoursCategory.RDO.Id, manager.RetrieveEmployeeStandardWeek(employee.Id, Weekending, 2).Category.Id);
            Assert.Equal(14, manager.RetrieveEmployeeStandardWeek(groupId, Weekending).Count());
            manager.ChangeStandardWorkingWeeks(2, 1);
            Assert.Equal(7, manager.RetrieveEmployeeStandardWeek(groupId, Weekending).Count());

            manager.DeleteStandardWeek(employee.Id);
            Assert.Empty(manager.RetrieveEmployeeStandardWeek(groupId, Weekending));
        }
    }
}
