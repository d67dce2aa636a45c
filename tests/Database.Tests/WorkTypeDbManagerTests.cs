using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    [Collection("Database")]
    public class WorkTypeDbManagerTests
    {
        [Fact]
        public void WorkTypeIsReadAndListed()
        {
            int id = new Random().Next(1000, int.MaxValue);
            DatabaseFixture.Execute(@"INSERT INTO WorkType (Id, Code, Description, RequiresStandardWorkingWeek) VALUES (@p0, 'T', 'Trainee', 1)", id);
            var manager = ProgramContainer.Resolve<IWorkTypeManager>();

            WorkType read = manager.Retrieve(id);
            Assert.Equal(new object[] { "T", "Trainee", true }, new object[] { read.Code, read.Description, read.RequiresStandardWorkingWeek });
            Assert.Contains(manager.RetrieveList(), o => o.Id == id);
            Assert.Null(manager.Retrieve(-1));
        }
    }
}
