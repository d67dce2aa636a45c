using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Database;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Wage awards, wage rates and their classifications, pay item types, the payroll products' item
    /// codes with their links, and tracking categories.
    /// </summary>
    [Collection("Database")]
    public class WageTests
    {
        private static string Unique(string text)
        {
            return text + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void WageAwardAndItsWageRatesAreKeptWithTheirClassifications()
        {
            DatabaseFixture.Execute(@"INSERT INTO WorkType (Id, Code, Description, IsElegibleForPublicHolidayLeave)
                SELECT 0, 'C', 'Casual', 1 WHERE NOT EXISTS (SELECT 1 FROM WorkType WHERE Id = 0)");
            var awards = new WageAwardDbManager();
            var award = new WageAward { Description = Unique("Retail award") };
            awards.Save(award);
            award.Description += " 2024";
            awards.Save(award);
            Assert.Equal(award.Description, awards.Retrieve(award.Id).Description);
            Assert.Contains(awards.RetrieveList(), o => o.Id == award.Id);

            var rates = new WageRateDbManager();
            var adult = new WageRate
            {
                Description = Unique("Retail adult"), DerivationMethodCode = WageRateDerivationMethod.Classification, IsActive = true,
                OpenAge = 21, WorkType = new WorkType(WorkTypeCode.Casual), WageAward = award
            };
            rates.Create(adult);
            Assert.Equal(1, awards.LinkedWageRateCount(award.Id));
            Assert.True(rates.IsDescriptionUsed(adult.Description));

            WageClassification level1 = rates.RetrieveWageClassification(adult.Id, 1);
            Assert.Equal("Level 1", level1.Description);
            level1.Rate = 24.5m;
            rates.UpdateClassification(level1.Id, level1);
            var level2 = new WageClassification(adult.Id, 2, 26.75m, "Level 2");
            rates.CreateClassification(level2);
            Assert.Equal(new[] { 24.5m, 26.75m }, rates.RetrieveWageClassificationList(adult.Id).OrderBy(o => o.Category).Select(o => o.Rate).ToArray());
            Assert.Equal(adult.Description, rates.RetrieveWageClassification(level2.Id).WageRate.Description);

            var junior = new WageRate
            {
                Description = Unique("Retail junior"), DerivationMethodCode = WageRateDerivationMethod.Derived, IsActive = true,
                WorkType = new WorkType(WorkTypeCode.Casual), WageAward = award, BaseWageRate = adult, JuniorWageClassification = level1,
                DerivedBaseLevelLoading = 25m
            };
            rates.Create(junior);
            Assert.Equal(8, rates.RetrieveWageClassificationList(junior.Id).Count);
            WageRate read = rates.Retrieve(junior.Id);
            Assert.Equal("Casual", read.WorkType.Description);
            Assert.Equal(award.Description, read.WageAward.Description);
            Assert.Equal(adult.Id, read.BaseWageRate.Id);
            Assert.Equal(24.5m, read.JuniorWageClassification.Rate);
            Assert.Equal(25m, read.DerivedBaseLevelLoading);
            Assert.True(rates.IsBaseWageRate(adult));
            Assert.Equal(new[] { adult.Id, junior.Id }.OrderBy(o => o),
                rates.RetrieveList(new WorkType(WorkTypeCode.Casual), award).Select(o => o.Id).OrderBy(o => o));

            adult.OpenAge = 18;
            rates.Update(adult.Id, adult);
            read = rates.Retrieve(adult.Id);
            Assert.Equal(18, read.OpenAge);
            Assert.Equal(1, read.UpdateNumber);

            // An employee type paid by the adult rate: an amount finds its classification or makes one.
            Guid employeeTypeId = Guid.NewGuid();
            Guid employeeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO EmployeeType (Id, WageRateId) VALUES (@p0, @p1)", employeeTypeId, adult.Id);
            DatabaseFixture.Execute("INSERT INTO Employee (Id, EmployStatusCodeId) VALUES (@p0, 2)", employeeId);
            DatabaseFixture.Execute("INSERT INTO EmployeeEmployeeType (EmployeeId, EmployeeTypeId, WageRateDetailId, IsFirst) VALUES (@p0, @p1, @p2, 1)",
                employeeId, employeeTypeId, level2.Id);
            Assert.Equal(level2.Id, rates.RetrieveWageRateDetailId(employeeTypeId, 26.75m));
            Guid made = rates.RetrieveWageRateDetailId(employeeTypeId, 31.2m);
            Assert.Equal(3, rates.RetrieveWageClassification(made).Category);
            Assert.Equal(made, rates.RetrieveWageRateDetailId(employeeTypeId, 31.2m));
            Assert.Equal(1, rates.RetrieveEmployeeCounts()[adult.Id]);
            Assert.Equal(1, rates.RetrieveEmployeeCountsForWageClassification()[level2.Id]);

            rates.RemoveWageClassification(made);
            Assert.Null(rates.RetrieveWageClassification(made));
            rates.Remove(junior.Id);
            Assert.Null(rates.Retrieve(junior.Id));
            rates.Remove(adult.Id);
            awards.Delete(award.Id);
            Assert.Null(awards.Retrieve(award.Id));
        }

        [Fact]
        public void PayItemTypesAreKeptPerSubTarget()
        {
            var manager = new PayItemTypeDbManager();
            var payItemType = new PayItemType { Description = "Meal allowance", TypeCode = PayItemTypeCode.Penalty, IsExported = true, IsForWeekending = true };
            manager.Create(payItemType);
            Assert.True(payItemType.Id > 0);
            var subTarget = new PayItemType { Id = payItemType.Id, PayItemSubTargetId = 2, Description = "Meal allowance (second)" };
            manager.Create(subTarget);

            PayItemType read = manager.Retrieve(payItemType.Id, 0);
            Assert.Equal(PayItemTypeCode.Penalty, read.TypeCode);
            Assert.True(read.IsExported && read.IsForWeekending && !read.CanBeUnfinalised);

            manager.Update(payItemType.Id, 2, new PayItemType { Description = "Second meal" });
            Assert.Equal("Second meal", manager.Retrieve(payItemType.Id, 2).Description);
            Assert.Equal(2, manager.RetrieveList().Count(o => o.Id == payItemType.Id));

            manager.Delete(payItemType.Id, 2);
            Assert.Null(manager.Retrieve(payItemType.Id, 2));
            Assert.NotNull(manager.Retrieve(payItemType.Id, 0));
            manager.Delete(payItemType.Id, 0);
        }

        [Fact]
        public void ItemCodesAreKeptAndLinkedToPayItems()
        {
            var manager = new ItemCodeDbManager { ApplicationId = 41 };
            var ordinary = new ItemCode { Code = "ORD", CategoryId = 1, ItemId = 7, ExportToXero = true };
            var level2 = new ItemCode { Code = "ORD-L2", CategoryId = 1 };
            manager.Create(ordinary);
            manager.Create(level2);

            Assert.Equal(ordinary.Id, manager.Retrieve("ORD").Id);
            ordinary.IsAfterTax = true;
            manager.Update(ordinary.Id, ordinary);
            ItemCode read = manager.Retrieve(ordinary.Id);
            Assert.True(read.IsAfterTax && read.ExportToXero);
            Assert.Equal(7, read.ItemId);
            Assert.Equal(new[] { "ORD", "ORD-L2" }, manager.RetrieveList().Select(o => o.Code).OrderBy(o => o));
            Assert.True(manager.Exists(ordinary));
            Assert.Null(new ItemCodeDbManager { ApplicationId = 42 }.Retrieve(ordinary.Id));

            // A code for a wage rate's every classification, and one for a single classification.
            var rate = new WageRate(Guid.NewGuid());
            var anyClassification = new WageClassification(Guid.Empty);
            var classification = new WageClassification(Guid.NewGuid());
            var noPenalty = new Penalty(Guid.Empty, "<All>");
            var noDayType = new DayType(0, "<All>");
            manager.LinkCode(ordinary, rate, anyClassification, noPenalty, noDayType, 0);
            Assert.Equal("ORD", manager.RetrieveCode(rate, classification, new Penalty(), new DayType(0, string.Empty), 0));
            manager.LinkCode(level2, rate, classification, noPenalty, noDayType, 0);
            Assert.Equal("ORD-L2", manager.RetrieveCode(rate, classification, new Penalty(), new DayType(0, string.Empty), 0));
            manager.LinkCode(level2, rate, anyClassification, noPenalty, noDayType, 0);
            Assert.Equal("ORD-L2", manager.RetrieveCode(rate, new WageClassification(Guid.NewGuid()), new Penalty(), new DayType(0, string.Empty), 0));
            Assert.Equal(string.Empty, manager.RetrieveCode(rate, classification, new Penalty(Guid.NewGuid()), new DayType(0, string.Empty), 0));
            Assert.False(manager.IsLinked(ordinary));
            Assert.True(manager.IsLinked(level2));

            manager.LinkCode(new ItemCode(), rate, classification, noPenalty, noDayType, 0);
            Assert.Equal("ORD-L2", manager.RetrieveCode(rate, classification, new Penalty(), new DayType(0, string.Empty), 0));
            manager.ResetLinks(level2);
            Assert.False(manager.IsLinked(level2));

            manager.Delete(ordinary.Id);
            manager.Delete(level2.Id);
            Assert.Empty(manager.RetrieveList());
        }

        [Fact]
        public void TrackingCategoryIsKeptWithItsOptions()
        {
            var manager = new TrackingCategoryDbManager { ApplicationId = 41 };
            var category = new TrackingCategory { Id = Guid.NewGuid(), Name = "Region", Active = true };
            category.AddTrackingCategoryOption(new TrackingCategoryOption { Id = Guid.NewGuid(), Name = "North", Active = true });
            category.AddTrackingCategoryOption(new TrackingCategoryOption { Id = Guid.NewGuid(), Name = "South", Active = false });
            manager.Create(category);

            TrackingCategory read = manager.Retrieve(category.Id);
            Assert.Equal("Region", read.Name);
            Assert.Equal(new[] { "North:True", "South:False" },
                read.TrackingCategoryOptions.Select(o => o.Name + ":" + o.Active).OrderBy(o => o));

            category.Name = "Area";
            category.Active = false;
            manager.Update(category);
            read = manager.RetrieveList().Single(o => o.Id == category.Id);
            Assert.False(read.Active);
            Assert.Equal("Area", read.Name);
            Assert.Equal(2, read.TrackingCategoryOptions.Count);
            Assert.True(manager.Exists(category));

            manager.Delete(category.Id);
            Assert.False(manager.Exists(category));
            Assert.Null(manager.Retrieve(category.Id));
        }
    }
}
