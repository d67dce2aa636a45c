using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.Views.EmployeeWeeklyHours;
using Workforce.Views.Interfaces;
using WorkforceManagement.Views.EmployeeWeeklyHours;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The employees' weekly hours over a roster cycle, through its presenter: the hours rostered
    /// and worked by an employee of the group against the hours of the employee's working hours.
    /// </summary>
    [Collection("Program")]
    public class EmployeeWeeklyHoursScreenTests
    {
        // The group's weeks start on Sunday (the setting's default): the week of Monday 3 June 2024 ends on Saturday 8 June.
        private static readonly DateTime Monday = new DateTime(2024, 6, 3);
        private static readonly DateTime Weekending = new DateTime(2024, 6, 8);

        private readonly ProgramFixture m_program;

        public EmployeeWeeklyHoursScreenTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void HoursOfTheEmployeesOverTheCycleAreShownAgainstTheHoursToBeWorked()
        {
            Guid siteId = Guid.NewGuid(), areaId = Guid.NewGuid(), rosterId = Guid.NewGuid();
            Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, AreaType, IsActive) VALUES (@p0, @p0, @p1, 'Harbour', 1, 1)", siteId, m_program.GroupId);
            Sql.Execute("INSERT INTO Area (Id, SiteId, SuperAreaId, GroupId, Description, AreaType, IsActive) VALUES (@p0, @p1, @p1, @p2, 'Bar', 2, 1)", areaId, siteId, m_program.GroupId);
            Sql.Execute("INSERT INTO Roster (Id, AreaId, WeekStartingDate, WeekendingDate, RosterStatusCodeId) VALUES (@p0, @p1, @p2, @p3, 2)",
                rosterId, areaId, Weekending.AddDays(-6), Weekending);
            Guid partTime = Employee(areaId, rosterId, "Parker", WorkTypeCode.PartTime, 20);
            Guid fullTime = Employee(areaId, rosterId, "Fuller", WorkTypeCode.FullTime, 38);
            Employee(areaId, rosterId, "Without Hours", WorkTypeCode.Casual, null);

            var records = new List<EmployeeWeeklyHoursRecord>();
            DateTime cycleEnding = DateTime.MinValue;
            Color highlight = Color.Empty;
            var view = TestViews.Quiet<IEmployeeWeeklyHoursView>()
                .On("set_HighlightColour", a => { highlight = (Color)a[0]; return null; })
                .On("SetCycleEnding", a => { cycleEnding = (DateTime)a[0]; return null; })
                .On("AddWeeklyHours", a => { records.Add((EmployeeWeeklyHoursRecord)a[0]); return null; })
                .On("Display", a => true);
            m_program.Container.RegisterInstance<IEmployeeWeeklyHoursView>(view.Object);

            using (var presenter = m_program.Container.Resolve<EmployeeWeeklyHoursPresenter>())
            {
                presenter.Display(Weekending);
            }

            // The approved shift less its unpaid half hour break; the shift not approved is left out.
            EmployeeWeeklyHoursRecord pat = records.Single(o => o.EmployeeName.StartsWith("Parker,", StringComparison.Ordinal));
            Assert.Equal(WorkTypeCode.PartTime, pat.WorkType);
            Assert.Equal(7.5m, pat.ScheduledHours);
            Assert.Equal(7.5m, pat.ActualHours);
            Assert.Equal(20m, pat.HoursToBeWorked);
            Assert.Equal(-12.5m, pat.ScheduledVariance);
            Assert.Equal(24m, pat.PreferredHours);
            // A full-time employee has no hours to be worked to fall short of.
            EmployeeWeeklyHoursRecord full = records.Single(o => o.EmployeeName.StartsWith("Fuller,", StringComparison.Ordinal));
            Assert.Equal(0m, full.HoursToBeWorked);
            Assert.Equal(0m, full.ScheduledVariance);
            Assert.DoesNotContain(records, o => o.EmployeeName.StartsWith("Without Hours,", StringComparison.Ordinal));
            Assert.Equal(Weekending, cycleEnding);
            Assert.Equal(Color.FromArgb(-4144960), highlight);
        }

        /// <summary>
        /// A current employee of the work type in the area, on working hours of the given hours a
        /// week (none when null), preferring 24; rostered Monday 9 to 5 with an unpaid half hour
        /// break, approved, and Tuesday 9 to 6, not approved.
        /// </summary>
        private Guid Employee(Guid areaId, Guid rosterId, string lastName, WorkTypeCode workType, int? hoursPerWeek)
        {
            Guid id = Guid.NewGuid();
            Guid? workingHoursId = null;
            if (hoursPerWeek.HasValue)
            {
                workingHoursId = Guid.NewGuid();
                Sql.Execute("INSERT INTO WorkingHours (Id, Description, WorkTypeId, DefaultHoursPerWeek) VALUES (@p0, @p1, @p2, @p3)",
                    workingHoursId, hoursPerWeek + " hours", (int)workType, hoursPerWeek);
            }

            Sql.Execute(@"INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId, WorkingHoursId, WorkTypeId, EmployStatusCodeId, StartDate, PreferredHours)
                VALUES (@p0, @p1, 'Pat', @p2, @p3, @p4, @p5, 2, '2024-01-01', 24)", id, m_program.GroupId, lastName, areaId, (object)workingHoursId ?? DBNull.Value, (int)workType);
            Sql.Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, SchedStartTime, SchedEndTime, ActualStartTime, ActualEndTime,
                ActualBreakStart1, ActualBreakEnd1, IsApproved) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p4, @p5, @p6, @p7, 1)",
                Guid.NewGuid(), rosterId, id, Monday, Monday.AddHours(9), Monday.AddHours(17), Monday.AddHours(12), Monday.AddHours(12.5));
            DateTime tuesday = Monday.AddDays(1);
            Sql.Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, SchedStartTime, SchedEndTime, ActualStartTime, ActualEndTime, IsApproved)
                VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p4, @p6, 0)", Guid.NewGuid(), rosterId, id, tuesday, tuesday.AddHours(9), tuesday.AddHours(17), tuesday.AddHours(18));
            return id;
        }
    }
}
