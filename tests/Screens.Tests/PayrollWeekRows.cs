using System;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using WorkforceManagement;

namespace Screens.Tests
{
    /// <summary>
    /// The rows of one payroll week of a new group, as the roster and timesheet screens leave them:
    /// a site with one area (the bar), a casual wage category at $25.50 an hour under 8 hour working
    /// days, an employee type of that category whose overtime penalty pays the normal hours at 100%,
    /// the next 2 hours at 150% and then 200%, two employees (Grace Hopper and Alan Turing), the
    /// completed roster of the week ending Sunday 21 July 2024 and its approved timesheets: Grace
    /// Monday 09:00-17:00 and Alan Wednesday 08:00-19:00, each with a half hour break. The group's
    /// session (Session) has a payroll product chosen as the Registration screen saves it.
    /// </summary>
    internal sealed class PayrollWeekRows
    {
        public static readonly DateTime Weekending = new DateTime(2024, 7, 21);
        public static readonly DateTime Monday = Weekending.AddDays(-6);
        public static readonly DateTime Wednesday = Weekending.AddDays(-4);

        public readonly Guid GroupId = Guid.NewGuid();
        public readonly Guid SiteId = Guid.NewGuid();
        public readonly Guid AreaId = Guid.NewGuid();
        public readonly Guid WageRateId = Guid.NewGuid();
        public readonly Guid LevelId = Guid.NewGuid();
        public readonly Guid EmployeeTypeId = Guid.NewGuid();
        public readonly Guid GraceId = Guid.NewGuid();
        public readonly Guid AlanId = Guid.NewGuid();
        public readonly Guid RosterId = Guid.NewGuid();
        public readonly Guid GraceShiftId;
        public readonly Guid OvertimeId;
        public readonly string Overtime;
        public readonly string Name;
        public readonly IUnityContainer Session;
        private readonly ProgramFixture m_program;

