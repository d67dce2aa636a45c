using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    [Collection("Database")]
    public class PenaltyDbManagerTests
    {
        private static PenaltyType NewPenaltyType(PenaltyClassification classification)
        {
            var type = new PenaltyType { Id = Guid.NewGuid(), Description = classification.ToString(), Classification = classification };
            DatabaseFixture.Execute("INSERT INTO PenaltyType (Id, Description, Classification) VALUES (@p0, @p1, @p2)", type.Id, type.Description, (int)type.Classification);
            return type;
        }

        private static Penalty NewPenalty(IPenaltyManager manager, PenaltyClassification classification)
        {
            var penalty = new Penalty(Guid.Empty, "Meal allowance " + Guid.NewGuid().ToString("N").Substring(0, 8)) { PenaltyType = NewPenaltyType(classification) };
            manager.Create(penalty);
            return penalty;
        }

        [Fact]
        public void PenaltyIsCreatedReadChangedAndRemoved()
        {
            var manager = ProgramContainer.Resolve<IPenaltyManager>();
            var penalty = new Penalty(Guid.Empty, "Laundry " + Guid.NewGuid().ToString("N").Substring(0, 8))
            {
                PenaltyType = NewPenaltyType(PenaltyClassification.GeneralAllowance), ItemCode = "LAUN", IsDeduction = true, Field1 = 3, Field14 = 1.5
            };
            penalty.AddDay(DayOfWeek.Sunday);
            penalty.AddDay(DayOfWeek.Saturday);

            manager.Create(penalty);
            Penalty read = manager.Retrieve(penalty.Id);
            Assert.Equal(new object[] { penalty.Description, "LAUN", true, 3.0, 1.5, PenaltyClassification.GeneralAllowance },
                new object[] { read.Description, read.ItemCode, read.IsDeduction, read.Field1, read.Field14, read.PenaltyType.Classification });
            Assert.Equal(new[] { DayOfWeek.Sunday, DayOfWeek.Saturday }, read.DaysToApply.OrderBy(o => o).ToArray());

            read.IsActive = false;
            read.RemoveDay(DayOfWeek.Sunday);
            manager.Update(read.Id, read);
            read = manager.RetrievePenalties(PenaltyClassification.GeneralAllowance).Single(o => o.Id == penalty.Id);
            Assert.False(read.IsActive);
            Assert.Equal(new[] { DayOfWeek.Saturday }, read.DaysToApply.ToArray());
            Assert.Equal(1, read.UpdateNumber);
            Assert.DoesNotContain(manager.RetrievePenalties(PenaltyClassification.Overtime), o => o.Id == penalty.Id);
            Assert.Contains(manager.RetrievePenalties(PenaltyClassification.All), o => o.Id == penalty.Id);

            manager.Remove(penalty.Id);
            Assert.Null(manager.Retrieve(penalty.Id));
        }

        [Fact]
        public void EmployeeTypeIsOfferedThePenaltiesOfItsAwardItHasNot()
        {
            var manager = ProgramContainer.Resolve<IPenaltyManager>();
            Guid award = Guid.NewGuid(), otherAward = Guid.NewGuid();
            Penalty anyAward = NewPenalty(manager, PenaltyClassification.GeneralAllowance);
            Penalty ownAward = NewPenalty(manager, PenaltyClassification.GeneralAllowance);
            Penalty otherAwardOnly = NewPenalty(manager, PenaltyClassification.GeneralAllowance);
            Penalty held = NewPenalty(manager, PenaltyClassification.GeneralAllowance);
            manager.CreateWageAwardLink(ownAward.Id, award);
            manager.CreateWageAwardLink(ownAward.Id, otherAward);
            manager.CreateWageAwardLink(otherAwardOnly.Id, otherAward);
            DatabaseFixture.Execute("INSERT INTO WageAward (Id, Description) VALUES (@p0, 'Retail'), (@p1, 'Clerks')", award, otherAward);
            var employeeType = new EmployeeType(Guid.NewGuid());
            employeeType.WageRate.WageAward.Id = award;

            var offered = manager.RetrieveAllowableEmployeeTypeAllowances(employeeType, new[] { held }).Select(o => o.Id).ToList();
            Assert.Contains(anyAward.Id, offered);
            Assert.Contains(ownAward.Id, offered);
            Assert.DoesNotContain(otherAwardOnly.Id, offered);
            Assert.DoesNotContain(held.Id, offered);
            Assert.Equal(new[] { "Clerks", "Retail" }, manager.RetrieveAllowableWageAward(ownAward).Select(o => o.Description));

            manager.RemoveWageAwardLink(ownAward.Id);
            Assert.Empty(manager.RetrieveAllowableWageAward(ownAward));
        }

        [Fact]
        public void EmployeeTypeAllowancesAreTheLinkedPenaltiesAndPutThemInUse()
        {
            var manager = ProgramContainer.Resolve<IPenaltyManager>();
            Guid employeeTypeId = Guid.NewGuid();
            Penalty allowance = NewPenalty(manager, PenaltyClassification.GeneralAllowance);
            Penalty overtime = NewPenalty(manager, PenaltyClassification.Overtime);
            Assert.False(manager.IsPenaltyInUse(allowance.Id));
            DatabaseFixture.Execute("INSERT INTO EmployeeType (Id) VALUES (@p0)", employeeTypeId);
            DatabaseFixture.Execute("INSERT INTO EmployeeTypePenalty (EmployeeTypeId, PenaltyId) VALUES (@p0, @p1), (@p0, @p2)", employeeTypeId, allowance.Id, overtime.Id);

            Assert.Equal(new[] { allowance.Id, overtime.Id }.OrderBy(o => o), manager.RetrieveEmployeeTypeAllowances(employeeTypeId).Select(o => o.Id).OrderBy(o => o));
            Assert.Equal(new[] { allowance.Id }, manager.RetrieveEmployeeTypeGeneralAllowances(employeeTypeId).Select(o => o.Id));
            Assert.True(manager.IsPenaltyInUse(allowance.Id));
        }

        [Fact]
        public void RecurringPenaltiesAreKeptForTheGroupsEmployees()
        {
            var manager = ProgramContainer.Resolve<IPenaltyManager>();
            Guid groupId = Guid.NewGuid(), employeeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, FirstName, LastName, EmployStatusCodeId) VALUES (@p0, @p1, 'Ada', 'Lovelace', 3)", employeeId, groupId);
            var recurring = new RecurringPenalty { Employee = new Employee(employeeId), Penalty = NewPenalty(manager, PenaltyClassification.Repeatable), Amount = 12.5 };

            manager.CreateRecurringPenalty(recurring);
            RecurringPenalty read = manager.RetrieveRecurringPenalties(groupId).Single();
            Assert.Equal(new object[] { recurring.Id, 12.5, "Lovelace", EmploymentStatus.Terminated, recurring.Penalty.Description, PenaltyClassification.Repeatable },
                new object[] { read.Id, read.Amount, read.Employee.LastName, read.Employee.EmployeeStatusCode, read.Penalty.Description, read.Penalty.PenaltyType.Classification });
            Assert.True(manager.IsPenaltyInUse(recurring.Penalty.Id));

            read.PaidIfNotRostered = true;
            manager.UpdateRecurringPenalty(read.Id, read);
            Assert.True(manager.RetrieveRecurringPenalties(groupId).Single().PaidIfNotRostered);
            Assert.Empty(manager.RetrieveRecurringPenalties(Guid.NewGuid()));

            manager.DeleteRecurringPenalty(read.Id);
            Assert.Empty(manager.RetrieveRecurringPenalties(groupId));
        }
    }
}
