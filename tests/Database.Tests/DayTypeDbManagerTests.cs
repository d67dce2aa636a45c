using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    [Collection("Database")]
    public class DayTypeDbManagerTests
    {
        [Fact]
        public void DayTypeIsCreatedListedAndChanged()
        {
            var manager = ProgramContainer.Resolve<IDayTypeManager>();
            var dayType = new DayType(0, "Study leave " + Guid.NewGuid().ToString("N").Substring(0, 8)) { IsLeave = true, IsLeavePaid = true };

            manager.Create(dayType);
            Assert.NotEqual(0, dayType.Id);
            DayType read = manager.RetrieveList(DayTypeListType.Leave).Single(o => o.Id == dayType.Id);
            Assert.True(read.Active && read.IsLeavePaid && !read.IsKioskLeaveRequest);
            Assert.DoesNotContain(manager.RetrieveList(DayTypeListType.Planning), o => o.Id == dayType.Id);

            read.Active = false;
            read.IsKioskLeaveRequest = true;
            manager.Update(read.Id, read);
            Assert.Contains(manager.RetrieveList(DayTypeListType.KioskLeaveRequest), o => o.Id == dayType.Id);
            Assert.DoesNotContain(manager.RetrieveActiveList(), o => o.Id == dayType.Id);
            Assert.Equal(1, manager.RetrieveList().Single(o => o.Id == dayType.Id).UpdateNumber);
        }

        [Fact]
        public void DescriptionOfAnotherDayTypeIsRefused()
        {
            var manager = ProgramContainer.Resolve<IDayTypeManager>();
            string description = "Jury duty " + Guid.NewGuid().ToString("N").Substring(0, 8);
            manager.Create(new DayType(0, description));

            var twin = new DayType(0, description);
            Assert.ThrowsAny<Exception>(() => manager.Create(twin));
            Assert.Equal(0, twin.Id);
        }
    }
}