        public PayrollWeekRows(ProgramFixture program, RosterStatus rosterStatus = RosterStatus.Completed)
        {
            m_program = program;
            string name = Name = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            Guid awardId = Guid.NewGuid(), workingHoursId = Guid.NewGuid(), dutyId = Guid.NewGuid();
            Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, ADesc, IsActive) VALUES (@p0, @p0, @p1, @p2, 'SIT', 1)", SiteId, GroupId, "Site " + name);
            Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, ADesc, IsActive) VALUES (@p0, @p1, @p2, 'Bar', 'BAR', 1)", AreaId, SiteId, GroupId);
            Sql.Execute("INSERT INTO WageAward (Id, Description) VALUES (@p0, @p1)", awardId, "Award " + name);
            Sql.Execute(@"INSERT INTO WageRate (Id, Description, DerivationMethodCodeId, IsActive, WorkTypeId, WageAwardId)
                VALUES (@p0, @p1, @p2, 1, 0, @p3)", WageRateId, "Casual " + name, (int)WageRateDerivationMethod.Classification, awardId);
            Sql.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, Description) VALUES (@p0, @p1, 1, 25.5, 'Level 1')", LevelId, WageRateId);
            Sql.Execute("INSERT INTO WorkingHours (Id, Description, WeekCycleCount) VALUES (@p0, @p1, 1)", workingHoursId, "Hours " + name);
            for (int day = 0; day < 7; day++)
            {
                Sql.Execute(@"INSERT INTO WorkingHoursDetail (WorkingHoursId, CategoryId, DayOfWeek, RosterCycleId, NormalHours, LeaveHours, PublicHolidayLeaveHours)
                    VALUES (@p0, @p1, @p2, 1, 8, 8, 8)", workingHoursId, WorkingHoursCategory.Normal.Id, day);
            }

            Sql.Execute("INSERT INTO EmployeeType (Id, WageRateId, Description) VALUES (@p0, @p1, @p2)", EmployeeTypeId, WageRateId, "Bar casual " + name);
            Overtime = "Overtime " + name;
            OvertimeId = NewPenalty(PenaltyClassification.Overtime, Overtime, 3, penalty =>
            {
                var overtime = new OvertimePenalty(penalty);
                overtime.PenaltyDayType = PenaltyDayType.NormalDay;
                overtime.FirstRange = new PenaltyRule(100, PenaltyRuleProcessingInstruction.WorkingNormalHours, 0);
                overtime.SecondRange = new PenaltyRule(150, PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified, 2);
                overtime.ThirdRange = new PenaltyRule(200, PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified, 0);
            }).Id;
            Sql.Execute("INSERT INTO EmployeeTypePenalty (EmployeeTypeId, PenaltyId) VALUES (@p0, @p1)", EmployeeTypeId, OvertimeId);
            Sql.Execute("INSERT INTO Code (Id, CodesMasterID, Description) VALUES (@p0, @p1, 'Bar')", dutyId, NonStaticCode.Duties);
            foreach (var employee in new[] { Tuple.Create(GraceId, "Grace", "Hopper"), Tuple.Create(AlanId, "Alan", "Turing") })
            {
                Sql.Execute(@"INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId, EmployStatusCodeId, WorkTypeId, WorkingHoursId, PayrollReportingId)
                    VALUES (@p0, @p1, @p2, @p3, @p4, 2, 0, @p5, @p6)", employee.Item1, GroupId, employee.Item2, employee.Item3, AreaId, workingHoursId, (int)PayrollReporting.Normal);
                Sql.Execute("INSERT INTO EmployeeEmployeeType (EmployeeId, EmployeeTypeId, WageRateDetailId, IsFirst) VALUES (@p0, @p1, @p2, 1)",
                    employee.Item1, EmployeeTypeId, LevelId);
            }

            Sql.Execute("INSERT INTO Roster (Id, AreaId, Description, WeekStartingDate, WeekendingDate, RosterStatusCodeId, IsActivated) VALUES (@p0, @p1, 'Bar', @p2, @p3, @p4, 1)",
                RosterId, AreaId, Monday, Weekending, (int)rosterStatus);
            GraceShiftId = Shift(GraceId, Monday, 9, 17, dutyId);
            Shift(AlanId, Wednesday, 8, 19, dutyId);
            Sql.Execute("INSERT INTO WeeklyStatus (GroupId, WeekendingDate, WeeklyStatusId) VALUES (@p0, @p1, @p2)", GroupId, Weekending, (int)WeeklyStatusCode.Rostering);

            Session = program.SessionWithProduct(PayrollInterfaceType.Preceda, GroupId);
        }

        public Area Site
        {
            get { return Session.Resolve<IAreaManager>().Retrieve(SiteId); }
        }

        /// <summary>
        /// An approved timesheet: rostered and worked from start to end with a half hour break at noon.
        /// </summary>
        private Guid Shift(Guid employeeId, DateTime day, int start, int end, Guid dutyId)
        {
            Guid id = Guid.NewGuid();
            Sql.Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate, IsApproved,
                SchedStartTime, SchedEndTime, SchedBreakStart1, SchedBreakEnd1, SchedEmployeeTypeId, SchedClassificationCodeId, SchedDutyCodeId,
                ActualStartTime, ActualEndTime, ActualBreakStart1, ActualBreakEnd1, ActualEmployeeTypeId, ActualClassificationCodeId, ActualDutyCodeId)
                VALUES (@p0, @p1, @p2, @p3, 1, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                id, RosterId, employeeId, day, day.AddHours(start), day.AddHours(end), day.AddHours(12), day.AddHours(12.5),
                EmployeeTypeId, LevelId, dutyId);
            return id;
        }

        /// <summary>
        /// A penalty of a new penalty type of the classification, valid every day, as the penalty
        /// editor saves it after configure has set its rules.
        /// </summary>
        public Penalty NewPenalty(PenaltyClassification classification, string description, int subTargetCount, Action<Penalty> configure)
        {
            Guid typeId = Guid.NewGuid();
            Sql.Execute("INSERT INTO PenaltyType (Id, Description, Classification, SubTargetCount) VALUES (@p0, @p1, @p2, @p3)",
                typeId, classification.ToString(), (int)classification, subTargetCount);
            var penalty = new Penalty(Guid.Empty, description);
            penalty.PenaltyType.Id = typeId;
            penalty.PenaltyType.Classification = classification;
            penalty.PenaltyType.SubTargetCount = subTargetCount;
            penalty.SetIsValidEveryDay();
            configure(penalty);
            m_program.Container.Resolve<IPenaltyManager>().Create(penalty);
            return penalty;
        }
    }
}
