using System;
using System.Collections.Generic;
using System.Linq;

using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollEngine;

namespace Workforce.LorlaTor.Services.Notes
{
    /// <summary>
    /// Warns when a roster's wages exceed its target wage cost percentage of the roster's
    /// revenue (actual revenue for an activated roster, estimated otherwise).
    /// </summary>
    public class SiteTargetNoteGenerator : INoteGenerator
    {
        private IRevenueManager m_revenueManager;

        public SiteTargetNoteGenerator(IRevenueManager revenueManager)
        {
            if (revenueManager == null) throw new ArgumentNullException("revenueManager");
            m_revenueManager = revenueManager;
        }

        public IEnumerable<Note> GenerateNotes(PayrollContainer container)
        {
            List<Note> notes = new List<Note>();

            foreach (Roster roster in container.Rosters.Where(o => o.TargetWageCostPercent > 0))
            {
                IEnumerable<Revenue> revenue = m_revenueManager.RetrieveRosterRevenueList(roster);
                decimal amount = roster.IsActivated
                    ? revenue.Sum(o => o.ActualRevenueAmount)
                    : revenue.Sum(o => o.EstimatedRevenueAmount);
                if (amount <= 0)
                    continue;

                decimal wages = container.RosterPayrollAmount(roster.Id);
                if (wages / amount > roster.TargetWageCostPercent)
                {
                    AreaNote note = new AreaNote();
                    note.NoteType = NoteType.TargetWageCostPercent;
                    note.IsWarning = true;
                    note.NoteDate = DateTime.Now;
                    note.Weekending = roster.Weekending;
                    note.GroupId = container.GroupId;
                    note.CostType = container.CostType;
                    note.Area = new SimpleArea(roster.Area);
                    note.TargetWageCostPercentage = roster.TargetWageCostPercent;
                    notes.Add(note);
                }
            }

            return notes;
        }
    }
}
