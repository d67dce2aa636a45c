using System;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Employee types, their penalties and the employees' default classifications per duty, through
    /// the IEmployeeTypeManager that the program's container gives.
    /// </summary>
    [Collection("Database")]
    public class EmployeeTypeDbManagerTests
    {
        private static IEmployeeTypeManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<IEmployeeTypeManager>();
        }

        private static string Unique(string text)
        {
            return text + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void EmployeeTypeIsCreatedReadChangedAndDeletedWithItsPenalties()
        {
            IEmployeeTypeManager manager = Manager();
            Guid wageRateId = Guid.NewGuid();
            Guid breakSetupId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO WageRate (Id, Description, WorkTypeId, DerivedBaseLevelLoading, BaseWageRateId) VALUES (@p0, 'Bar level 2', 2, 25, @p1)",
                wageRateId, Guid.NewGuid());
            DatabaseFixture.Execute("INSERT INTO BreakTimeSetup (Id, Description) VALUES (@p0, 'Meal break')", breakSetupId);

            var employeeType = new EmployeeType { Description = Unique("Bar attendant") };
            employeeType.WorkType.Id = (int)WorkTypeCode.PartTime;
            employeeType.WageRate.Id = wageRateId;
            employeeType.BreakTimeSetup.Id = breakSetupId;
            manager.Create(employeeType);
            Assert.NotEqual(Guid.Empty, employeeType.Id);
            Assert.True(manager.IsDescriptionUsed(employeeType.Description));

            EmployeeType read = manager.Retrieve(employeeType.Id);
            Assert.Equal(employeeType.Description, read.Description);
            Assert.True(read.IsActive);
            Assert.Equal((int)WorkTypeCode.PartTime, read.WorkType.Id);
            Assert.Equal("Bar level 2", read.WageRate.Description);
            Assert.Equal(12.5m, read.WageRate.AppliedRate(new WageClassification { Rate = 10m }));
            Assert.Equal("Meal break", read.BreakTimeSetup.Description);

            var penalty = new Penalty(Guid.NewGuid());
            manager.AddPenalty(read, penalty);
            Assert.Equal(1, Convert.ToInt32(DatabaseFixture.Scalar("SELECT COUNT(*) FROM EmployeeTypePenalty WHERE EmployeeTypeId=@p0", read.Id)));

            read.Description += " (changed)";
            read.IsActive = false;
            read.BreakTimeSetup = new BreakTimeSetup();
            manager.Update(read.Id, read);
            EmployeeType changed = manager.RetrieveList().Single(o => o.Id == read.Id);
            Assert.EndsWith("(changed)", changed.Description);
            Assert.Equal(Guid.Empty, changed.BreakTimeSetup.Id);
            Assert.Equal(1, changed.UpdateNumber);
            Assert.DoesNotContain(manager.RetrieveActiveList(), o => o.Id == read.Id);

            manager.RemovePenalty(read, penalty);
            manager.AddPenalty(read, penalty);
            manager.Delete(read.Id);
            Assert.Null(manager.Retrieve(read.Id));
            Assert.Equal(0, Convert.ToInt32(DatabaseFixture.Scalar("SELECT COUNT(*) FROM EmployeeTypePenalty WHERE EmployeeTypeId=@p0", read.Id)));
        }

        [Fact]
        public void EmployeeTypeWithEmployeesOrShiftsIsReportedAsInUse()
        {
            IEmployeeTypeManager manager = Manager();
            var used = new EmployeeType { Description = Unique("Chef") };
            var free = new EmployeeType { Description = Unique("Cook") };
            manager.Create(used);
            manager.Create(free);
            DatabaseFixture.Execute("INSERT INTO EmployeeEmployeeType (EmployeeId, EmployeeTypeId, WageRateDetailId, IsFirst) VALUES (@p0, @p1, @p2, 1)",
                Guid.NewGuid(), used.Id, Guid.NewGuid());
            DatabaseFixture.Execute("INSERT INTO EmployeeEmployeeType (EmployeeId, EmployeeTypeId, WageRateDetailId, IsFirst) VALUES (@p0, @p1, @p2, 0)",
                Guid.NewGuid(), used.Id, Guid.NewGuid());

            var counts = manager.RetrieveEmployeeCounts();
            Assert.Equal(2, counts[used.Id]);
            Assert.False(counts.ContainsKey(free.Id));

            Assert.False(manager.IsUsedInRoster(free));
            Guid rosterId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Roster (Id, RosterStatusCodeId) VALUES (@p0, 1)", rosterId);
            DatabaseFixture.Execute("INSERT INTO RosterDetail (Id, RosterId, ActualEmployeeTypeId) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), rosterId, free.Id);
            Assert.True(manager.IsUsedInRoster(free));
        }

        [Fact]
        public void ClassificationIsInUseOnlyInRostersNotCompleted()
        {
            IEmployeeTypeManager manager = Manager();
            var classification = new EmployeeTypeClassification(Guid.NewGuid(), Guid.NewGuid());
            classification.Employee.Id = Guid.NewGuid();
            Guid completedId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Roster (Id, RosterStatusCodeId) VALUES (@p0, 1)", completedId);
            DatabaseFixture.Execute("INSERT INTO RosterDetail (Id, RosterId, EmployeeId, SchedEmployeeTypeId, SchedClassificationCodeId) VALUES (@p0, @p1, @p2, @p3, @p4)",
                Guid.NewGuid(), completedId, classification.Employee.Id, classification.EmployeeType.Id, classification.WageClassification.Id);
            Assert.False(manager.IsUsedInRoster(classification));

            Guid templateId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Roster (Id, RosterStatusCodeId) VALUES (@p0, 3)", templateId);
            DatabaseFixture.Execute("INSERT INTO RosterDetail (Id, RosterId, EmployeeId, SchedEmployeeTypeId, SchedClassificationCodeId) VALUES (@p0, @p1, @p2, @p3, @p4)",
                Guid.NewGuid(), templateId, classification.Employee.Id, classification.EmployeeType.Id, Guid.NewGuid());
            Assert.False(manager.IsUsedInRoster(classification));

            DatabaseFixture.Execute("INSERT INTO RosterDetail (Id, RosterId, EmployeeId, ActualEmployeeTypeId, ActualClassificationCodeId) VALUES (@p0, @p1, @p2, @p3, @p4)",
                Guid.NewGuid(), templateId, classification.Employee.Id, classification.EmployeeType.Id, classification.WageClassification.Id);
            Assert.True(manager.IsUsedInRoster(classification));
        }

        [Fact]
        public void ClassificationDefaultIsKeptPerDutyAndReferenceType()
        {
            IEmployeeTypeManager manager = Manager();
            var employeeType = new EmployeeType { Description = Unique("Waiter") };
            manager.Create(employeeType);
            Guid wageRateDetailId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, Description) VALUES (@p0, @p1, 3, 27.5, 'Level 3')", wageRateDetailId, Guid.NewGuid());
            Guid dutyId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Code (Id, CodesMasterID, Description) VALUES (@p0, @p1, 'Floor')", dutyId, NonStaticCode.Duties);

            var record = new EmployeeClassificationDefault { ReferenceType = EmployeeClassificationDefaultReferenceType.Roster };
            record.Classification.Employee.Id = Guid.NewGuid();
            record.Classification.EmployeeType.Id = employeeType.Id;
            record.Classification.WageClassification.Id = wageRateDetailId;
            record.Reference.Id = dutyId;
            Assert.False(manager.Exists(record));
            manager.AddClassificationDefault(record);
            Assert.True(manager.Exists(record));

            EmployeeClassificationDefault read = manager.RetrieveClassificationDefaults(record.Classification.Employee.Id, EmployeeClassificationDefaultReferenceType.Roster).Single();
            Assert.Equal("Floor", read.Reference.Description);
            Assert.Equal(employeeType.Description, read.Classification.EmployeeType.Description);
            Assert.Equal(wageRateDetailId, read.Classification.WageClassification.Id);
            Assert.Equal(27.5m, read.Classification.WageClassification.Rate);
            Assert.Empty(manager.RetrieveClassificationDefaults(record.Classification.Employee.Id, EmployeeClassificationDefaultReferenceType.Schedule));

            // overwriting: the record for the same duty is removed whatever its classification
            record.Classification.WageClassification.Id = Guid.NewGuid();
            manager.RemoveClassificationDefault(record);
            Assert.False(manager.Exists(record));
            Assert.Empty(manager.RetrieveClassificationDefaults(record.Classification.Employee.Id, EmployeeClassificationDefaultReferenceType.Roster));
        }
    }
}
