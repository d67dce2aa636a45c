using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.Notes;
using Workforce.LorlaTor.Services.PayrollEngine;
using Xunit;
using Workforce.Tests;

namespace Services.Tests
{
    /// <summary>
    /// Warnings for a calculated roster, as the roster editor generates them with the warnings that
    /// the site settings switch on: the roster's week has ended without actual revenue, Ann works
    /// 20 of her preferred 38 hours, is paid a penalty on Monday and is rostered in the kitchen
    /// while she works in the bar on Thursday. A warning already kept is not added again.
    /// </summary>
    public class NoteTests
    {
        [Fact]
        public void NotesAreGeneratedForAPayrollContainer()
        {
            var week = new RosterWeek();
            week.Roster.IsActivated = true;
            week.Employee.PreferredHours = 38;
            PayrollDetail monday = week.PayrollEmployee.PayrollDates.First().Summary.Single();
            var penalty = new Penalty(Guid.NewGuid(), "Saturday rate");
            monday.AddPayroll(new PayrollActivity { PenaltyId = penalty.Id, Description = penalty.Description });
            var kitchen = new Roster { Id = Guid.NewGuid(), Area = new Area(Guid.NewGuid(), "Kitchen") { SiteId = week.SiteId }, Weekending = RosterWeek.Weekending, RevenueAmount = 100m };
            week.Container.AddRoster(kitchen);
            PayrollDetail kitchenShift = RosterWeek.Shift(week.PayrollEmployee, kitchen, RosterWeek.Weekending.AddDays(-3), 10, 14);

            var config = new BaseConfiguration();
            config.SetProperty(SiteSettingConfigSwitches.WarningsActualRevenueNotSpecified, true);
            config.SetProperty(SiteSettingConfigSwitches.WarningsEmployeeRosteredInPenalty, true);
            config.SetProperty(SiteSettingConfigSwitches.WarningsEmployeeScheduledNotAvailable, true);
            config.SetProperty(SiteSettingConfigSwitches.WarningsEmployeeRosteredOutsideMaxOrMinHours, true);
            config.SetProperty(SiteSettingConfigSwitches.WarningSiteTargets, false);

            // The revenue warning was kept (and actioned) before.
            var kept = new RevenueNote { NoteType = NoteType.ActualRevenueNotSpecified, IsWarning = true, Weekending = week.Container.WeekendingDate, GroupId = week.Container.GroupId, CostType = week.Container.CostType };
            kept.Site.Id = week.SiteId;
            var created = new List<Note>();
            var purged = new List<string>();
            var noteManager = new Fake<ISystemNoteManager>()
                .On("PurgeNonActionedRecord", a => { purged.Add(string.Format("{0} {1:yyyy-MM-dd} {2}", a[0], a[1], (int)a[2])); return null; })
                .On("RetrieveList", a => new Note[] { kept })
                .On("Create", a => { created.Add((Note)a[0]); return null; });
            var engine = new NoteEngine(config, noteManager.Object);
            int notified = 0;
            engine.NotifyEvent += sender => notified++;

            engine.GenerateNotes(week.Container);

            Assert.Equal(new[] { string.Format("{0} 2025-06-15 {1}", week.Container.GroupId, (int)CostType.Roster) }, purged);
            Assert.Equal(new[] { "PenaltyPaid", "RosterOverlap", "UnderPreferredHours" }, created.Select(o => o.NoteType.ToString()).OrderBy(o => o));
            Assert.All(created, o => Assert.True(o.IsWarning && o.GroupId == week.Container.GroupId && o.Weekending == RosterWeek.Weekending));
            RosterDetailNote paid = created.OfType<RosterDetailNote>().Single(o => o.NoteType == NoteType.PenaltyPaid);
            Assert.Equal(monday.RosterDetailId, paid.RosterDetail.Id);
            Assert.Equal(penalty.Id, paid.Penalty.Id);
            RosterDetailNote overlap = created.OfType<RosterDetailNote>().Single(o => o.NoteType == NoteType.RosterOverlap);
            Assert.Equal(new[] { kitchenShift.RosterDetailId }, new[] { overlap.RosterDetail.Id, overlap.ConflictRosterDetail.Id }.Where(o => o == kitchenShift.RosterDetailId));
            Assert.Equal(week.Employee.Id, created.OfType<EmployeeNote>().Single().Employee.Id);
            Assert.Equal(1, notified);
        }
    }
}
