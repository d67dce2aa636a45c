using System;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The payroll notes of a group's week through the INoteManager of the program's container, on
    /// the SQL Server stand-in.
    /// </summary>
    [Collection("Database")]
    public class NoteDbManagerTests
    {
        [Fact]
        public void PayrollNotesOfAWeekAreSavedReadInOrderAndDeleted()
        {
            var container = new UnityContainer();
            new ServicesConfigurator().Configure(container);
            INoteManager manager = container.Resolve<INoteManager>();
            Guid groupId = Guid.NewGuid();
            var weekending = new DateTime(2024, 3, 10);

            manager.CreatePayrollNote(weekending, groupId, "BIRTHDAY! - Ada Lovelace turned 30 on 10 March");
            manager.CreatePayrollNote(weekending, groupId, "Stocktake on Sunday");
            manager.CreatePayrollNote(weekending.AddDays(7), groupId, "Next week");
            manager.CreatePayrollNote(weekending, Guid.NewGuid(), "Another group");

            Assert.Equal(new[] { "BIRTHDAY! - Ada Lovelace turned 30 on 10 March", "Stocktake on Sunday" }, manager.RetrievePayrollNotes(weekending, groupId));

            manager.DeletePayrollNotes(weekending, groupId);
            Assert.Empty(manager.RetrievePayrollNotes(weekending, groupId));
            Assert.Equal(new[] { "Next week" }, manager.RetrievePayrollNotes(weekending.AddDays(7), groupId));
        }
    }
}
