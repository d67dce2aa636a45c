using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    [Collection("Database")]
    public class EmployeeDbManagerTests
    {
        private static Employee NewEmployee(IEmployeeManager manager, Guid groupId, Guid defaultAreaId, EmploymentStatus status)
        {
            var employee = new Employee { GroupId = groupId, FirstName = "Grace", LastName = "Hopper " + Guid.NewGuid().ToString("N"), EmployeeStatusCode = status };
            employee.DefaultArea.Id = defaultAreaId;
            manager.Create(employee);
            return employee;
        }

        [Fact]
        public void EmployeeIsCreatedReadChangedAndDeleted()
        {
            var manager = ProgramContainer.Resolve<IEmployeeManager>();
            Guid groupId = Guid.NewGuid(), areaId = Guid.NewGuid(), visaId = Guid.NewGuid(), salutationId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description) VALUES (@p0, @p1, @p2, 'Bar')", areaId, Guid.NewGuid(), groupId);
            DatabaseFixture.Execute("INSERT INTO EmployeeVisa (Id, GroupId, Description, ExpiryMonths) VALUES (@p0, @p1, 'Working holiday', 6)", visaId, groupId);
            DatabaseFixture.Execute("INSERT INTO Code (Id, CodesMasterID, Description) VALUES (@p0, @p1, 'Dr')", salutationId, NonStaticCode.Salutation);
            var employee = new Employee
            {
                GroupId = groupId, FirstName = "Grace", LastName = "Hopper", DateOfBirth = new DateTime(1990, 12, 9), StartDate = new DateTime(2024, 1, 1),
                EmployeeStatusCode = EmploymentStatus.Current, PayrollCycle = PayrollCycle.Fortnightly, PreferredHours = 30.5, SalaryWeeklyAmount = 1200.25m,
                Comments = "Navy", LimitByArea = true
            };
            employee.DefaultArea.Id = areaId;
            employee.Visa.Id = visaId;
            employee.Salutation.Id = salutationId;
            employee.Cards.Add("1001");
            employee.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Employee;

            manager.Create(employee);
            Employee read = manager.Retrieve(employee.Id);
            Assert.Equal(new object[] { "Hopper", new DateTime(1990, 12, 9), EmploymentStatus.Current, PayrollCycle.Fortnightly, 30.5, 1200.25m, "Navy", true },
                new object[] { read.LastName, read.DateOfBirth, read.EmployeeStatusCode, read.PayrollCycle, read.PreferredHours, read.SalaryWeeklyAmount, read.Comments, read.LimitByArea });
            Assert.Equal(new object[] { "Bar", 6, "Dr", "1001" }, new object[] { read.DefaultArea.Description, read.Visa.ExpiryMonths, read.Salutation.Description, read.Cards.Single() });
            Assert.Equal(Guid.Empty, read.GracePeriod.Id);

            read.FirstName = "Amazing Grace";
            read.Cards.Add("1002");
            read.GracePeriod.ReferenceId = read.Id;
            read.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Employee;
            read.GracePeriod.ClockOff = 4;
            manager.Update(read.Id, read);
            read = manager.Retrieve(employee.Id);
            Assert.Equal(new object[] { "Amazing Grace", 2, 4 }, new object[] { read.FirstName, read.Cards.Count, read.GracePeriod.ClockOff });
            Assert.Equal(read.Id, manager.RetrieveList(groupId).Single().Id);

            manager.Delete(employee.Id);
            Assert.Null(manager.Retrieve(employee.Id));
            Assert.False(manager.EmployeeCardExists("1001", groupId));
        }

        [Fact]
        public void CardsBelongToOneEmployeeOfTheGroup()
        {
            var manager = ProgramContainer.Resolve<IEmployeeManager>();
            Guid groupId = Guid.NewGuid();
            Assert.Equal("1", manager.NextAvailableEmployeeCard(groupId));
            Employee holder = NewEmployee(manager, groupId, Guid.Empty, EmploymentStatus.Current), other = NewEmployee(manager, groupId, Guid.Empty, EmploymentStatus.Current);
            holder.Cards.Add("9");
            holder.Cards.Add("10");
            manager.Update(holder.Id, holder);

            Assert.True(manager.EmployeeCardExists(holder.Id, "9") && manager.EmployeeCardExists("9", groupId));
            Assert.False(manager.EmployeeCardExists(other.Id, "9") || manager.EmployeeCardExists("9", Guid.NewGuid()));
            Assert.Equal(holder.Id, manager.Retrieve("10", groupId).Id);
            Assert.Null(manager.Retrieve("11", groupId));
            Assert.Equal("11", manager.NextAvailableEmployeeCard(groupId));
        }

        [Fact]
        public void ListsLeaveOutTheTerminatedAndTheAreasAUserCannotSee()
        {
            var manager = ProgramContainer.Resolve<IEmployeeManager>();
            Guid groupId = Guid.NewGuid(), siteId = Guid.NewGuid(), bar = Guid.NewGuid(), kitchen = Guid.NewGuid(), userId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, SiteId, GroupId) VALUES (@p0, @p2, @p3), (@p1, @p1, @p3)", bar, kitchen, siteId, groupId);
            DatabaseFixture.Execute("INSERT INTO SecUser (Id, UserName, AreaSecurity) VALUES (@p0, @p1, 1)", userId, "area user " + userId);
            DatabaseFixture.Execute("INSERT INTO SecUserDepartment (SecUserId, AreaId) VALUES (@p0, @p1)", userId, bar);
            Employee current = NewEmployee(manager, groupId, bar, EmploymentStatus.Current), inKitchen = NewEmployee(manager, groupId, kitchen, EmploymentStatus.Current);
            Employee leftLately = NewEmployee(manager, groupId, bar, EmploymentStatus.Terminated), leftLongAgo = NewEmployee(manager, groupId, bar, EmploymentStatus.Terminated);
            leftLately.TerminationDate = new DateTime(2024, 7, 20);
            leftLongAgo.TerminationDate = new DateTime(2020, 1, 1);
            manager.Update(leftLately.Id, leftLately);
            manager.Update(leftLongAgo.Id, leftLongAgo);

            Func<System.Collections.Generic.IEnumerable<Employee>, Guid[]> ids = list => list.Select(o => o.Id).OrderBy(o => o).ToArray();
            Assert.Equal(ids(new[] { current, inKitchen }), ids(manager.RetrieveSummaryList(groupId, false)));
            Assert.Equal(4, manager.RetrieveList(groupId, true).Count());
            Assert.Equal(ids(new[] { current, inKitchen, leftLately }), ids(manager.RetrieveList(groupId, new DateTime(2024, 7, 14))));
            Assert.Equal(ids(new[] { current }), ids(manager.RetrieveList(groupId, userId, false)));
            Assert.Equal(ids(new[] { current, leftLately }), ids(manager.RetrieveListBySiteId(siteId, groupId, userId, new DateTime(2024, 7, 14))));
            Assert.Equal(2, manager.RetrieveActiveEmployeeCount(groupId));
            Assert.Equal(ids(new[] { current, inKitchen }), ids(manager.RetrieveActiveEmployeeList(groupId)));

            DatabaseFixture.Execute("INSERT INTO ifEmployee (Id, EmployeeId, ApplicationId) VALUES (@p1, @p0, 7)", current.Id, Guid.NewGuid());
            Assert.DoesNotContain(manager.RetrieveWithoutEmployeeCode(groupId, 7), o => o.Id == current.Id);
            Assert.Contains(manager.RetrieveWithoutEmployeeCode(groupId, 8), o => o.Id == current.Id);
        }

        [Fact]
        public void ClassificationsAreHeldDefaultedAndChangedInOpenRosters()
        {
            var manager = ProgramContainer.Resolve<IEmployeeManager>();
            Guid groupId = Guid.NewGuid(), wageRateId = Guid.NewGuid(), typeId = Guid.NewGuid(), level1 = Guid.NewGuid(), level2 = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO WageRate (Id, Description) VALUES (@p0, 'Casual rates')", wageRateId);
            DatabaseFixture.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, Description) VALUES (@p0, @p2, 1, 25, 'Level 1'), (@p1, @p2, 2, 27, 'Level 2')",
                level1, level2, wageRateId);
            DatabaseFixture.Execute("INSERT INTO EmployeeType (Id, Description, WageRateId) VALUES (@p0, 'Bar attendant', @p1)", typeId, wageRateId);
            Employee employee = NewEmployee(manager, groupId, Guid.Empty, EmploymentStatus.Current);
            var first = new EmployeeTypeClassification(typeId, level1, true);

            manager.AddEmployeeClassification(employee.Id, first);
            Assert.True(manager.HasClassification(employee.Id, first));
            Assert.False(manager.HasClassification(employee.Id, new EmployeeTypeClassification(typeId, level2)));
            Assert.Equal(new[] { employee.Id }, manager.RetrieveListByEmployeeType(groupId, typeId));
            EmployeeTypeClassification read = manager.RetrieveDefaultClassification(employee.Id);
            Assert.Equal(new object[] { "Bar attendant", "Level 1", 25m, wageRateId }, new object[] { read.EmployeeType.Description, read.WageClassification.Description, read.BaseWageRate(), read.EmployeeType.WageRate.Id });
            EmployeeTypeClassification notHeld = manager.RetrieveClassification(employee.Id, typeId, level2);
            Assert.Equal(new object[] { employee.Id, false, 27m }, new object[] { notHeld.Employee.Id, notHeld.IsFirst, notHeld.BaseWageRate() });

            Guid openRoster = Guid.NewGuid(), completedRoster = Guid.NewGuid(), openShift = Guid.NewGuid(), completedShift = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Roster (Id, RosterStatusCodeId) VALUES (@p0, 2), (@p1, 1)", openRoster, completedRoster);
            DatabaseFixture.Execute(@"INSERT INTO RosterDetail (Id, RosterId, EmployeeId, SchedEmployeeTypeId, SchedClassificationCodeId)
                VALUES (@p0, @p1, @p4, @p5, @p6), (@p2, @p3, @p4, @p5, @p6)", openShift, openRoster, completedShift, completedRoster, employee.Id, typeId, level1);
            manager.ChangeEmployeeTypeClassification(employee.Id, first, new EmployeeTypeClassification(typeId, level2));
            Assert.Equal("Level 2", manager.RetrieveEmployeeClassifications(employee.Id).Single().WageClassification.Description);
            Assert.Equal(level2, DatabaseFixture.Scalar("SELECT SchedClassificationCodeId FROM RosterDetail WHERE Id=@p0", openShift));
            Assert.Equal(level1, DatabaseFixture.Scalar("SELECT SchedClassificationCodeId FROM RosterDetail WHERE Id=@p0", completedShift));

            var second = new EmployeeTypeClassification(Guid.NewGuid(), level1);
            DatabaseFixture.Execute("INSERT INTO EmployeeType (Id, Description, WageRateId) VALUES (@p0, 'Cellar hand', @p1)", second.EmployeeType.Id, wageRateId);
            manager.AddEmployeeClassification(employee.Id, second);
            manager.SetDefaultClassification(employee.Id, second);
            Assert.Equal("Cellar hand", manager.RetrieveDefaultClassification(employee.Id).EmployeeType.Description);
            manager.RemoveEmployeeClassification(employee.Id, second);
            Assert.Null(manager.RetrieveDefaultClassification(employee.Id));
            Assert.Contains(manager.RetrieveEmployeeClassifications(), o => o.Employee.Id == employee.Id);
        }

        [Fact]
        public void ClassificationUnderARateByAgeIsTheOneOfTheAge()
        {
            var manager = ProgramContainer.Resolve<IEmployeeManager>();
            Guid awardId = Guid.NewGuid(), wageRateId = Guid.NewGuid(), typeId = Guid.NewGuid(), age17 = Guid.NewGuid(), age18 = Guid.NewGuid(), adult = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO WorkType (Id, Description) SELECT 0, 'Casual' WHERE NOT EXISTS (SELECT 1 FROM WorkType WHERE Id = 0)");
            DatabaseFixture.Execute("INSERT INTO WageAward (Id, Description) VALUES (@p0, 'Retail')", awardId);
            DatabaseFixture.Execute("INSERT INTO WageRate (Id, Description, DerivationMethodCodeId, OpenAge, WorkTypeId, WageAwardId) VALUES (@p0, 'Juniors', @p1, 21, 0, @p2)",
                wageRateId, (int)WageRateDerivationMethod.Age, awardId);
            DatabaseFixture.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, Description) VALUES (@p0, @p3, 17, 15, '17'), (@p1, @p3, 18, 17, '18'), (@p2, @p3, 21, 25, 'Adult')",
                age17, age18, adult, wageRateId);
            DatabaseFixture.Execute("INSERT INTO EmployeeType (Id, Description, WageRateId) VALUES (@p0, 'Junior', @p1)", typeId, wageRateId);
            Employee employee = NewEmployee(manager, Guid.NewGuid(), Guid.Empty, EmploymentStatus.Current);
            manager.AddEmployeeClassification(employee.Id, new EmployeeTypeClassification(typeId, age17, true));

            Assert.Equal("17", manager.RetrieveEmployeeClassifications(employee.Id).Single().WageClassification.Description);
            Assert.Equal("18", manager.RetrieveEmployeeClassifications(employee.Id, 18).Single().WageClassification.Description);
            Assert.Equal("Adult", manager.RetrieveEmployeeClassifications(employee.Id, 30).Single().WageClassification.Description);
        }

        [Fact]
        public void AreasOfAnEmployeeCountWhenLimitedByArea()
        {
            var manager = ProgramContainer.Resolve<IEmployeeManager>();
            Guid groupId = Guid.NewGuid(), bar = Guid.NewGuid(), kitchen = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, GroupId, Description) VALUES (@p0, @p2, 'Bar'), (@p1, @p2, 'Kitchen')", bar, kitchen, groupId);
            Employee employee = NewEmployee(manager, groupId, bar, EmploymentStatus.Current), terminated = NewEmployee(manager, groupId, bar, EmploymentStatus.Terminated);
            manager.AddEmployeeArea(employee.Id, bar);
            manager.AddEmployeeArea(employee.Id, kitchen);
            manager.AddEmployeeArea(terminated.Id, kitchen);

            Assert.Empty(manager.RetrieveEmployeeAreas(employee.Id));
            Assert.Equal(new[] { "Bar", "Kitchen" }, manager.RetrieveEmployeeAreasIgnoreLimitFlag(employee.Id).Select(o => o.Description));
            employee.LimitByArea = true;
            manager.Update(employee.Id, employee);
            Assert.Equal(2, manager.RetrieveEmployeeAreas(employee.Id).Count());
            Assert.Equal(new[] { employee.Id }, manager.RetrieveCurrentEmployeesAreaLookup(groupId).ByArea(kitchen));
            Assert.Equal(2, manager.RetrieveEmployeeAreaLookup(groupId, true).ByArea(kitchen).Count());

            manager.DeleteEmployeeAreas(employee.Id);
            Assert.Empty(manager.RetrieveEmployeeAreas(employee.Id));
        }

        [Fact]
        public void LeaveEntitlementsBalancesAndPlannedLeaveAreKept()
        {
            var manager = ProgramContainer.Resolve<IEmployeeManager>();
            Employee employee = NewEmployee(manager, Guid.NewGuid(), Guid.Empty, EmploymentStatus.Current);
            var annual = new DayType(0, "Annual " + Guid.NewGuid().ToString("N")) { IsLeave = true };
            ProgramContainer.Resolve<IDayTypeManager>().Create(annual);
            Guid entitlementId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO LeaveEntitlement (Id, Description, DayTypeId) VALUES (@p0, 'Four weeks', @p1)", entitlementId, annual.Id);
            var entitlement = new EmployeeLeaveEntitlement { StartDate = new DateTime(2024, 1, 1) };
            entitlement.Entitlement.Id = entitlementId;

            manager.AddEntitlement(employee.Id, entitlement);
            Assert.Equal(1L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM EmployeeLeaveEntitlement WHERE Id=@p0 AND EmployeeId=@p1", entitlement.Id, employee.Id)));
            Assert.Null(manager.RetrieveLeaveBalance(employee, annual));
            manager.InitialiseLeaveBalance(employee, new EmployeeLeaveBalance { EmployeeId = employee.Id, DayType = annual });
            Assert.Equal(annual.Description, manager.RetrieveLeaveBalance(employee, annual).DayType.Description);
            Assert.Equal(annual.Id, manager.RetrieveLeaveBalances(employee.Id).Single().DayType.Id);
            manager.RemoveEntitlement(entitlement.Id);
            Assert.Equal(0L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM EmployeeLeaveEntitlement WHERE Id=@p0", entitlement.Id)));

            const string day = "INSERT INTO CalendarEmployee (Id, EmployeeId, CalendarDate, DayTypeId, LeaveHours, ProcessedInWeekending) VALUES (@p0, @p1, @p2, @p3, 7.6, @p4)";
            DatabaseFixture.Execute(day, Guid.NewGuid(), employee.Id, new DateTime(2024, 8, 1), annual.Id, null);
            DatabaseFixture.Execute(day, Guid.NewGuid(), employee.Id, new DateTime(2024, 8, 2), annual.Id, null);
            DatabaseFixture.Execute(day, Guid.NewGuid(), employee.Id, new DateTime(2024, 7, 1), annual.Id, new DateTime(2024, 7, 7));
            DatabaseFixture.Execute(day, Guid.NewGuid(), employee.Id, new DateTime(2024, 9, 1), annual.Id, null);
            Assert.Equal(15.2m, manager.RetrieveLeavePlannedHours(employee, annual, new DateTime(2024, 9, 1)));
        }

        [Fact]
        public void EmployeeIsLinkedToAndFromAPointOfSaleUser()
        {
            var manager = ProgramContainer.Resolve<IEmployeeManager>();
            Employee employee = NewEmployee(manager, Guid.NewGuid(), Guid.Empty, EmploymentStatus.Current);
            Guid posUserId = Guid.NewGuid();

            manager.IntegrateWithPointOfSale(employee.Id, posUserId, true);
            Employee read = manager.Retrieve(employee.Id);
            Assert.True(read.IntegratedPointOfSale);
            Assert.Equal(posUserId, read.PointOfSaleUser.Id);
            manager.IntegrateWithPointOfSale(employee.Id, posUserId, false);
            read = manager.Retrieve(employee.Id);
            Assert.False(read.IntegratedPointOfSale);
            Assert.Equal(Guid.Empty, read.PointOfSaleUser.Id);
        }
    }
}
