using System;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Working hours with their details and weekly limits, the employees' standard hours taken from
    /// them, and the day categories, through the IWorkingHoursManager of the program's container.
    /// </summary>
    [Collection("Database")]
    public class WorkingHoursDbManagerTests
    {
        private static IWorkingHoursManager Manager()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            return c.Resolve<IWorkingHoursManager>();
        }

        private static WorkingHours FullTimeWeek()
        {
            var hours = new WorkingHours
            {
                Description = "Full time " + Guid.NewGuid().ToString("N").Substring(0, 8),
                WorkType = new WorkType(WorkTypeCode.FullTime), WeekCycleCount = 2, DefaultHoursPerWeek = 38, LeaveHoursPerDay = 7.6m
            };
            hours.AddDetail(new WorkingHoursDetail { Category = WorkingHoursCategory.Normal, DayOfWeek = DayOfWeek.Monday, RosterCycleId = 1, NormalHours = 8, LeaveHours = 7.6m });
            hours.AddDetail(new WorkingHoursDetail { Category = WorkingHoursCategory.RDO, DayOfWeek = DayOfWeek.Monday, RosterCycleId = 2, PublicHolidayLeaveHours = 7.6m });
            hours.AddLimit(new WorkingHoursLimit { Category = WorkingHoursCategory.RDO, RosterCycleId = 2, MinimumAmountInWeek = 1, MaximumAmountInWeek = 1 });
            return hours;
        }

        [Fact]
        public void WorkingHoursAreSavedWithDetailsAndLimitsChangedAndDeleted()
        {
            IWorkingHoursManager manager = Manager();
            WorkingHours hours = FullTimeWeek();
            manager.Create(hours);
            Assert.NotEqual(Guid.Empty, hours.Id);

            WorkingHours read = manager.Retrieve(hours.Id);
            Assert.Equal(hours.Description, read.Description);
            Assert.Equal((int)WorkTypeCode.FullTime, read.WorkType.Id);
            Assert.Equal(2, read.WeekCycleCount);
            Assert.Equal(38d, read.DefaultHoursPerWeek);
            Assert.Equal(7.6m, read.LeaveHoursPerDay);
            WorkingHoursDetail rdo = read.Details.Single(o => o.RosterCycleId == 2);
            Assert.Equal("RDO", rdo.Category.Description);
            Assert.Equal(7.6m, rdo.PublicHolidayLeaveHours);
            WorkingHoursLimit limit = read.Limits.Single();
            Assert.Equal(hours.Id, limit.WorkingHourId);
            Assert.Equal(WorkingHoursCategory.RDO.Id, limit.Category.Id);
            Assert.Equal(new[] { 1, 1 }, new[] { limit.MinimumAmountInWeek, limit.MaximumAmountInWeek });
            Assert.Contains(manager.RetrieveList(WorkTypeCode.FullTime), o => o.Id == hours.Id);
            Assert.DoesNotContain(manager.RetrieveList(WorkTypeCode.Casual), o => o.Id == hours.Id);

            read.Description += " (changed)";
            read.RemoveLimit(limit);
            read.AddDetail(new WorkingHoursDetail { Category = WorkingHoursCategory.PartDay, DayOfWeek = DayOfWeek.Friday, RosterCycleId = 1, NormalHours = 4 });
            manager.Update(read.Id, read);
            WorkingHours changed = manager.Retrieve(hours.Id);
            Assert.EndsWith("(changed)", manager.RetrieveList().Single(o => o.Id == hours.Id).Description);
            Assert.Equal(3, changed.Details.Count());
            Assert.Empty(changed.Limits);

            manager.Delete(hours.Id);
            Assert.Null(manager.Retrieve(hours.Id));
            Assert.False(manager.RetrieveWorkingHoursLookup().ContainsKey(hours.Id));
        }

        [Fact]
        public void StandardHoursComeFromTheEmployeesWorkingHoursForTheDayCategoryAndWeek()
        {
            IWorkingHoursManager manager = Manager();
            WorkingHours hours = FullTimeWeek();
            manager.Create(hours);
            var employee = new Employee { WorkingHours = hours };
            var monday = new DateTime(2024, 5, 6);

            Assert.Equal(8m, manager.CalculateEmployeeStandardHours(employee, monday, WorkingHoursCategory.Normal, false, 1));
            Assert.Equal(7.6m, manager.CalculateEmployeeStandardHours(employee, monday, WorkingHoursCategory.Normal, true, 1));
            Assert.Equal(0m, manager.CalculateEmployeeStandardHours(employee, monday.AddDays(1), WorkingHoursCategory.Normal, false, 1));
            Assert.Equal(0m, manager.CalculateEmployeeStandardHours(employee, monday, WorkingHoursCategory.Normal, false, 2));
            Assert.Equal(0m, manager.CalculateEmployeeStandardHours(employee, monday, WorkingHoursCategory.PartDay, false, 1));

            Assert.Equal(2, manager.RetrieveWorkingHoursLookup()[hours.Id].Count);
        }

        [Fact]
        public void EmployeesOfWorkingHoursAreCounted()
        {
            IWorkingHoursManager manager = Manager();
            WorkingHours hours = FullTimeWeek();
            manager.Create(hours);
            Assert.Equal(0, manager.EmployeeCount(hours));
            DatabaseFixture.Execute("INSERT INTO Employee (Id, WorkingHoursId) VALUES (@p0, @p1)", Guid.NewGuid(), hours.Id);
            DatabaseFixture.Execute("INSERT INTO Employee (Id, WorkingHoursId) VALUES (@p0, @p1)", Guid.NewGuid(), hours.Id);

            Assert.Equal(2, manager.EmployeeCount(hours));
            Assert.Equal(2, manager.RetrieveEmployeeCounts()[hours.Id]);
        }

        [Fact]
        public void CategoryIsCreatedChangedCountedAndDeleted()
        {
            IWorkingHoursManager manager = Manager();
            Assert.Contains(manager.RetrieveCategories(), o => o.Id == WorkingHoursCategory.Normal.Id && o.Description == "Normal");

            var category = new WorkingHoursCategory { Description = "Training " + Guid.NewGuid().ToString("N").Substring(0, 8), Colour = -256 };
            manager.CreateCategory(category);
            Assert.True(manager.CategoryExists(category.Description));
            category.Description += " day";
            category.ImageId = Guid.NewGuid();
            manager.UpdateCategory(category.Id, category);
            WorkingHoursCategory read = manager.RetrieveCategory(category.Id);
            Assert.Equal(category.Description, read.Description);
            Assert.Equal(-256, read.Colour);
            Assert.Equal(category.ImageId, read.ImageId);

            Assert.Equal(0, manager.WorkingHourCount(category.Id));
            WorkingHours hours = FullTimeWeek();
            hours.AddLimit(new WorkingHoursLimit { Category = category, RosterCycleId = 1, MaximumAmountInWeek = 2 });
            manager.Create(hours);
            Assert.Equal(1, manager.WorkingHourCount(category.Id));

            manager.Delete(hours.Id);
            manager.DeleteCategory(category.Id);
            Assert.Equal(Guid.Empty, manager.RetrieveCategory(category.Id).Id);
            Assert.False(manager.CategoryExists(category.Description));
        }
    }
}
