using System;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Notes;
using Workforce.LorlaTor.Services.PayrollEngine;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// The warnings that NoteEngine keeps through the ISystemNoteManager of the program's container,
    /// on the SQL Server stand-in.
    /// </summary>
    [Collection("Database")]
    public class SystemNoteDbManagerTests
    {
        private static readonly DateTime Weekending = new DateTime(2024, 3, 10);

        private static IUnityContainer Container()
        {
            var container = new UnityContainer();
            new ServicesConfigurator().Configure(container);
            return container;
        }

        [Fact]
        public void WarningOfNoteEngineIsKeptAndDismissed()
        {
            IUnityContainer container = Container();
            var config = new BaseConfiguration();
            config.SetProperty(SiteSettingConfigSwitches.WarningsActualRevenueNotSpecified, true);
            config.SetProperty(SiteSettingConfigSwitches.WarningSiteTargets, false);
            container.RegisterInstance<IConfiguration>(config);
            NoteEngine engine = container.Resolve<NoteEngine>();
            ISystemNoteManager manager = container.Resolve<ISystemNoteManager>();

            Guid groupId = Guid.NewGuid(), siteId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, GroupId, Description, ADesc, AreaType, IsActive) VALUES (@p0, @p1, 'Harbour site', 'HS', 1, 1)", siteId, groupId);
            var week = new PayrollContainer { GroupId = groupId, WeekendingDate = Weekending, CostType = CostType.Actual };
            week.AddRoster(new Roster { Id = Guid.NewGuid(), Area = new Area(siteId, "Harbour site"), Weekending = Weekending, IsActivated = true });

            engine.GenerateNotes(week);

            RevenueNote note = Assert.IsType<RevenueNote>(manager.RetrieveList(groupId).Single());
            Assert.Equal(siteId, note.Site.Id);
            Assert.Equal("Actual Revenue has not been specified for W/E: " + Weekending.ToShortDateString() + " for Site Harbour site", note.WarningMessage);
            Assert.Equal(1, engine.CountActiveWarnings(groupId));

            // Dismissed as SystemNotesPresenter.Dismiss does; the warning is not raised again.
            note.NoteText = "Revenue comes on Monday";
            note.ActionedUser = SecurityUser.SupportUser;
            note.ActionedDate = DateTime.Now;
            manager.Update(note.Id, note);
            engine.GenerateNotes(week);

            Assert.Empty(manager.RetrieveList(groupId));
            Assert.Equal(0, engine.CountActiveWarnings(groupId));
            Note dismissed = manager.RetrieveList(groupId, Weekending, ActionedType.All).Single();
            Assert.Equal(new[] { "Revenue comes on Monday", "VendorSupport" }, new[] { dismissed.NoteText, dismissed.ActionedUser.UserName });
            Assert.Equal(dismissed.Id, manager.RetrieveList(groupId, Weekending, ActionedType.Dismissed).Single().Id);
            Assert.Empty(manager.RetrieveList(groupId, Weekending, ActionedType.UnActioned));
        }

        [Fact]
        public void RosterDetailNoteIsReadBackEqualWithWhatItsMessageNames()
        {
            ISystemNoteManager manager = Container().Resolve<ISystemNoteManager>();
            Guid groupId = Guid.NewGuid(), areaId = Guid.NewGuid(), employeeId = Guid.NewGuid(), rosterId = Guid.NewGuid(), detailId = Guid.NewGuid(), penaltyId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, GroupId, Description, ADesc, AreaType, IsActive) VALUES (@p0, @p1, 'Lounge', 'LO', 2, 1)", areaId, groupId);
            DatabaseFixture.Execute("INSERT INTO Employee (Id, GroupId, FirstName, LastName, DefaultAreaId) VALUES (@p0, @p1, 'Alan', 'Turing', @p2)", employeeId, groupId, areaId);
            DatabaseFixture.Execute("INSERT INTO Roster (Id, AreaId, WeekStartingDate, WeekendingDate) VALUES (@p0, @p1, @p2, @p3)", rosterId, areaId, Weekending.AddDays(-6), Weekending);
            DatabaseFixture.Execute("INSERT INTO RosterDetail (Id, RosterId, EmployeeId, RosterDetailDate) VALUES (@p0, @p1, @p2, @p3)", detailId, rosterId, employeeId, Weekending);
            DatabaseFixture.Execute("INSERT INTO Penalty (Id, Description) VALUES (@p0, 'Sunday rate')", penaltyId);

            var note = new RosterDetailNote { NoteType = NoteType.PenaltyPaid, IsWarning = true, NoteDate = DateTime.Now, Weekending = Weekending, GroupId = groupId, CostType = CostType.Actual };
            note.RosterDetail.Id = detailId;
            note.Penalty = new Penalty(penaltyId, "Sunday rate");
            manager.Create(note);

            var read = (RosterDetailNote)manager.RetrieveList(groupId, Weekending, ActionedType.UnActioned).Single();
            Assert.True(read.Equals(note));
            Assert.Equal(rosterId, read.RosterDetail.RosterId);
            Assert.Equal("Turing, Alan has been paid penalty 'Sunday rate' for a shift in area 'Lounge'", read.WarningMessage);
        }

        [Fact]
        public void PurgesKeepWhatTheyDoNotName()
        {
            ISystemNoteManager manager = Container().Resolve<ISystemNoteManager>();
            Guid groupId = Guid.NewGuid();
            Func<CostType, DateTime, NoteType, EmployeeNote> note = (costType, weekending, noteType) =>
            {
                var employeeNote = new EmployeeNote { NoteType = noteType, IsWarning = true, Weekending = weekending, GroupId = groupId, CostType = costType };
                employeeNote.Employee.Id = Guid.NewGuid();
                manager.Create(employeeNote);
                return employeeNote;
            };
            note(CostType.Actual, Weekending, NoteType.OverPreferredHours);
            EmployeeNote actioned = note(CostType.Actual, Weekending, NoteType.UnderPreferredHours);
            actioned.ActionedDate = DateTime.Now;
            manager.Update(actioned.Id, actioned);
            EmployeeNote scheduled = note(CostType.Scheduled, Weekending, NoteType.OverPreferredHours);
            EmployeeNote nextWeek = note(CostType.Actual, Weekending.AddDays(7), NoteType.UnderPreferredHours);

            manager.PurgeNonActionedRecord(groupId, Weekending, CostType.Actual);
            Assert.Equal(new[] { actioned.Id, scheduled.Id }.OrderBy(o => o), manager.RetrieveList(groupId, Weekending, ActionedType.All).Select(o => o.Id).OrderBy(o => o));
            Assert.Equal(2, manager.CountUnactionedWarnings(groupId));

            manager.PurgeNotes(groupId, NoteType.UnderPreferredHours);
            Assert.Equal(scheduled.Id, manager.RetrieveList(groupId, Weekending, ActionedType.All).Single().Id);
            Assert.Empty(manager.RetrieveList(groupId, nextWeek.Weekending, ActionedType.All));
        }
    }
}
