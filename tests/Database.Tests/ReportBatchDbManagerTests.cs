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
    /// Report batches of a group and their reports, saved as the report batch editor saves them.
    /// </summary>
    [Collection("Database")]
    public class ReportBatchDbManagerTests
    {
        [Fact]
        public void BatchesAreSavedReadChangedAndRemoved()
        {
            var c = new UnityContainer();
            new ServicesConfigurator().Configure(c);
            IReportBatchManager manager = c.Resolve<IReportBatchManager>();
            Guid groupId = Guid.NewGuid();
            Guid roster = Guid.NewGuid();
            Guid wages = Guid.NewGuid();
            Guid hours = Guid.NewGuid();

            // The editor saves a new batch (which comes with its Id) through Update.
            var batch = new ReportBatch { GroupId = groupId, Description = "Weekly", Recipients = "boss@example.com", IncludePayroll = true };
            batch.AddReport(roster);
            batch.AddReport(wages);
            manager.Update(batch.Id, batch);
            var created = new ReportBatch { Id = Guid.Empty, GroupId = groupId, Description = "Monthly" };
            manager.Create(created);
            manager.Update(Guid.NewGuid(), new ReportBatch { GroupId = Guid.NewGuid(), Description = "Other group" });

            var read = manager.RetrieveList(groupId).ToList();
            Assert.Equal(new[] { "Monthly", "Weekly" }, read.Select(o => o.Description));
            ReportBatch weekly = read[1];
            Assert.Equal(new object[] { batch.Id, "boss@example.com", true }, new object[] { weekly.Id, weekly.Recipients, weekly.IncludePayroll });
            Assert.Equal(new[] { roster, wages }.OrderBy(o => o), weekly.Reports.OrderBy(o => o));
            Assert.NotEqual(Guid.Empty, read[0].Id);

            weekly.RemoveReport(roster);
            weekly.AddReport(hours);
            weekly.Recipients = "payroll@example.com";
            manager.Update(weekly.Id, weekly);
            weekly = manager.RetrieveList(groupId).Single(o => o.Id == batch.Id);
            Assert.Equal("payroll@example.com", weekly.Recipients);
            Assert.Equal(new[] { wages, hours }.OrderBy(o => o), weekly.Reports.OrderBy(o => o));
            Assert.Equal(new[] { wages, hours }.OrderBy(o => o), manager.RetrieveReports(batch.Id).OrderBy(o => o));

            manager.Delete(weekly);
            Assert.Equal(new[] { "Monthly" }, manager.RetrieveList(groupId).Select(o => o.Description));
            Assert.Empty(manager.RetrieveReports(batch.Id));
        }
    }
}
