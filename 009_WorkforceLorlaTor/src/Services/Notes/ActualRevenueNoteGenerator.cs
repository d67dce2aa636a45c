using System;
using System.Collections.Generic;
using System.Linq;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Notes
{
    /// <summary>
    /// Warns, once per site, when an activated roster of a week that has ended has no actual
    /// revenue.
    /// </summary>
    public class ActualRevenueNoteGenerator : INoteGenerator
    {
        public IEnumerable<Note> GenerateNotes(PayrollContainer container)
        {
            List<Note> notes = new List<Note>();

            var sites = container.Rosters
                .Where(o => o.IsActivated && o.Weekending.Date < DateTime.Now.Date && o.RevenueAmount == 0)
                .GroupBy(o => o.Area.SiteId == Guid.Empty ? o.Area.Id : o.Area.SiteId);

            foreach (var site in sites)
            {
                RevenueNote note = new RevenueNote();
                note.NoteType = NoteType.ActualRevenueNotSpecified;
                note.IsWarning = true;
                note.NoteDate = DateTime.Now;
                note.Weekending = container.WeekendingDate;
                note.GroupId = container.GroupId;
                note.CostType = container.CostType;
                note.Site = new SimpleArea(site.First().Area);
                note.Site.Id = site.Key;
                notes.Add(note);
            }

            return notes;
        }
    }
}
