using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Database;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Pay periods, a week's payroll activity and weekly status, roster export records, leave
    /// entitlements and the leave balance activity that keeps employees' leave balances.
    /// </summary>
    [Collection("Database")]
    public class PayrollTests
    {
        [Fact]
        public void PayPeriodsAreCreatedValidatedAndDeleted()
        {
            var manager = new PayPeriodDbManager();
            Guid groupId = Guid.NewGuid();
            var weekending = new DateTime(2024, 6, 30);
            var first = new PayPeriod(weekending, groupId);
            manager.Create(first);
            manager.Create(new PayPeriod(weekending.AddDays(7), groupId));

            Assert.Equal(first.Id, manager.Retrieve(weekending, groupId).Id);
            Assert.Equal(2, manager.RetrieveList(groupId, false).Count());
            manager.Validate(weekending, groupId);
            PayPeriod read = manager.Retrieve(first.Id);
            Assert.True(read.IsSummaryUpdated);
            Assert.Equal(weekending, read.Weekending);
            Assert.Equal(weekending.AddDays(7), manager.RetrieveList(groupId, true).Single().Weekending);

            manager.Invalidate(weekending, groupId);
            Assert.False(manager.Retrieve(first.Id).IsSummaryUpdated);
            manager.Delete(weekending, groupId);
            Assert.Null(manager.Retrieve(first.Id));
        }

        [Fact]
        public void WeeksPayrollActivityIsSavedApprovedAndUnfinalised()
        {
            Guid groupId = Guid.NewGuid();
            Guid areaId = Guid.NewGuid();
            Guid employeeId = Guid.NewGuid();
            Guid rosterId = Guid.NewGuid();
            Guid rosterDetailId = Guid.NewGuid();
            var weekending = new DateTime(2024, 7, 7);
            int payItemTypeId = Convert.ToInt32(DatabaseFixture.Scalar("SELECT COALESCE(MAX(Id), 0) + 1 FROM PayItemType"));
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p0, @p1, 'Kitchen')", areaId, groupId);
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, FirstName, LastName) VALUES (@p0, @p1, 'Ada', 'Lovelace')", employeeId, groupId);
            DatabaseFixture.Execute("INSERT INTO PayItemType (Id, PayItemSubTargetId, Description, CanBeUnfinalised) VALUES (@p0, 0, 'Ordinary hours', 1)", payItemTypeId);
            DatabaseFixture.Execute("INSERT INTO RosterDetail (Id, RosterId, EmployeeId) VALUES (@p0, @p1, @p2)", rosterDetailId, rosterId, employeeId);

            var manager = new PayrollActivityDbManager(null);
            Func<bool, PayrollActivity> activity = actual =>
            {
                var row = new PayrollActivity
                {
                    RosterId = rosterId, RosterDetailId = rosterDetailId, ActualIndicator = actual, PayItemUnits = 7.5m, PayItemRate = 26.5m,
                    ApplicableFrom = weekending.AddDays(-2).AddHours(9), ApplicableTo = weekending.AddDays(-2).AddHours(17),
                    Weekending = weekending, GroupId = groupId, WageClassification = Guid.NewGuid(), EmployeeTypeWageRateId = Guid.NewGuid()
                };
                row.Area.Id = areaId;
                row.Employee.Id = employeeId;
                row.PayItemType.Id = payItemTypeId;
                return row;
            };
            PayrollActivity worked = activity(true);
            PayrollActivity rostered = activity(false);
            PayrollActivity ofMissingShift = activity(true);
            ofMissingShift.RosterDetailId = Guid.NewGuid();
            manager.Create(worked);
            manager.Create(rostered);
            manager.Create(ofMissingShift);
            Assert.Null(manager.Retrieve(ofMissingShift.Id));

            var week = new WeeklyStatus(groupId, weekending);
            PayrollActivity read = manager.RetrieveList(week, CostType.Actual).Single();
            Assert.Equal(worked.Id, read.Id);
            Assert.Equal("Kitchen", read.Area.Description);
            Assert.Equal("Ada", read.Employee.FirstName);
            Assert.Equal("Ordinary hours", read.PayItemType.Description);
            Assert.Equal(7.5m, read.PayItemUnits);
            Assert.Equal(worked.ApplicableTo, read.ApplicableTo);
            Assert.Equal(weekending, manager.Retrieve(rostered.Id).Weekending);
            Assert.Single(manager.RetrieveRosterPayroll(rosterId, true));

            Assert.True(manager.IsAnyUnprocessed(week));
            manager.UpdateApproval(worked.Id, 1, areaId);
            Assert.False(manager.IsAnyUnprocessed(week));
            Assert.False(manager.IsAnyUnallocated(week));

            manager.Unfinalise(week);
            Assert.Empty(manager.RetrieveList(week, CostType.Actual));
            Assert.Single(manager.RetrieveList(week, CostType.Scheduled));
            manager.Delete(week, CostType.Scheduled);
            Assert.Empty(manager.RetrieveList(week, CostType.Scheduled));
        }

        [Fact]
        public void WeeklyStatusIsKeptAndTheLastFinalisedWeekFound()
        {
            var manager = new WeeklyStatusDbManager();
            Guid groupId = Guid.NewGuid();
            var weekending = new DateTime(2024, 7, 7);
            manager.Create(new WeeklyStatus(groupId, weekending.AddDays(-14)) { WeeklyStatusCode = WeeklyStatusCode.SentToPayroll });
            manager.Create(new WeeklyStatus(groupId, weekending.AddDays(-7)) { WeeklyStatusCode = WeeklyStatusCode.Finalised });
            manager.Create(new WeeklyStatus(groupId, weekending) { WeeklyStatusCode = WeeklyStatusCode.BeingProcessed });

            Assert.Equal(weekending.AddDays(-7), manager.RetrieveLastFinalised(groupId));
            Assert.Equal(new[] { weekending, weekending.AddDays(-7), weekending.AddDays(-14) }, manager.RetrieveList(groupId).Select(o => o.Weekending));
            Assert.Equal(weekending.AddDays(-14), manager.RetrieveList(groupId, new[] { WeeklyStatusCode.SentToPayroll }).Single().Weekending);

            WeeklyStatus current = manager.Retrieve(weekending, groupId);
            Assert.Equal(WeeklyStatusCode.BeingProcessed, current.WeeklyStatusCode);
            Assert.True(manager.Finalise(current));
            Assert.Equal(weekending, manager.RetrieveLastFinalised(groupId));
            Assert.True(manager.Unfinalise(current));
            Assert.Equal(WeeklyStatusCode.Rostering, manager.Retrieve(weekending, groupId).WeeklyStatusCode);

            manager.Delete(weekending, groupId);
            Assert.Null(manager.Retrieve(weekending, groupId));
            Assert.Equal(DateTime.MinValue, manager.RetrieveLastFinalised(Guid.NewGuid()));
        }

        [Fact]
        public void RosterExportsAreRecordedPerEmployeeAndCleared()
        {
            var manager = new RosterExportDbManager();
            Guid groupId = Guid.NewGuid();
            Guid siteId = Guid.NewGuid();
            Guid first = Guid.NewGuid();
            Guid second = Guid.NewGuid();
            var weekending = new DateTime(2024, 7, 7);
            Func<Guid, RosterExport> export = employeeId => new RosterExport
            {
                WeekendingDate = weekending, GroupId = groupId, SiteId = siteId, EmployeeId = employeeId,
                ExportType = RosterExportType.Sms, Status = RosterExportStatus.Sent
            };
            manager.Create(export(first));
            RosterExport failed = export(second);
            failed.Status = RosterExportStatus.Error;
            failed.StatusMessage = "No mobile number";
            manager.Create(failed);

            var list = manager.RetrieveList(weekending, groupId, siteId, RosterExportType.Sms).OrderBy(o => o.Status).ToList();
            Assert.Equal(new[] { first, second }, list.Select(o => o.EmployeeId));
            Assert.Equal("No mobile number", list[1].StatusMessage);
            Assert.Equal(RosterExportType.Sms, list[1].ExportType);
            Assert.Empty(manager.RetrieveList(weekending, groupId, siteId, RosterExportType.Email));

            failed.Status = RosterExportStatus.Sent;
            failed.StatusMessage = null;
            manager.Set(failed);
            Assert.All(manager.RetrieveList(weekending, groupId, siteId, RosterExportType.Sms), o => Assert.Equal(RosterExportStatus.Sent, o.Status));

            manager.Remove(first, weekending, groupId, siteId);
            Assert.Equal(second, manager.RetrieveList(weekending, groupId, siteId, RosterExportType.Sms).Single().EmployeeId);
            manager.Clear(weekending, groupId, RosterExportType.Sms, siteId);
            Assert.Empty(manager.RetrieveList(weekending, groupId, siteId, RosterExportType.Sms));
        }

        private static void AddDayType(int id, string description, bool isLeave)
        {
            DatabaseFixture.Execute(@"INSERT INTO DayType (Id, Description, IsLeave)
                SELECT @p0, @p1, @p2 WHERE NOT EXISTS (SELECT 1 FROM DayType WHERE Id = @p0 OR Description = @p1)", id, description, isLeave);
        }

        [Fact]
        public void LeaveEntitlementIsKeptWithItsHoursAndLinkedToEmployees()
        {
            AddDayType(101, "Annual leave", true);
            AddDayType(102, "Ordinary hours", false);
            AddDayType(103, "Overtime", false);
            var manager = new LeaveEntitlementDbManager();
            var entitlement = new LeaveEntitlement
            {
                Description = "Annual " + Guid.NewGuid().ToString("N").Substring(0, 8), DayType = new DayType(101, string.Empty),
                RuleType = LeaveEntitlementRuleType.PercentOfHoursWorked, RuleAmount = 7.6923m, PaymentLoadingPercentage = 17.5m, IsOrdinaryHours = true
            };
            entitlement.AddApplicableHour(new DayType(102, string.Empty));
            entitlement.AddLeaveHour(new DayType(101, string.Empty));
            manager.Persist(entitlement);

            LeaveEntitlement read = manager.Retrieve(entitlement.Id);
            Assert.Equal(7.6923m, read.RuleAmount);
            Assert.Equal(0m, read.RuleMaximumLimit);
            Assert.Equal("Ordinary hours", read.ApplicableHours.Single().Description);
            Assert.Equal("Annual leave", read.LeaveHours.Single().Description);
            Assert.Equal("Annual leave", manager.RetrieveList().Single(o => o.Id == entitlement.Id).DayType.Description);

            read.RuleMaximumLimit = 152m;
            read.AddApplicableHour(new DayType(103, string.Empty));
            manager.Persist(read);
            read = manager.Retrieve(entitlement.Id);
            Assert.Equal(152m, read.RuleMaximumLimit);
            Assert.Equal(new[] { 102, 103 }, read.ApplicableHours.Select(o => o.Id).OrderBy(o => o));

            var employee = new Employee(Guid.NewGuid());
            Assert.False(manager.IsLinkedToEmployee(read));
            DatabaseFixture.Execute("INSERT INTO EmployeeLeaveEntitlement (Id, EmployeeId, LeaveEntitlementId, StartDate) VALUES (@p0, @p1, @p2, @p3)",
                Guid.NewGuid(), employee.Id, entitlement.Id, new DateTime(2024, 1, 15));
            EmployeeLeaveEntitlement linked = manager.RetrieveLeaveEntitlements(employee).Single();
            Assert.Equal(new DateTime(2024, 1, 15), linked.StartDate);
            Assert.Equal(entitlement.Description, linked.Entitlement.Description);
            Assert.Equal(2, linked.Entitlement.ApplicableHours.Count());
            Assert.True(manager.IsLinkedToEmployee(read));

            DatabaseFixture.Execute("DELETE FROM EmployeeLeaveEntitlement WHERE EmployeeId = @p0", employee.Id);
            manager.Delete(read);
            Assert.Null(manager.Retrieve(entitlement.Id));
        }

        private static decimal Balance(string column, Guid employeeId, int dayTypeId)
        {
            return Convert.ToDecimal(DatabaseFixture.Scalar("SELECT " + column + " FROM EmployeeLeaveBalance WHERE EmployeeId = @p0 AND DayTypeId = @p1", employeeId, dayTypeId));
        }

        [Fact]
        public void LeaveBalanceActivityKeepsBalancesAndIsUndoneForItsWeek()
        {
            AddDayType(101, "Annual leave", true);
            Guid groupId = Guid.NewGuid();
            Guid employeeId = Guid.NewGuid();
            var user = new SecurityUser { Id = Guid.NewGuid() };
            DatabaseFixture.Execute("INSERT INTO SecUser (Id, UserName) VALUES (@p0, 'payroll')", user.Id);
            var weekending = new DateTime(2024, 7, 7);
            var week = new WeeklyStatus(groupId, weekending);
            Func<decimal, LeaveBalanceActivity> activity = amount => new LeaveBalanceActivity
            {
                EmployeeId = employeeId, DayTypeId = 101, Amount = amount, WeekendingDate = weekending, GroupId = groupId, Reason = "Payroll"
            };

            var manager = new LeaveBalanceActivityDbManager();
            manager.Save(user, null, new[] { activity(2.9m), activity(-7.6m) }, week);
            Assert.Equal(2.9m, Balance("Accrued", employeeId, 101));
            Assert.Equal(7.6m, Balance("Taken", employeeId, 101));

            LeaveBalanceActivity adjustment = activity(4m);
            adjustment.IsManualAdjustment = true;
            adjustment.Reason = "Carried over";
            adjustment.SecurityUser.Id = user.Id;
            manager.Insert(adjustment);
            Assert.Equal(4m, Balance("Adjusted", employeeId, 101));
            manager.Save(user, null, new[] { activity(1.1m) }, week);
            Assert.Equal(1.1m, Balance("Accrued", employeeId, 101));
            Assert.Equal(0m, Balance("Taken", employeeId, 101));

            var balance = new EmployeeLeaveBalance { EmployeeId = employeeId };
            balance.DayType.Id = 101;
            LeaveBalanceActivity read = manager.RetrieveList(balance, weekending.AddDays(-6), weekending).Single();
            Assert.Equal(1.1m, read.Amount);
            Assert.Equal("payroll", read.SecurityUser.UserName);
            Assert.Equal(weekending, read.WeekendingDate);
            Assert.Single(manager.RetrieveList(employeeId, weekending.AddDays(-6), weekending));

            manager.Delete(week);
            Assert.Equal(0m, Balance("Accrued", employeeId, 101));
            Assert.Equal(4m, Balance("Adjusted", employeeId, 101));
            Assert.Empty(manager.RetrieveList(employeeId, weekending.AddDays(-6), weekending));
        }
    }
}
